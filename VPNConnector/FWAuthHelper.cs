using System;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Obsavio.NetworkAccessClient.Common.UI.View;
using Obsavio.NetworkAccessClient.Common.UI.ViewModel;
using NLog;

namespace VPNConnector
{
    /// <summary>
    /// The firewall web login of the connector: the site that the authentication client settings
    /// name, opened in the UI library's firewall login dialog.
    /// </summary>
    public class FWAuthHelper
    {
        private static Logger logger = LogManager.GetLogger("FWAuthHelper");

        private readonly IAuthClientSettingsProvider settingsProvider;
        private AuthClientSettingsModel settings;

        public FWAuthHelper(IAuthClientSettingsProvider settingsProvider)
        {
            this.settingsProvider = settingsProvider;
        }

        /// <summary>
        /// The login site, or null while the authentication client is off or names no site.
        /// </summary>
        public Uri SiteURL { get; private set; }

        /// <summary>
        /// Reads the settings again; a site given as a host alone is reached over https.
        /// </summary>
        public void ReloadAndCheckSiteAutoDiscovery()
        {
            settings = settingsProvider.GetSettings();
            SiteURL = null;
            string url = settings.AuthClientUrl.Value;
            if (!settings.AuthClientEnabled.Value || string.IsNullOrWhiteSpace(url))
                return;

            Uri site;
            if (Uri.TryCreate(url.Contains("://") ? url.Trim() : "https://" + url.Trim(), UriKind.Absolute, out site))
                SiteURL = site;
            else
                logger.Warn("The authentication client's site is no URL: {0}", url);
        }

        /// <summary>
        /// Opens the login at start when the settings ask for auto-login.
        /// </summary>
        public void DoAutoLoginOnStartup()
        {
            if (SiteURL != null && settings.AuthClientAutoLogin.Value)
                OpenLogin();
        }

        /// <summary>
        /// Opens the site in the firewall login dialog with the credentials of this session, which
        /// it submits when the login page asks for them.
        /// </summary>
        public void OpenLogin()
        {
            if (SiteURL == null)
                return;

            logger.Info("Opening the firewall login at {0}", SiteURL);
            FWAuthDialogModel model = new FWAuthDialogModel(() => logger.Info("Logged in at {0}", SiteURL), false,
                TemporaryCredentialStore.UserName, TemporaryCredentialStore.UserPassword);
            new FWAuthDialog(new FWAuthDialogViewModel(Resources.FirewallAuthenticationTitle, SiteURL, model)).Show();
        }
    }
}
