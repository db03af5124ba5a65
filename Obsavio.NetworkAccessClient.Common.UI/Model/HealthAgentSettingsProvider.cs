using System;
using Obsavio.NetworkAccessClient.Common.Config;
using NLog;

namespace Obsavio.NetworkAccessClient.Common.UI.Model {
    /// <summary>
    /// Reads and writes the health agent settings in the registry.
    /// </summary>
    public class HealthAgentSettingsProvider : IHealthAgentSettingsProvider {
        private static Logger logger = LogManager.GetLogger("HealthAgentSettingsProvider");

        public HealthAgentSettingsModel GetSettings() {
            var settings = new HealthAgentSettings();
            settings.Read();
            return settings.ToModel();
        }

        public bool SaveSettings(HealthAgentSettingsModel model) {
            try {
                var settings = new HealthAgentSettings();
                settings.Read();
                model.ToConfig(ref settings);
                return settings.Write();
            }
            catch (Exception ex) {
                logger.Error(ex, "The health agent settings could not be saved");
                return false;
            }
        }
    }
}
