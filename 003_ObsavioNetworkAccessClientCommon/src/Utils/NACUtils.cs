using System;
using System.Linq;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using System.IO;
using Microsoft.Win32;

namespace Obsavio.NetworkAccessClient.Common.Config.Utils
{
    public class NACUtils
    {
        /// <summary>
        /// Bare file names; they are appended directly to the installation directory.
        /// </summary>
        public const string FILENAME_MAIN_APPLICATION = "nacadmin.exe";
        public const string FILENAME_VPN_CONNECTOR = "nacvpn.exe";
        public const string FILENAME_PERSONAL_FIREWALL = "nacfw.exe";
        public const string FILENAME_CLR_HELPER = "clrhlpr.exe";
        public const string FILENAME_WEBVIEW2INSTALLER = "MicrosoftEdgeWebview2Setup.exe";
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSPACComponentInstalled()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsHealthAgentServiceEnabled()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetInstallationDirectory(bool throwExceptionOnError = false)
        {
            // With the flag set it throws instead of returning null.
            if (throwExceptionOnError)
                throw new MissingFieldException("Error reading InstallationDirectory from registry");
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FileVersionInfo GetVersionInfo()
        {
            string installDir = GetInstallationDirectory();
            // The path is built by plain concatenation, so installDir must end with a separator.
            // For example, "C:\App\" + "nacadmin.exe".
            if (installDir != null && File.Exists(installDir + FILENAME_MAIN_APPLICATION))
                return FileVersionInfo.GetVersionInfo(installDir + FILENAME_MAIN_APPLICATION);

            return null;
        }
    }
}
