/*
 * Carries the details of one VPN connection's status: the profile and server endpoint, the
 * authentication type with its certificate thumbprint or user name, and lists of the addresses,
 * name servers, domains, routes and policy for the session. The connection time is kept as a
 * string.
 */
using System.Collections.Generic;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    public class VPNConnectionStatusMessage
    {
        public string ProfileName { get; set; }
        public string VpnServerIp { get; set; }
        public uint VpnServerPort { get; set; }
        public string AuthType { get; set; }
        public string CertThumbprint { get; set; }
        public string UserName { get; set; }
        public List<string> ClientIp { get; set; }
        public List<string> ClientGateway { get; set; }
        public List<string> Dns { get; set; }
        public List<string> Wins { get; set; }
        public List<string> Domain { get; set; }
        public List<string> Routes { get; set; }
        public List<string> Policy { get; set; }
        public string ConnectionTime { get; set; }
        /// <summary>
        /// Compression starts as true, so it reads true unless a sender sets it to false.
        /// </summary>
        public bool Compression { get; set; } = true;
    }
}
