using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Obsavio.NetworkAccessClient.Common.Config.Generic;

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
            ID = id;
            Address = addr;
        }

        /// <summary>
        /// Each server is a string value named "Server" and its ID under the policy server key.
        /// </summary>
        private const string IDPrefix = "Server";

        private static string RegPath { get { return RegKeyName.PolSrv.GetStrRepresentation(); } }
        
        public static List<PolicyServer> ReadAllElements()
        {
            return RegistryList.GetElements(RegPath, IDPrefix, RegistryValueKind.String).Select(e => new PolicyServer(e.ID, e.Value)).ToList();
        }
        
        /// <summary>
        /// Takes only the address. The caller does not supply an ID.
        /// The new server gets the ID after the highest one stored.
        /// </summary>
        public static void AddElement(string addr)
        {
            int id = RegistryList.GetNextID(RegPath, IDPrefix, RegistryValueKind.String);
            RegistryList.AddElement(RegPath, new RegistryListElement(id, addr, IDPrefix), RegistryValueKind.String);
        }
        
        /// <summary>
        /// Removal is by ID, not by address.
        /// </summary>
        public static void RemoveElement(int id)
        {
            RegistryList.RemoveElement(RegPath, new RegistryListElement(id, null, IDPrefix));
        }
    }
}
