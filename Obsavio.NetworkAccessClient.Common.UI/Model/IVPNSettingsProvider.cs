/*
 * Declares loading and saving VPN settings; saving reports success as a bool.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public interface IVPNSettingsProvider
    {
        VPNSettingsModel GetSettings();
        bool SaveSettings(VPNSettingsModel settings);
    }
}
