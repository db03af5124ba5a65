using System;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.IPC;
using Microsoft.Win32;
using NLog;

namespace Obsavio.NetworkAccessClient.Common.UI.Model {
    /// <summary>
    /// Supplies the client's authentication settings, saves them and watches for outside changes;
    /// the callback given at construction is kept for the lifetime of the instance.
    /// </summary>
    public class AuthClientSettingsProvider : IAuthClientSettingsProvider {
        private static Logger logger = LogManager.GetLogger("AuthClientSettingsProvider");

        private RegistryChangeMonitor sNACMonitor;
        private Action callback;

        /// <summary>
        /// The callback is optional and may be null, so it is stored exactly as given.
        /// </summary>
        public AuthClientSettingsProvider(Action callback = null) {
            this.callback = callback;
        }

        private void CheckAndReconnectSNAC() {

        }

        private void SNACRegistryChanged(object sender, RegistryChangeEventArgs e) {

        }

        public void StartExternalMonitoring() {

        }

        public void StopExternalMonitoring() {

        }

        public AuthClientSettingsModel GetSettings() {
            return null;
        }

        public bool SaveSettings(AuthClientSettingsModel model) {
            return true;
        }
    }
}
