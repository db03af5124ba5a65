/*
 * Declares a single query that tells whether WebView2 is enabled.
 */
using Obsavio.NetworkAccessClient.Common.Config;
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public interface IWebView2SettingProvider
    {
        bool IsWebView2Enabled();
    }
}
