// Stand-in for the string protector's runtime (Runtime2.Bootstrapper), which is not in this code
// base. It decodes nothing: vk gives the key's number as text, so each hidden string stays hidden.
namespace Runtime2
{
    public static class Bootstrapper
    {
        public static string vk(int key)
        {
            return key.ToString();
        }
    }
}
