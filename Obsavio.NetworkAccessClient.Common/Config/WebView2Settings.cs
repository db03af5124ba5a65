using Obsavio.NetworkAccessClient.Common.Config.Generic;
using System;
using System.Xml.XPath;
using Microsoft.Win32;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using NLog;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    public class WebView2Settings : CustomConfigEntity
    {
        private static Logger logger = LogManager.GetLogger("WebView2Settings");
        
        private bool _WebView2Enabled;
        /// <summary>
        /// Stored as a DWORD under the VPN settings key, with false as the declared default.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "WebView2Enabled", RegValueType.DWORD, false)]
        public bool WebView2Enabled { get => _WebView2Enabled; set => _WebView2Enabled = value; }
        
        private bool _WebView2ActivateSSO;
        /// <summary>
        /// SSO is the only flag in this class declared on by default.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "WebView2ActivateSSO", RegValueType.DWORD, true)]
        public bool WebView2ActivateSSO { get => _WebView2ActivateSSO; set => _WebView2ActivateSSO = value; }
        
        private string _WebView2MinSupportedVersionString;
        /// <summary>
        /// The minimum version is stored as a string, so only this private property is mapped to
        /// the registry. The public Version property below exposes its value.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "WebView2MinSupportedVersion", RegValueType.String, "86.0.616.0")]
        private string WebView2MinSupportedVersionString { get => _WebView2MinSupportedVersionString; set => _WebView2MinSupportedVersionString = value; }

        /// <summary>
        /// Read-only. Change the minimum version through the mapped string property.
        /// </summary>
        public Version WebView2MinSupportedVersion { get => _WebView2MinSupportedVersion; }

        private Version _WebView2MinSupportedVersion;

        /// <summary>
        /// Client key of the WebView2 Runtime under HKLM, where its installer keeps the version
        /// as "pv". On 64-bit Windows it lives in the 32-bit view.
        /// </summary>
        private const string WebView2ClientKey = @"Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";

        /// <summary>
        /// Public counterpart of GetWebView2RegistryKey.
        /// </summary>
        public static string GetRegistryKeyString()
        {
            return GetWebView2RegistryKey();
        }

        private static string GetWebView2RegistryKey()
        {
            if (OSUtils.GetOSPlatform().Equals(OSPlatform.x86))
                return @"SOFTWARE\" + WebView2ClientKey;
            return @"SOFTWARE\WOW6432Node\" + WebView2ClientKey;
        }

        /// <summary>
        /// Reads the version of the Microsoft Edge WebView2 Runtime installed on the client machine from the Windows registry.
        /// </summary>
        /// <returns>The version or NULL if the runtime information does not exist. The runtime is not installed or it could not be detected.</returns>
        public static string GetRuntimeVersion()
        {
            using (RegistryKey key = RegUtils.GetNativeLocalMachineBaseKey().OpenSubKey(GetWebView2RegistryKey()))
            {
                string version = key?.GetValue("pv") as string;
                return string.IsNullOrEmpty(version) ? null : version;
            }
        }

        /// <summary>
        /// True when the installed runtime is at least the minimum supported version.
        /// </summary>
        public static bool IsRuntimeConfigured()
        {
            Version runtimeVersion;
            if (!Version.TryParse(GetRuntimeVersion(), out runtimeVersion))
                return false;
            var settings = new WebView2Settings();
            settings.Read();
            return settings.WebView2MinSupportedVersion != null && runtimeVersion >= settings.WebView2MinSupportedVersion;
        }

        /// Enables WebView2 usage
        public static bool EnableWebView2()
        {
            return SetWebView2Enabled(true);
        }

        /// <summary>
        /// Static like EnableWebView2 and returns a bool, so it needs no loaded settings instance.
        /// </summary>
        public static bool DisableWebView2()
        {   
            return SetWebView2Enabled(false);
        }

        private static bool SetWebView2Enabled(bool enabled)
        {
            try
            {
                var settings = new WebView2Settings();
                settings.Read();
                settings.WebView2Enabled = enabled;
                return settings.Write();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "WebView2 could not be {0}", enabled ? "enabled" : "disabled");
                return false;
            }
        }
        
        protected override bool OnRead()
        {
            RegistryMapping.Load(this);
            return true;
        }

        protected override bool OnWrite()
        {
            RegistryMapping.Write(this);
            return true;
        }

        protected override void OnPostRead()
        {
            Version.TryParse(_WebView2MinSupportedVersionString, out _WebView2MinSupportedVersion);
        }

        protected override void OnPreWrite()
        {
        }
    }
}
