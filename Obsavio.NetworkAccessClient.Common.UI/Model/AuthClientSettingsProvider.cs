/*
 * Reads and writes the auth client settings for the UI, and watches their registry key for changes
 * made elsewhere. StartExternalMonitoring puts a RegistryChangeMonitor on that key; each change is
 * logged and passed to the optional callback given to the constructor, so the owner can call
 * GetSettings again. SaveSettings reads the stored settings, lays the model over them and writes
 * them back.
 */
using System;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Obsavio.NetworkAccessClient.Common.IPC;
using Microsoft.Win32;
using NLog;

namespace Obsavio.NetworkAccessClient.Common.UI.Model {
    public class AuthClientSettingsProvider : IAuthClientSettingsProvider {
        private static Logger logger = LogManager.GetLogger("AuthClientSettingsProvider");

        private RegistryChangeMonitor sNACMonitor;
        private Action callback;

        public AuthClientSettingsProvider(Action callback = null) {
            this.callback = callback;
        }

        /// <summary>
        /// Hands the change on to the owner, which reads the settings again.
        /// </summary>
        private void CheckAndReconnectSNAC() {
            logger.Info("The auth client settings were changed outside the UI");
            callback?.Invoke();
        }

        private void SNACRegistryChanged(object sender, RegistryChangeEventArgs e) {
            CheckAndReconnectSNAC();
        }

        public void StartExternalMonitoring() {
            // Disposing any earlier monitor first means a second start leaves one monitor, not two
            // that each fire the callback.
            StopExternalMonitoring();
            sNACMonitor = new RegistryChangeMonitor(RegUtils.GetNativeLocalMachineBaseKey(), AuthClientSettings.GetRegistryKeyString());
            sNACMonitor.Changed += SNACRegistryChanged;
            sNACMonitor.Start();
        }

        public void StopExternalMonitoring() {
            sNACMonitor?.Dispose();
            sNACMonitor = null;
        }

        public AuthClientSettingsModel GetSettings() {
            // Each call reads afresh from storage; nothing is cached between calls.
            var settings = new AuthClientSettings();
            settings.Read();
            return settings.ToModel();
        }

        /// <summary>
        /// Writes into the settings that were read, so the values the model does not show stay.
        /// </summary>
        public bool SaveSettings(AuthClientSettingsModel model) {
            try {
                var settings = new AuthClientSettings();
                settings.Read();
                model.ToConfig(ref settings);
                return settings.Write();
            }
            catch (Exception ex) {
                logger.Error(ex, "The auth client settings could not be saved");
                // False covers exceptions from reading, mapping or writing; otherwise the result
                // of Write is returned as it is.
                return false;
            }
        }
    }
}
