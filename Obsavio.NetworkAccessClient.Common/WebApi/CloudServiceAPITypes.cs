/*
 * Holds the WAN configuration returned by GetAllConfigurations. Each VirtualWANEntry lists its
 * gateways and sites. The UUid values of gateways and sites are what the client-config endpoints
 * take, and the gateway's region and hub names can feed GetVPNProfileName.
 */
using System.Collections.Generic;

using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using RestSharp;

using Obsavio.NetworkAccessClient.Common.Config;



namespace Obsavio.NetworkAccessClient.Common.WebApi
{
    public class VirtualWANEntry
    {
        public string              Name                  { get; set; }
        public string              DisplayName           { get; set; }
        public string              ResourceGroupName     { get; set; }
        public string              SubscriptionId        { get; set; }
        public List<GatewayEntry>  Gateways              { get; set; }
        public List<SiteEntry>     Sites                 { get; set; }
    }
    public class GatewayEntry
    {
        public string Name       { get; set; }
        public string UUid       { get; set; }
        public string HubName    { get; set; }
        public string RegionId   { get; set; }
        public string RegionName { get; set; }
    }
    /// <summary>
    /// GatewayName links a site to a gateway by name, not by UUid.
    /// </summary>
    public class SiteEntry
    {
        public string       Name         { get; set; }
        public string       UUid         { get; set; }
        public string       GatewayName  { get; set; }
        public List<string> IPAddresses  { get; set; }
    }
}
