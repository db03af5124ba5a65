using Obsavio.NetworkAccessClient.Common.Config;

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    /// <summary>
    /// WebView2 is used when the setting enables it and the installed runtime is recent enough.
    /// </summary>
    public class WebView2SettingProvider : IWebView2SettingProvider
    {
        public bool IsWebView2Enabled()
        {
            var settings = new WebView2Settings();
            settings.Read();
            return settings.WebView2Enabled && WebView2Settings.IsRuntimeConfigured();
        }
    }
}
