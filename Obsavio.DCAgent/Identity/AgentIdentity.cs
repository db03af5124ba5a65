/*
 * Exposes an agent Tag property whose getter returns null.
 */
namespace Identity
{
    class AgentIdentity
    {
        public string Tag
        {
            get { return null; }
        }
    } // class
} // namespace
