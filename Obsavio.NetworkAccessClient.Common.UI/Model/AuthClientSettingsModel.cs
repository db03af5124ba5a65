/*
 * Holds three auth-client settings (enabled flag, URL, auto-login flag) as ConfigProperty objects
 * on an observable model. Extension methods copy these values from an AuthClientSettings config
 * into a new model, and back again.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.UI.Model.Config;
using GalaSoft.MvvmLight;

namespace Obsavio.NetworkAccessClient.Common.UI.Model {
    public class AuthClientSettingsModel: ObservableObject, IConfigPropertyList {
        private readonly ConfigProperty<bool> authClientEnabled;
        private readonly ConfigProperty<string> authClientUrl;
        private readonly ConfigProperty<bool> authClientAutoLogin;

        public AuthClientSettingsModel() {
            authClientEnabled = new ConfigProperty<bool>(nameof(AuthClientEnabled), AuthClientEnabled);
            authClientUrl = new ConfigProperty<string>(nameof(AuthClientUrl), AuthClientUrl);
            authClientAutoLogin = new ConfigProperty<bool>(nameof(AuthClientAutoLogin), AuthClientAutoLogin);
        }

        /// <summary>
        /// Get-only, so each property always returns the same ConfigProperty the constructor
        /// created.
        /// </summary>
        public ConfigProperty<bool> AuthClientEnabled => authClientEnabled;
        public ConfigProperty<string> AuthClientUrl => authClientUrl;
        public ConfigProperty<bool> AuthClientAutoLogin => authClientAutoLogin;
    }

    public static class AuthClientSettingsExtensionMethods {
        /// <summary>
        /// The nested initializers set Value on the existing ConfigProperty objects rather than
        /// replacing them. Comparing with true turns any other value, null included, into false.
        /// </summary>
        public static AuthClientSettingsModel ToModel(this AuthClientSettings e) => new AuthClientSettingsModel() {
            AuthClientEnabled = { Value = e.AuthClientEnabled == true },
            AuthClientUrl = { Value = e.AuthClientUrl },
            AuthClientAutoLogin = { Value = e.AuthClientAutoLogin == true }
        };

        /// <summary>
        /// Taking the target by ref means that, if AuthClientSettings is a value type, these writes
        /// reach the caller's variable rather than a copy.
        /// </summary>
        public static void ToConfig(this AuthClientSettingsModel e, ref AuthClientSettings o) {
            o.AuthClientEnabled = e.AuthClientEnabled.Value;
            o.AuthClientUrl = e.AuthClientUrl.Value;
            o.AuthClientAutoLogin = e.AuthClientAutoLogin.Value;
        }
    }
}
