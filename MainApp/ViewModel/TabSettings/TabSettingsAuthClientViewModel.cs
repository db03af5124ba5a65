using System;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MainApp.Helpers.MessageBuilder;
using NLog;

namespace MainApp.ViewModel.TabSettings
{
    /// <summary>
    /// View model for the authentication client tab; its checkbox, URL and auto-login properties
    /// read and write through AuthClientSettingsModel, so that model must be set before any binding
    /// reads them.
    /// </summary>
    public class TabSettingsAuthClientViewModel : TabSettingsGenericViewModel
    {
        // logging
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        private bool settingsControlsEnabled;

        private bool authClientControlsEnabled;

        private bool authClientChecked;

        private bool authClientAutoLoginChecked;

        private Obsavio.NetworkAccessClient.Common.UI.Model.AuthClientSettingsModel authClientSettingsModel;

        private Obsavio.NetworkAccessClient.Common.UI.Model.IAuthClientSettingsProvider authClientSettingsProvider;

        private bool isAuthClientTextboxEnabled;
        private string authClientUrl;

        private bool isAuthClientAutoLoginEnabled;

        private RelayCommand saveAuthClientUrlCommand;


        public string TabName => Globalization.Instance.GetString("IDS_SETTINGS_SECTION_AUTHENTICATIONCLIENT");


        public RelayCommand SaveAuthClientUrlCommand
        {
            get { return saveAuthClientUrlCommand; }
            private set { saveAuthClientUrlCommand = value; }
        }

        public TabSettingsAuthClientViewModel()
        {
            authClientSettingsProvider = new Obsavio.NetworkAccessClient.Common.UI.Model.AuthClientSettingsProvider();
            SaveAuthClientUrlCommand = new RelayCommand(() => { OnSaveAuthClientSettings(); OnSaveAuthClientUrl(); });
            Messenger.Default.Register<Message>(this, OnMessageReceived);
        }

        public override void ReloadSettings()
        {
            authClientSettingsModel = authClientSettingsProvider.GetSettings();
            authClientChecked = authClientSettingsModel.AuthClientEnabled.Value;
            authClientUrl = authClientSettingsModel.AuthClientUrl.Value;
            authClientAutoLoginChecked = authClientSettingsModel.AuthClientAutoLogin.Value;
            RaisePropertyChanged(string.Empty);
        }

        private void SaveSettings()
        {
            if (!authClientSettingsProvider.SaveSettings(authClientSettingsModel))
                log.Error("The authentication client settings were not saved");
            RaisePropertyChanged(string.Empty);
        }

        public bool EnableSettingsControls
        {
            get { return true; }
            set { }
        }

        public Obsavio.NetworkAccessClient.Common.UI.Model.AuthClientSettingsModel AuthClientSettingsModel
        {
            get { return authClientSettingsModel; }
            set { }
        }

        public bool AuthClientChecked
        {
            // The getter reads the model rather than authClientChecked, so the checkbox reflects
            // the model even when the field lags behind.
            get { return AuthClientSettingsModel.AuthClientEnabled.Value; }
            set
            {
                // Skipping equal values means re-binding the same state neither rewrites the model
                // nor clears the URL.
                if (value != AuthClientSettingsModel.AuthClientEnabled.Value)
                {
                        AuthClientSettingsModel.AuthClientEnabled.Value = value;
                        authClientChecked = value;

                        // Turning the client off also blanks the URL and clears auto-login through
                        // their own setters, so the dependent settings do not outlive the switch.
                        if (!authClientChecked)
                        {
                            AuthClientUrl = "";
                            AuthClientAutoLoginChecked = false;
                        }
                        OnSaveAuthClientSettings();
                }
            }
        }

        public string AuthClientUrl
        {
            get { return AuthClientSettingsModel.AuthClientUrl.Value; }
            set
            {
                // Only the pending field changes here; the model value the getter returns stays as
                // it was until OnSaveAuthClientSettings copies it across.
                if (value != authClientUrl)
                {
                    // User is currently typing into the textbox, so don't save anything to the settings model

                    // Value must be saved to the settings model only when onLostFocus or onEnterKeyPressed events are triggered
                    // Saving it here, could result in faulty URLs being saved into the settings. E.g. if user wants to enter http://galaxy,
                    // and types in http://gal then the string value would be saved in the state machine each time the character is typed in
                    // and has no correct URL format check which would result in a settings exception being thrown/errors/application crash.

                    authClientUrl = value; // Just sets the private authClientUrl var to current textbox value
                }
            }
        }

        public bool AuthClientAutoLoginChecked
        {
            get { return AuthClientSettingsModel.AuthClientAutoLogin.Value; }
            set
            {
                // Writes the model at once, unlike the URL, since a checkbox value needs no format
                // check.
                if (value != AuthClientSettingsModel.AuthClientAutoLogin.Value)
                {
                    AuthClientSettingsModel.AuthClientAutoLogin.Value = value;
                    authClientAutoLoginChecked = value;
                    SaveSettings();
                }
            }
        }

        public bool EnableAuthClientControls
        {
            get { return authClientChecked; }
            // The incoming value is ignored; setting this property resyncs the field from the
            // model's IsEnabled and notifies the view.
            set
            {
                authClientChecked = AuthClientSettingsModel.AuthClientEnabled.Value;
                RaisePropertyChanged(nameof(EnableAuthClientControls));
            }
        }

        public bool EnableAuthClientUrl
        {
            get { return isAuthClientTextboxEnabled; }
            set
            {
                isAuthClientTextboxEnabled = value;
                RaisePropertyChanged(nameof(EnableAuthClientUrl));
            }
        }

        /// <summary>
        /// Commits the pending text, including an empty string, into the model; whatever
        /// AuthClientUrl held before is replaced. The settings are then saved.
        /// </summary>
        private void OnSaveAuthClientSettings()
        {
            // This sets the authClientUrl value permanently in settings model
            AuthClientSettingsModel.AuthClientUrl.Value = authClientUrl;
            SaveSettings();
        }

        public bool EnableAuthClientAutoLogin
        {
            get { return isAuthClientAutoLoginEnabled; }
            set
            {
                isAuthClientAutoLoginEnabled = value;
                RaisePropertyChanged(nameof(EnableAuthClientAutoLogin));
            }
        }

        private void OnSaveAuthClientUrl()
        {
            // Throws if the model URL is null; an empty URL leaves the client marked as unchecked
            // for the controls.
            if (AuthClientSettingsModel.AuthClientUrl.Value.Length <= 0)
            {
                authClientChecked = false;
            }
        }

        private void OnMessageReceived(Message e)
        {

            // Only SettingsStarted is handled; other messages are ignored.
            if (e.Equals(Message.SettingsStarted))
            {
                this.EnableSettingsControls = true;
            }
        }

    }
}
