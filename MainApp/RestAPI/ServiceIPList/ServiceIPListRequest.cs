using System.Collections.Generic;
using System.Linq;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Entities.ServiceIPList;
using Obsavio.NetworkAccessClient.Common.IPC;

namespace MainApp.RestAPI.ServiceIPList
{
    /// <summary>
    /// The access-control service addresses: those kept in the registry (PolicyServer) and those
    /// that the system service was given by DHCP.
    /// </summary>
    public static class ServiceIPListRequest
    {
        private const int ReplyTimeoutMs = 5000;

        /// <summary>
        /// The kept addresses in the order of their IDs, which is the order they were saved in.
        /// </summary>
        public static List<CustomServiceIP> GetCustomIPListLocal()
        {
            return PolicyServer.ReadAllElements().OrderBy(p => p.ID).Select(p => new CustomServiceIP { Address = p.Address }).ToList();
        }

        /// <summary>
        /// Keeps the given addresses, in their order, in place of those kept; blank ones are left out.
        /// </summary>
        public static void SaveCustomIPListLocal(IEnumerable<string> addresses)
        {
            List<string> kept = addresses.Where(a => !string.IsNullOrWhiteSpace(a)).Select(a => a.Trim()).ToList();
            foreach (PolicyServer server in PolicyServer.ReadAllElements())
                PolicyServer.RemoveElement(server.ID);
            kept.ForEach(PolicyServer.AddElement);
        }

        /// <summary>
        /// The service's DHCP addresses as it gives them; empty when it does not answer.
        /// </summary>
        public static string GetDHCPIPList(ServiceConnection connection)
        {
            VPNIPCMessage reply = connection.SendMessage(new VPNIPCMessage { Command = VPNCommands.CmdPolsrvGetiplist }, ReplyTimeoutMs);
            return reply == null ? "" : reply.StringVal;
        }

        /// <summary>
        /// Has the service forget its DHCP addresses; false when it does not answer.
        /// </summary>
        public static bool ClearDHCPIPList(ServiceConnection connection)
        {
            return connection.SendMessage(new VPNIPCMessage { Command = VPNCommands.CmdPolsrvCleariplist }, ReplyTimeoutMs) != null;
        }
    }
}
