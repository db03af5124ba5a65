/*
 * Keeps the VPN settings tab's bindable properties and a VPNSettingsModel in step, and saves the
 * model after each change. The constructor loads the model through the settings provider, and
 * ReloadSettings copies its fields into the properties. It then hooks its own PropertyChanged
 * event so that any notification raised through this class runs SaveSettings. SaveSettings copies
 * the properties back into the same model instance and hands it to the provider. The loading flag
 * is shared by both methods: it stops saves while properties are being filled, and stops
 * SaveSettings from calling itself again through its own notifications.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using GalaSoft.MvvmLight.CommandWpf;
using MainApp.Helpers;
using MainApp.Helpers.MessageBuilder;
using MainApp.ViewModel.TabSettings;
using NLog;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace VpnSettingsTab
{
    /// <summary>
    /// This class is bound to the VPN settings tab in the View.
    /// Holds the properties for objects/templates that populate the UI controls.
    /// Contains commands for the UI controls.
    /// Inherits from TabSettingsGenericViewModel.
    /// </summary>
    internal class VpnSettingsViewModel : TabSettingsGenericViewModel
    {
        /// <summary>
        /// Written to only in SaveSettings, when the provider reports that the save failed.
        /// </summary>
        private static readonly Logger logger = LogManager.GetLogger("TabHealthSettingsViewModel");

        /// <summary>
        /// Looked up from the localized resources on each read, and raises no change notification
        /// of its own.
        /// </summary>
        public string TabName => MainApp.Globalization.Instance.GetString("IDS_SETTINGS_SECTION_VPN");

        /// <summary>
        /// Both commands have private setters and are not assigned, so they stay
        /// null until something sets them.
        /// </summary>
        public RelayCommand CreateSystemReportCommand { get; private set; } // RelayCommands are bound to the buttons.

        public RelayCommand InstallCredentialProviderCommand { get; private set; }

        private bool enableSettingsControls;

        /// <summary>
        /// ReloadSettings sets this to true as its last property assignment; nothing in this class
        /// sets it to false.
        /// </summary>
        public bool EnableSettingsControls
        {
            get { return enableSettingsControls; }
            set
            {
                enableSettingsControls = value;
                OnPropertyChanged(nameof(EnableSettingsControls));
            }
        }

        private VPNSettingsModel vpnSettingsModel;

        private IVPNSettingsProvider vpnSettingsProvider;

        /// <summary>
        /// SaveSettings changes this same instance in place and passes it to the provider, so it
        /// must already be loaded before any save runs. Replacing it raises PropertyChanged, which
        /// saves only when no load is in progress.
        /// </summary>
        public VPNSettingsModel VPNSettingsModel
        {
            get { return vpnSettingsModel; }
            set
            {
                vpnSettingsModel = value;
                OnPropertyChanged(nameof(VPNSettingsModel));
            }
        }

        private bool allowUserContextProfilesChecked;

        public bool AllowUserContextProfilesChecked
        {
            get { return allowUserContextProfilesChecked; }
            set
            {
                allowUserContextProfilesChecked = value;
                OnPropertyChanged(nameof(AllowUserContextProfilesChecked));
            }
        }

        private bool directAccessModeChecked;

        public bool DirectAccessModeChecked
        {
            get { return directAccessModeChecked; }
            set
            {
                directAccessModeChecked = value;
                OnPropertyChanged(nameof(DirectAccessModeChecked));
            }
        }

        private bool enableDirectAccessProfileId;

        /// <summary>
        /// Holds the same value as DirectAccessModeChecked, in both ReloadSettings and
        /// SaveSettings, so the profile selector is enabled only while Direct Access mode is on.
        /// </summary>
        public bool EnableDirectAccessProfileId
        {
            get { return enableDirectAccessProfileId; }
            set
            {
                enableDirectAccessProfileId = value;
                OnPropertyChanged(nameof(EnableDirectAccessProfileId));
            }
        }

        private Dictionary<int, string> directAccessProfileList;

        /// <summary>
        /// Keys are the profile values taken from Item2 of each machine-context profile
        /// description, and the display text comes from Item3. It is rebuilt on each reload.
        /// </summary>
        public Dictionary<int, string> DirectAccessProfileList
        {
            get { return directAccessProfileList; }
            set
            {
                directAccessProfileList = value;
                OnPropertyChanged(nameof(DirectAccessProfileList));
            }
        }

        private int directAccessProfileIdSelectedValue;

        /// <summary>
        /// Should match a key in DirectAccessProfileList. It is saved as DirectAccessProfile even
        /// while Direct Access mode is off.
        /// </summary>
        public int DirectAccessProfileIdSelectedValue
        {
            get { return directAccessProfileIdSelectedValue; }
            set
            {
                directAccessProfileIdSelectedValue = value;
                OnPropertyChanged(nameof(DirectAccessProfileIdSelectedValue));
            }
        }

        private VPNSettingsAdapterPrioritizationModel adapterPrioritizationSelectedValue;
        public VPNSettingsAdapterPrioritizationModel AdapterPrioritizationSelectedValue
        {
            get { return adapterPrioritizationSelectedValue; }
            set
            {
                adapterPrioritizationSelectedValue = value;
                OnPropertyChanged(nameof(AdapterPrioritizationSelectedValue));
            }
        }

        private VPNSettingsAdapterHandlingModel adapterHandlingSelectedValue;

        public VPNSettingsAdapterHandlingModel AdapterHandlingSelectedValue
        {
            get { return adapterHandlingSelectedValue; }
            set
            {
                adapterHandlingSelectedValue = value;
                OnPropertyChanged(nameof(AdapterHandlingSelectedValue));
            }
        }

        private VPNSettingsAdapterAddressAssignmentModel adapterAddrAssignSelectedValue;

        public VPNSettingsAdapterAddressAssignmentModel AdapterAddrAssignSelectedValue
        {
            get { return adapterAddrAssignSelectedValue; }
            set
            {
                adapterAddrAssignSelectedValue = value;
                OnPropertyChanged(nameof(AdapterAddrAssignSelectedValue));
            }
        }

        private bool autoRepairVPNAdapterChecked;

        public bool AutoRepairVPNAdapterChecked
        {
            get { return autoRepairVPNAdapterChecked; }
            set
            {
                autoRepairVPNAdapterChecked = value;
                OnPropertyChanged(nameof(AutoRepairVPNAdapterChecked));
            }
        }

        private bool restrictDNSQueriesChecked;

        public bool RestrictDNSQueriesChecked
        {
            get { return restrictDNSQueriesChecked; }
            set
            {
                restrictDNSQueriesChecked = value;
                OnPropertyChanged(nameof(RestrictDNSQueriesChecked));
            }
        }

        private bool showConnNotifChecked;

        public bool ShowConnNotifChecked
        {
            get { return showConnNotifChecked; }
            set
            {
                showConnNotifChecked = value;
                OnPropertyChanged(nameof(ShowConnNotifChecked));
            }
        }

        private bool showTrayIconChecked;

        public bool ShowTrayIconChecked
        {
            get { return showTrayIconChecked; }
            set
            {
                showTrayIconChecked = value;
                OnPropertyChanged(nameof(ShowTrayIconChecked));
            }
        }

        private bool showWelcomeMsgChecked;

        public bool ShowWelcomeMsgChecked
        {
            get { return showWelcomeMsgChecked; }
            set
            {
                showWelcomeMsgChecked = value;
                OnPropertyChanged(nameof(ShowWelcomeMsgChecked));
            }
        }

        private bool closeConnectorWhenConnectedChecked;

        public bool CloseConnectorWhenConnectedChecked
        {
            get { return closeConnectorWhenConnectedChecked; }
            set
            {
                closeConnectorWhenConnectedChecked = value;
                OnPropertyChanged(nameof(CloseConnectorWhenConnectedChecked));
            }
        }

        private bool enableCredentialProviderInstalledStatus;

        /// <summary>
        /// Filled from a live check of whether the credential provider is installed and registered,
        /// not from the model, and never written back by SaveSettings.
        /// </summary>
        public bool EnableCredentialProviderInstalledStatus // UI TextBlock.Visibility.
        {
            get { return enableCredentialProviderInstalledStatus; }
            set
            {
                enableCredentialProviderInstalledStatus = value;
                OnPropertyChanged(nameof(EnableCredentialProviderInstalledStatus));
            }
        }

        private bool credProviderSingleSignOnChecked;

        public bool CredProviderSingleSignOnChecked // UI CheckBox.IsChecked. Enables/disables single sign on.
        {
            get { return credProviderSingleSignOnChecked; }
            set
            {
                credProviderSingleSignOnChecked = value;
                OnPropertyChanged(nameof(CredProviderSingleSignOnChecked));
            }
        }

        private bool singleSignConnDefaultChecked;

        public bool SingleSignConnDefaultChecked // UI CheckBox.IsChecked.
        {
            get { return singleSignConnDefaultChecked; }
            set
            {
                singleSignConnDefaultChecked = value;
                OnPropertyChanged(nameof(SingleSignConnDefaultChecked));
            }
        }

        private bool enableSystServLogChecked;

        public bool EnableSystServLogChecked
        {
            get { return enableSystServLogChecked; }
            set
            {
                enableSystServLogChecked = value;
                OnPropertyChanged(nameof(EnableSystServLogChecked));
            }
        }

        private SystemServiceLogLevelModel systemServiceLogLevelSelectedValue;

        public SystemServiceLogLevelModel SystemServiceLogLevelSelectedValue // UI ComboBox.SelectedValue. 
        {
            get { return systemServiceLogLevelSelectedValue; }
            set
            {
                systemServiceLogLevelSelectedValue = value;
                OnPropertyChanged(nameof(SystemServiceLogLevelSelectedValue));
            }
        }

        #region Constructor

        /// <summary>
        /// Reads the settings; from then on each change of an option is saved at once.
        /// </summary>
        public VpnSettingsViewModel()
        {
            // Must exist before ReloadSettings runs, because ReloadSettings reads from it;
            // SaveSettings later writes through the same provider.
            vpnSettingsProvider = new VPNSettingsProvider();
            // Runs before the handler below is attached, so the initial property assignments
            // cannot trigger a save.
            ReloadSettings();
            // From here on, every notification raised through this class calls SaveSettings. That
            // includes the ones SaveSettings raises itself, which is why the loading flag is
            // needed.
            PropertyChanged += (sender, e) => SaveSettings();
        }

        #endregion

        #region Methods

        /// <summary>
        /// True while ReloadSettings or SaveSettings is running; SaveSettings returns at once while
        /// it is set.
        /// </summary>
        private bool loading;

        public override void ReloadSettings()
        {
            // Set first because ReloadSettings may run again after the constructor has attached
            // the save handler. Each setter below raises a notification, and without the flag each
            // one would save a half-filled state.
            loading = true;
            // Fetches a new model instance that replaces the old one; any earlier unsaved state in
            // the previous instance is dropped.
            VPNSettingsModel = vpnSettingsProvider.GetSettings();
            // ToDictionary throws if two profiles share the same Item2 value. When there are no
            // machine profiles, the list is empty.
            DirectAccessProfileList = new VPNProfileProvider().GetAllProfileDescriptions(VPNProfileContext.Machine).ToDictionary(p => p.Item2, p => p.Item3);
            AllowUserContextProfilesChecked = VPNSettingsModel.AllowUserContextProfiles;
            DirectAccessModeChecked = VPNSettingsModel.DirectAccessMode;
            // Starts the selector's enabled state from the stored mode, just as SaveSettings later
            // does from the checkbox.
            EnableDirectAccessProfileId = VPNSettingsModel.DirectAccessMode;
            DirectAccessProfileIdSelectedValue = VPNSettingsModel.DirectAccessProfile;
            AdapterPrioritizationSelectedValue = VPNSettingsModel.AdapterPrioritization;
            AdapterHandlingSelectedValue = VPNSettingsModel.AdapterHandling;
            AdapterAddrAssignSelectedValue = VPNSettingsModel.AdapterAddressAssignment;
            AutoRepairVPNAdapterChecked = VPNSettingsModel.AutoRepairVPNAdapter;
            RestrictDNSQueriesChecked = VPNSettingsModel.RestrictDNSQueries;
            ShowConnNotifChecked = VPNSettingsModel.ShowConnectNotification;
            ShowTrayIconChecked = VPNSettingsModel.ShowTrayIcon;
            ShowWelcomeMsgChecked = VPNSettingsModel.ShowWelcomeMessage;
            CloseConnectorWhenConnectedChecked = VPNSettingsModel.CloseConnectorWhenConnected;
            // Checked at load time only, so installing the provider later is shown after the next
            // reload.
            EnableCredentialProviderInstalledStatus = CredentialProviderUtils.IsCredentialProviderInstalledAndRegistered();
            CredProviderSingleSignOnChecked = VPNSettingsModel.CredentialProviderSingleSignOn;
            SingleSignConnDefaultChecked = VPNSettingsModel.CredentialProviderConnectDefaultCheckState;
            EnableSystServLogChecked = VPNSettingsModel.EnableSystemServiceLogging;
            SystemServiceLogLevelSelectedValue = VPNSettingsModel.SystemServiceLogLevel;
            EnableSettingsControls = true;
            // Cleared last, so that changes the user makes after loading are saved again.
            loading = false;
        }

        private void SaveSettings()
        {
            // Returns during a reload, or when the assignment below re-enters this method through
            // its own PropertyChanged.
            if (loading)
                return;
            // Needed because setting EnableDirectAccessProfileId below raises PropertyChanged,
            // which would call SaveSettings again before this save finishes.
            loading = true;
            VPNSettingsModel.AllowUserContextProfiles = AllowUserContextProfilesChecked;
            VPNSettingsModel.DirectAccessMode = DirectAccessModeChecked;
            // For example, when the user ticks Direct Access mode, its notification runs this
            // method. The model's DirectAccessMode becomes true and this line enables the profile
            // selector; the notification from this line re-enters and returns at the guard.
            EnableDirectAccessProfileId = DirectAccessModeChecked;
            // Copied whatever the mode, so a selection made while Direct Access is off is still
            // stored.
            VPNSettingsModel.DirectAccessProfile = DirectAccessProfileIdSelectedValue;
            VPNSettingsModel.AdapterPrioritization = AdapterPrioritizationSelectedValue;
            VPNSettingsModel.AdapterHandling = AdapterHandlingSelectedValue;
            VPNSettingsModel.AdapterAddressAssignment = AdapterAddrAssignSelectedValue;
            VPNSettingsModel.AutoRepairVPNAdapter = AutoRepairVPNAdapterChecked;
            VPNSettingsModel.RestrictDNSQueries = RestrictDNSQueriesChecked;
            VPNSettingsModel.ShowConnectNotification = ShowConnNotifChecked;
            VPNSettingsModel.ShowTrayIcon = ShowTrayIconChecked;
            VPNSettingsModel.ShowWelcomeMessage = ShowWelcomeMsgChecked;
            VPNSettingsModel.CloseConnectorWhenConnected = CloseConnectorWhenConnectedChecked;
            VPNSettingsModel.CredentialProviderSingleSignOn = CredProviderSingleSignOnChecked;
            VPNSettingsModel.CredentialProviderConnectDefaultCheckState = SingleSignConnDefaultChecked;
            VPNSettingsModel.EnableSystemServiceLogging = EnableSystServLogChecked;
            VPNSettingsModel.SystemServiceLogLevel = SystemServiceLogLevelSelectedValue;
            // The whole model is written on every single change. A failed save is only logged; the
            // properties keep the user's values and the model keeps the copied ones, with no
            // rollback.
            if (!vpnSettingsProvider.SaveSettings(VPNSettingsModel))
                logger.Error("The VPN settings were not saved");
            // Cleared only after the provider call has returned, so the next user change can save
            // again.
            loading = false;
        }

        #endregion
    }
}
