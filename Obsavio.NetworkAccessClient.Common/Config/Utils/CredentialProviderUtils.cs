/*
 * Checks that a credential provider DLL is present in the native system directory and registered
 * with Windows, registering it through regsvr32 when it is present but not yet listed.
 * IsCredentialProviderInstalledAndRegistered turns off WOW64 file system redirection around the
 * file check and the registration, so a 32-bit process sees the native system directory.
 * IsRegistered looks under the Credential Providers key for a CLSID whose in-process server file
 * name matches the DLL, and RegisterDll runs regsvr32 silently and reports its exit code.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Obsavio.NetworkAccessClient.Common.Config.Utils
{
    public class CredentialProviderUtils
    {
        // https://www.pinvoke.net/default.aspx/kernel32.Wow64DisableWow64FsRedirection
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        // https://www.pinvoke.net/default.aspx/kernel32.Wow64RevertWow64FsRedirection
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64RevertWow64FsRedirection(IntPtr OldValue);

        /// <summary>
        /// The credential provider that setup copies into the system directory.
        /// </summary>
        private const string CREDENTIAL_PROVIDER_DLL = "naccp.dll";

        /// <summary>
        /// Each subkey name under this key is a CLSID, which IsRegistered looks up under
        /// SOFTWARE\Classes\CLSID.
        /// </summary>
        private const string CREDENTIAL_PROVIDERS_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\Credential Providers";

        /// <summary>
        /// A plain join of the system directory, the separator and the DLL name.
        /// </summary>
        private static string DllPath { get { return Environment.SystemDirectory + gslash + CREDENTIAL_PROVIDER_DLL; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool RegisterDll()
        {
            try
            {
                // regsvr32 of the native system directory registers the provider's CLSID and its
                // Credential Providers entry.
                using (Process regsvr = Process.Start(new ProcessStartInfo(Environment.SystemDirectory + gslash + "regsvr32.exe", "/s \"" + DllPath + "\"") { UseShellExecute = false, CreateNoWindow = true }))
                {
                    // Blocks until regsvr32 ends, with no timeout; exit code 0 is success, and any
                    // other code or a failure to start gives false.
                    regsvr.WaitForExit();
                    return regsvr.ExitCode == 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True when a Credential Providers entry's CLSID is served by this DLL.
        /// </summary>
        private static bool IsRegistered()
        {
            // The native view is read, so a 32-bit process sees the 64-bit provider list and CLSID
            // entries.
            RegistryKey baseKey = RegUtils.GetNativeLocalMachineBaseKey();
            using (RegistryKey providers = baseKey.OpenSubKey(CREDENTIAL_PROVIDERS_KEY))
            {
                if (providers == null)
                    return false;
                foreach (string clsid in providers.GetSubKeyNames())
                {
                    using (RegistryKey server = baseKey.OpenSubKey(@"SOFTWARE\Classes\CLSID\" + clsid + @"\InprocServer32"))
                    {
                        string path = server?.GetValue(null) as string;
                        // Only the file name is compared, case-insensitively, so an entry pointing
                        // at a DLL of that name in any folder counts.
                        if (path != null && string.Equals(Path.GetFileName(path), CREDENTIAL_PROVIDER_DLL, StringComparison.OrdinalIgnoreCase))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// An installed provider that is not registered yet is registered here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCredentialProviderInstalledAndRegistered()
        {
            // A 32-bit process would see SysWOW64 instead of the native system directory.
            IntPtr ptr = IntPtr.Zero;
            // Redirection is reverted only if it was turned off here, using the value the disable
            // call saved in ptr.
            bool redirectionDisabled = false;
            bool installed;
            try
            {
                // When the export is missing, redirection stays as it is and the check still runs.
                redirectionDisabled = Wow64DisableWow64FsRedirection(ref ptr);
            }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
            }
            try
            {
                installed = File.Exists(DllPath);
                // Registration is tried only for a present but unlisted DLL, and its outcome
                // becomes the return value.
                if (installed && !IsRegistered())
                    installed = RegisterDll();
            }
            finally
            {
                if (redirectionDisabled)
                    Wow64RevertWow64FsRedirection(ptr);
            }
            return installed;
        }

        #region Debug Helpers
        /// <summary>
        /// Separator used to join every path built in this class.
        /// </summary>
        public static string gslash = Path.DirectorySeparatorChar.ToString();
    #endregion
    }
}
