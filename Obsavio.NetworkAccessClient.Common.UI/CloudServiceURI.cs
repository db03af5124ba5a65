using System;

namespace Obsavio.NetworkAccessClient.Common.UI
{
    /// <summary>
    /// Pages of the cloud service's portal that the sign-in dialog opens and watches for. The
    /// portal is at the address that BNAC_PORTAL_HOST names, else at the default one.
    /// </summary>
    public static class CloudServiceURI
    {
        private const string DefaultPortalHost = "https://portal.example";

        private static string PortalHost
        {
            get
            {
                string host = Environment.GetEnvironmentVariable("BNAC_PORTAL_HOST");
                return (string.IsNullOrEmpty(host) ? DefaultPortalHost : host).TrimEnd('/');
            }
        }

        /// <summary>
        /// The sign-in page; after sign-in the portal goes on to the gateway list.
        /// </summary>
        public static string Login => PortalHost + "/login?returnUrl=%2Fmy-org%2Fvirtual-wan%2Fgateways";

        public static string MyOrgVirtualWANGatewayList => PortalHost + "/my-org/virtual-wan/gateways";
    }
}
