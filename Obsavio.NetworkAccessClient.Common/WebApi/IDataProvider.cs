using System.Collections.Generic;

using Obsavio.NetworkAccessClient.Common.Config;

namespace Obsavio.NetworkAccessClient.Common.WebApi
{
    /// <summary>
    /// A cloud service that lists an account's virtual WANs and hands out VPN client configurations
    /// for their gateways and sites; a CloudServiceSession carries the provider that made it.
    /// </summary>
    public interface IDataProvider
    {
        void SetSession(CloudServiceSession serviceSession);

        List<VirtualWANEntry> GetAllConfigurations();

        string GetClientConfigFromGatewayUUid(string gatewayUUid);
        string GetClientConfigFromSiteUUid(string siteUUid);

        VPNProfile CreateVPNProfileFromConfig(string config, int autoconnect, VPNProfileContext profileContext);
    }
}
