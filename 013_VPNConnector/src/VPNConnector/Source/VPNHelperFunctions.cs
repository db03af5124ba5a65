using System.Security;
using Obsavio.NetworkAccessClient.Common.Config;

// NLog
using NLog;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace VPNConnector.Source
{
    /// <summary>
    /// Provide some static helper functions.
    /// </summary>
    public static class VPNHelperFunctions
    {
        /// <summary>
        /// A static class cannot hold instance state, so one logger serves all of its helpers.
        /// </summary>
        private static Logger logger = LogManager.GetLogger(nameof(VPNHelperFunctions));

        /// <summary>
        /// Show a "Select Certificate" system dialog.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static X509Certificate2 SelectCertificateFunction(VPNProfile vpnProfile)
        {
            X509Certificate2 retval = null;
            return retval;
        }

        /// <summary>
        /// Connect to VPN without waiting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ConnectVPNNoWait(VPNProfileContext VPNProfileContext, int index,
            string userName, SecureString userPassword, SecureString CertificateOrLicensePassword, SecureString oneTimePassword, SecureString authorization,
            out string msg, out SecureString nonAuthFailureLogOnInfo, out string debugInfoForNonAuthFailure)
        {
            // Every out parameter must be assigned before the method returns. They start as null
            // so callers see null when there is no message or failure detail.
            msg = null;
            nonAuthFailureLogOnInfo = null;
            debugInfoForNonAuthFailure = null;
            bool retval = true;
            return retval;
        }

        /// <summary>
        /// Connect to VPN and wait for 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ConnectVPNWait(VPNProfileContext VPNProfileContext, int index,
            string userName, SecureString userPassword, SecureString CertificateOrLicensePassword, SecureString oneTimePassword, SecureString authorization,
            bool recheckVpnState, uint recheckPeriodMs,
            out string msg, out SecureString nonAuthFailureLogOnInfo, out string debugInfoForNonAuthFailure)
        {
            // Same rule as ConnectVPNNoWait: each out parameter is set before returning.
            // recheckPeriodMs is a uint, so a negative period cannot be passed.
            msg = null;
            nonAuthFailureLogOnInfo = null;
            debugInfoForNonAuthFailure = null;
            bool retval = true;
            return retval;
        }
    }
}
