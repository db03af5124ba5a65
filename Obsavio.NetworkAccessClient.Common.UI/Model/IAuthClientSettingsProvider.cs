/*
 * Declares loading and saving auth client settings; saving reports success as a bool.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public interface IAuthClientSettingsProvider
    {
        AuthClientSettingsModel GetSettings();
        bool SaveSettings(AuthClientSettingsModel settings);
    }
}
