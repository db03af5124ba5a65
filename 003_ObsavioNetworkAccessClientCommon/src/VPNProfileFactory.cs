using System;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    /// <summary>
    /// Builds a VPNProfile from the profile XML of a VPN client configuration.
    /// </summary>
    public class VPNProfileFactory
    {
        public VPNProfile CreateVPNProfileFromConfig(string config, int autoconnect, VPNProfileContext profileContext)
        {
            throw new NotImplementedException();
        }
    }
}
