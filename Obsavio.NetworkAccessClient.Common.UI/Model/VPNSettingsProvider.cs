using System;
using Obsavio.NetworkAccessClient.Common.Config;
using NLog;

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    /// <summary>
    /// Reads and writes the client-wide VPN settings in the registry.
    /// </summary>
    public class VPNSettingsProvider : IVPNSettingsProvider
    {
        private static Logger logger = LogManager.GetLogger("VPNSettingsProvider");

        public VPNSettingsModel GetSettings()
        {
            var settings = new VPNClientSettings();
            settings.Read();
            return settings.ToModel();
        }

        public bool SaveSettings(VPNSettingsModel model)
        {
            try
            {
                var settings = new VPNClientSettings();
                model.ToConfig(ref settings);
                return settings.Write();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "The VPN settings could not be saved");
                return false;
            }
        }
    }
}
