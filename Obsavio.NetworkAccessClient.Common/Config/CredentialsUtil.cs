using System;
using System.IO;
using System.Runtime.InteropServices;
using NLog;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    /// <summary>
    /// The user's remembered VPN password in the Windows credential manager, and the user's
    /// folders.
    /// </summary>
    public class CredentialsUtil
    {
        private static Logger logger = LogManager.GetLogger("CredentialsUtil");

        /// <summary>
        /// The credential manager entry (generic) that holds the remembered VPN password.
        /// </summary>
        private const string CredentialTarget = "ObsavioVPN";
        private const int CRED_TYPE_GENERIC = 1;

        [DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredRead(string target, int type, int reservedFlag, out IntPtr credential);

        [DllImport("advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredDelete(string target, int type, int flags);

        [DllImport("advapi32.dll")]
        private static extern void CredFree(IntPtr buffer);

        public static CredentialsUtil Instance { get; } = new CredentialsUtil();

        private CredentialsUtil()
        {
        }

        public string GetLoggedInUserDownloadsFolderPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        }

        /// <summary>
        /// False as well where there is no credential manager.
        /// </summary>
        public bool CheckForPasswordInWindowsCredentialsEntry()
        {
            try
            {
                if (!CredRead(CredentialTarget, CRED_TYPE_GENERIC, 0, out IntPtr credential))
                    return false;
                CredFree(credential);
                return true;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                logger.Warn("No credential manager: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// True when an entry was there and is gone.
        /// </summary>
        public bool DeletePasswordFromWindowsCredentialsEntry()
        {
            try
            {
                return CredDelete(CredentialTarget, CRED_TYPE_GENERIC, 0);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                logger.Warn("No credential manager: {0}", ex.Message);
                return false;
            }
        }
    }
}
