using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum VPNProfileNetworkAccessControlModeModel
    {
        /// <summary>
        /// OnInterception is a third state beyond On, so do not treat this as a boolean.
        /// </summary>
        Off,
        On,
        OnInterception
    }

    public enum VPNProfileTunnelModeModel
    {
        /// <summary>
        /// TCP is the zero default when a profile leaves the mode unset.
        /// </summary>
        TCP,
        UDP,
        Hybrid,
        Optimized
    }

    public enum VPNProfileServerCertificateValidationModeModeModel
    {
        /// <summary>
        /// The name flags the off state for the UI; it is also the zero default.
        /// </summary>
        OffNotRecommended,
        On,
        OnEnforced
    }

    public enum VPNProfileRememberCredentialsModeModel
    {
        /// <summary>
        /// Ordered by how much is stored, from nothing to both username and password.
        /// </summary>
        None,
        UsernameOnly,
        UsernameAndPassword
    }
}
