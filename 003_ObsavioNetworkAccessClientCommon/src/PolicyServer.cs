using System.Collections.Generic;

namespace Obsavio.NetworkAccessClient.Common.Config
{   
    public class PolicyServer
    {
        public int ID { get; private set; }
        
        /// <summary>
        /// ID and Address both have private setters, so they are set only inside this class.
        /// </summary>
        public string Address { get; private set; }

        public PolicyServer()
        {
        }

        public PolicyServer(int id, string addr)
        {
        }
        
        public static List<PolicyServer> ReadAllElements()
        {
            return null;
        }
        
        /// <summary>
        /// Takes only the address. The caller does not supply an ID.
        /// </summary>
        public static void AddElement(string addr)
        {
        }
        
        /// <summary>
        /// Removal is by ID, not by address.
        /// </summary>
        public static void RemoveElement(int id)
        {
        }
    }
}
