/*
 * Declares loading and saving health agent settings; saving reports success as a bool.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public interface IHealthAgentSettingsProvider
    {
        HealthAgentSettingsModel GetSettings();
        bool SaveSettings(HealthAgentSettingsModel settings);
    }
}
