/*
 * Reads the product's install state from the settings key named by RegKeyName.HASettings in the
 * native registry view: whether that key exists, the ServiceEnabled flag, the installation
 * directory and, from that, the version of the main executable. ReadValue opens the key afresh for
 * each value and returns null when the key or value is missing, which the callers map to false,
 * null or, on request, an exception.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using System.IO;
using Microsoft.Win32;
using Obsavio.NetworkAccessClient.Common.Config.Generic;

namespace Obsavio.NetworkAccessClient.Common.Config.Utils
{
    public class NACUtils
    {
        /// <summary>
        /// Bare file names; GetVersionInfo appends the main one directly to the installation
        /// directory.
        /// </summary>
        public const string FILENAME_MAIN_APPLICATION = "nacadmin.exe";
        public const string FILENAME_VPN_CONNECTOR = "nacvpn.exe";
        public const string FILENAME_PERSONAL_FIREWALL = "nacfw.exe";
        public const string FILENAME_CLR_HELPER = "clrhlpr.exe";
        public const string FILENAME_WEBVIEW2INSTALLER = "MicrosoftEdgeWebview2Setup.exe";
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSPACComponentInstalled()
        {
            // The component's setup creates its settings key.
            using (RegistryKey key = RegUtils.GetNativeLocalMachineBaseKey().OpenSubKey(RegKeyName.HASettings.GetStrRepresentation()))
                return key != null;
        }

        /// <summary>
        /// Only a DWORD equal to 1 counts as enabled; a string value, any other number or a missing
        /// value reads as off.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsHealthAgentServiceEnabled()
        {
            // The DWORD that HealthAgentSettings.EnableHealthAgentService maps; absent means off.
            return ReadValue("ServiceEnabled") is int enabled && enabled == 1;
        }

        private static object ReadValue(string valueName)
        {
            using (RegistryKey key = RegUtils.GetNativeLocalMachineBaseKey().OpenSubKey(RegKeyName.HASettings.GetStrRepresentation()))
                return key?.GetValue(valueName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetInstallationDirectory(bool throwExceptionOnError = false)
        {
            // A missing value, a non-string value and an empty string are all treated alike.
            string installDir = ReadValue("InstallationDirectory") as string;
            if (!string.IsNullOrEmpty(installDir))
                return installDir;

            if (throwExceptionOnError)
                throw new MissingFieldException("Error reading InstallationDirectory from registry");
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FileVersionInfo GetVersionInfo()
        {
            string installDir = GetInstallationDirectory();
            // The directory is joined to the file name without a separator, so the stored value
            // must end with one: C:\App\ gives C:\App\nacadmin.exe.
            if (installDir != null && File.Exists(installDir + FILENAME_MAIN_APPLICATION))
                return FileVersionInfo.GetVersionInfo(installDir + FILENAME_MAIN_APPLICATION);

            return null;
        }
    }
}
