using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Obsavio.NetworkAccessClient.Common.Config.Utils
{
    /// <summary>
    /// In the Wow64 redirection imports, the value that Disable writes to ptr has to be passed back
    /// to Revert on the same thread.
    /// </summary>
    public class CredentialProviderUtils
    {
        // https://www.pinvoke.net/default.aspx/kernel32.Wow64DisableWow64FsRedirection
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        // https://www.pinvoke.net/default.aspx/kernel32.Wow64RevertWow64FsRedirection
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64RevertWow64FsRedirection(IntPtr OldValue);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool RegisterDll()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCredentialProviderInstalledAndRegistered()
        {
            return true;
        }

        #region Debug Helpers
        /// <summary>
        /// Directory separator as a string, "\" on Windows.
        /// </summary>
        public static string gslash = Path.DirectorySeparatorChar.ToString();
    #endregion
    }
}
