/*
 * Starts VPN connections for the UI. ConnectVPNNoWait resolves the profile and checks that a user
 * name is present where the profile's authentication needs one. It then stores the credentials in
 * TemporaryCredentialStore and hands the profile to the VPNConnectionHelper held by SimpleIoc.
 * ConnectVPNWait runs the same steps, then polls that helper until it reports a connection or the
 * wait runs out. SelectCertificateFunction returns the newest store certificate that matches a
 * profile.
 */
using System.Security;
using Obsavio.NetworkAccessClient.Common.Config;

// NLog
using NLog;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using GalaSoft.MvvmLight.Ioc;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;

namespace VPNConnector.Source
{
    /// <summary>
    /// Provide some static helper functions.
    /// </summary>
    public static class VPNHelperFunctions
    {
        private static Logger logger = LogManager.GetLogger(nameof(VPNHelperFunctions));

        /// <summary>
        /// How long ConnectVPNWait waits for the connection.
        /// </summary>
        private const int ConnectWaitMs = 30000;

        /// <summary>
        /// Show a "Select Certificate" system dialog.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static X509Certificate2 SelectCertificateFunction(VPNProfile vpnProfile)
        {
            int count;
            // Only the returned certificate is used; count, the number of matching certificates,
            // goes only to the debug log.
            X509Certificate2 retval = VPNConnectionHelper.GetNewestStoreCertificateForProfile(vpnProfile, out count);
            logger.Debug("{0} store certificates match profile {1}", count, vpnProfile.ID);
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
            // In this method the two non-auth out values stay null on every path, and msg is set
            // only when the call fails.
            msg = null;
            nonAuthFailureLogOnInfo = null;
            debugInfoForNonAuthFailure = null;
            VPNProfile profile = new VPNProfiles().GetProfileById(VPNProfileContext, index);
            // An unknown context and index pair fails here with the profile store message, before
            // any credential is stored.
            if (profile == null)
            {
                msg = Resources.InvalidVPNProfileStoreErrorMessage;
                return false;
            }
            // Only user-and-password style profiles demand a user name, and a blank or whitespace
            // name is refused for them; other profiles may pass null.
            if (IsUserNameRequired(profile) && string.IsNullOrWhiteSpace(userName))
            {
                msg = Resources.CredentialsRequired;
                return false;
            }

            // The session's credentials, which the firewall login uses too.
            TemporaryCredentialStore.UserName = userName ?? "";
            // Null passwords become empty SecureStrings, so the store holds no null after a
            // successful call.
            TemporaryCredentialStore.UserPassword = userPassword ?? new SecureString();
            TemporaryCredentialStore.CertificateOrLicensePassword = CertificateOrLicensePassword ?? new SecureString();
            // Connect is started and true is returned at once, so true means the attempt began,
            // not that the tunnel is up.
            SimpleIoc.Default.GetInstance<VPNConnectionHelper>().Connect(profile);
            return true;
        }

        /// <summary>
        /// Whether the profile's authentication takes a user name (user and password).
        /// </summary>
        public static bool IsUserNameRequired(VPNProfile vpnProfile)
        {
            return vpnProfile.AuthType == VPNAuthType.UserPassword || vpnProfile.AuthType == VPNAuthType.Obsavio;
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
            // A refused start returns false with its msg and skips the wait.
            if (!ConnectVPNNoWait(VPNProfileContext, index, userName, userPassword, CertificateOrLicensePassword, oneTimePassword, authorization,
                out msg, out nonAuthFailureLogOnInfo, out debugInfoForNonAuthFailure))
                return false;

            VPNConnectionHelper connectionHelper = SimpleIoc.Default.GetInstance<VPNConnectionHelper>();
            Stopwatch watch = Stopwatch.StartNew();
            bool retval = connectionHelper.IsVPNConnected;
            // The state is read once right away, so with recheckVpnState false the result is just
            // that first reading. Otherwise the loop sleeps recheckPeriodMs between reads until
            // connected or 30000 ms have passed. With a period of 5000 the reads come at about 0,
            // 5, 10 and so on up to 30 s; the last sleep starts because 25 s is under the limit.
            while (recheckVpnState && !retval && watch.ElapsedMilliseconds < ConnectWaitMs)
            {
                // The uint period is cast to int, so it must not exceed int.MaxValue.
                Thread.Sleep((int)recheckPeriodMs);
                retval = connectionHelper.IsVPNConnected;
            }
            return retval;
        }
    }
}
