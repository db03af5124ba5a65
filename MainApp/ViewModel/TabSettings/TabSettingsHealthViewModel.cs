/*
 * Backs the health agent settings section. ReloadSettings reads the settings model, the locally
 * stored access-control service addresses and the DHCP-provided address text. It copies the
 * model's flags into local fields, then tells every binding to refresh. Each checkbox setter
 * writes both its local field and the model. The command handlers change the address list through
 * ServiceIPListRequest and then call ReloadSettings, so the view always shows what was stored.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MainApp.Helpers.MessageBuilder;
using MainApp.Models;
using MainApp.RestAPI.ServiceIPList;
using MainApp.Views.Subviews.Settings;
using NLog;

namespace MainApp.ViewModel.TabSettings
{
    public class TabSettingsHealthViewModel : TabSettingsGenericViewModel
    {

        // logging
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        // controls
        private bool settingsControlsEnabled;


        /// <summary>
        /// Backs EnableHealthAgentControls. ReloadSettings and that property's setter both take its
        /// value from the model's IsEnabled, never from the value assigned.
        /// </summary>
        private bool healthAgentControlsEnabled;

        /// <summary>
        /// Replaced on every ReloadSettings and null until the first call. Every getter and setter
        /// that goes through HealthAgentSettingsModel needs ReloadSettings to have run first.
        /// </summary>
        private Obsavio.NetworkAccessClient.Common.UI.Model.HealthAgentSettingsModel healthAgentSettingsModel;

        private Obsavio.NetworkAccessClient.Common.UI.Model.IHealthAgentSettingsProvider healthAgentSettingsProvider;

        // Local copy of actual underlying data service structure
        private ObservableCollection<HealthServiceAddress> accessControlServiceIPsFromRegistryList;

        /// <summary>
        /// These fields are copies taken in ReloadSettings. Each setter below updates its field
        /// together with the matching model property.
        /// </summary>
        private bool healthAgentServiceChecked;
        private string accessControlServicesFromDHCP;

        private bool useBasicAuthChecked;
        private bool useNTLMAutheChecked;
        private bool validateX509CertChecked;
        private bool quarantServStartChecked;
        private bool quarantResumePowerSavingModeChecked;
        private bool detectOSHotfixesChecked;
        private bool notifyOnHealthyChecked;
        private bool notifyOnQuarantineChecked;

        /// <summary>
        /// A new dialog is created each time OpenServiceAddrRegListDialog runs.
        /// </summary>
        private AccessServiceIPList accessServiceIPList;

        private RelayCommand serviceAddrRegListDialogCommand;

        private RelayCommand saveServiceAddrCommand;

        private RelayCommand deleteServiceAddrCommand;

        private RelayCommand serviceAddrDHCPClearCommand;

        /// <summary>
        /// The row picked in the address list. DeleteServiceAddrCommand can only execute while it
        /// is set.
        /// </summary>
        private HealthServiceAddress selectedServiceAddress;



        public string TabName => Globalization.Instance.GetString("IDS_SETTINGS_SECTION_HEALTHAGENT");


        public RelayCommand ServiceAddrRegListDialogCommand
        {
            get { return serviceAddrRegListDialogCommand; }
            private set { serviceAddrRegListDialogCommand = value; }
        }

        public RelayCommand SaveServiceAddrCommand
        {
            get { return saveServiceAddrCommand; }
            private set { saveServiceAddrCommand = value; }
        }

        public RelayCommand DeleteServiceAddrCommand
        {
            get { return deleteServiceAddrCommand; }
            private set { deleteServiceAddrCommand = value; }
        }

        public RelayCommand ServiceAddrDHCPClearCommand
        {
            get { return serviceAddrDHCPClearCommand; }
            private set { serviceAddrDHCPClearCommand = value; }
        }

        /// <summary>
        /// Nothing is read here. Settings arrive when SettingsMainViewModel selects this section
        /// and calls ReloadSettings.
        /// </summary>
        public TabSettingsHealthViewModel()
        {
            healthAgentSettingsProvider = new Obsavio.NetworkAccessClient.Common.UI.Model.HealthAgentSettingsProvider();
            ServiceAddrRegListDialogCommand = new RelayCommand(OpenServiceAddrRegListDialog);
            SaveServiceAddrCommand = new RelayCommand(SaveServiceAddresses);
            // The second lambda makes the delete command run only while a row is selected.
            DeleteServiceAddrCommand = new RelayCommand(DeleteServiceAddress, () => SelectedServiceAddress != null);
            ServiceAddrDHCPClearCommand = new RelayCommand(ClearServiceAddrDHCP);
            Messenger.Default.Register<Message>(this, OnMessageReceived);
        }

        /// <summary>
        /// Reads the settings, the stored access-control service addresses and those that DHCP gave
        /// the service (when the section is selected); each change of the settings model is saved at once.
        /// </summary>
        public override void ReloadSettings()
        {
            healthAgentSettingsModel = healthAgentSettingsProvider.GetSettings();
            // A new handler is attached to each freshly fetched model. Whenever that model raises
            // PropertyChanged, it is written back at once, and a failed save is only logged.
            healthAgentSettingsModel.PropertyChanged += (sender, e) =>
            {
                if (!healthAgentSettingsProvider.SaveSettings(healthAgentSettingsModel))
                    log.Error("The health agent settings were not saved");
            };
            // The chained assignment sets both the checkbox state and the controls-enabled state
            // from IsEnabled.
            healthAgentServiceChecked = healthAgentControlsEnabled = healthAgentSettingsModel.IsEnabled;
            useNTLMAutheChecked = healthAgentSettingsModel.UseNtlmAuth;
            useBasicAuthChecked = healthAgentSettingsModel.UseBasicAuth;
            validateX509CertChecked = healthAgentSettingsModel.ValidateX509Cert;
            quarantServStartChecked = healthAgentSettingsModel.QuarantineOnNacServeStart;
            quarantResumePowerSavingModeChecked = healthAgentSettingsModel.QuarantineOnResume;
            detectOSHotfixesChecked = healthAgentSettingsModel.DetectOsHotfixes;
            notifyOnHealthyChecked = healthAgentSettingsModel.ReportOnHealthy;
            notifyOnQuarantineChecked = healthAgentSettingsModel.ReportOnQuarantine;
            // Each stored address becomes one HealthServiceAddress with only Name set. Because the
            // collection is rebuilt, any earlier edits to the bound list are replaced.
            accessControlServiceIPsFromRegistryList = new ObservableCollection<HealthServiceAddress>(ServiceIPListRequest.GetCustomIPListLocal().Select(a => new HealthServiceAddress { Name = a.Address }));
            // The DHCP-provided addresses come back from the service connection as a single string
            // for display.
            accessControlServicesFromDHCP = ServiceIPListRequest.GetDHCPIPList(App.SvcConnection);
            // An empty property name tells WPF that all properties changed, so every binding in
            // the section re-reads its value.
            RaisePropertyChanged(string.Empty);
        }

        private void OpenServiceAddrRegListDialog()
        {
            // Owner is set to the main window so the dialog stays on top of it. ShowDialog blocks
            // until the dialog closes, and only then does ReloadSettings pick up what it stored.
            accessServiceIPList = new AccessServiceIPList { Owner = Application.Current.MainWindow };
            accessServiceIPList.ShowDialog();
            ReloadSettings();
        }

        private void SaveServiceAddresses()
        {
            // Only the Name of each row is stored. Reloading afterwards rebuilds the list from
            // what was actually saved.
            ServiceIPListRequest.SaveCustomIPListLocal(AccessControlServiceIPsFromRegistryList.Select(a => a.Name));
            ReloadSettings();
        }

        private void DeleteServiceAddress()
        {
            // Remove returns false when the item is not in the list, but the list is saved either
            // way.
            AccessControlServiceIPsFromRegistryList.Remove(SelectedServiceAddress);
            SaveServiceAddresses();
        }

        private void ClearServiceAddrDHCP()
        {
            // The shown text is cleared only if the service reports the clear succeeded.
            if (ServiceIPListRequest.ClearDHCPIPList(App.SvcConnection))
                AccessControlServiceIPsFromDHCPText = "";
        }

        /// <summary>
        /// Always true; assignments are ignored.
        /// </summary>
        public bool EnableSettingsControls
        {
            get { return true; }
            set { }
        }



        /// <summary>
        /// The setter ignores assignments, so only ReloadSettings replaces the model.
        /// </summary>
        public Obsavio.NetworkAccessClient.Common.UI.Model.HealthAgentSettingsModel HealthAgentSettingsModel
        {
            get { return healthAgentSettingsModel; }
            set { }
        }

        public bool HealthAgentServiceChecked
        {
            get { return HealthAgentSettingsModel.IsEnabled; }
            set
            {
                // Same-value assignments return early, so bindings that echo the value back do not
                // repeat the work below.
                if (value != HealthAgentSettingsModel.IsEnabled)
                {
                    HealthAgentSettingsModel.IsEnabled = value;
                    healthAgentServiceChecked = value;

                    if (!healthAgentServiceChecked)
                    {
                        // Unchecking clears only the displayed DHCP text and the in-memory address
                        // list. SaveCustomIPListLocal is not called here, so the stored list stays
                        // unchanged until a save command runs.
                        AccessControlServiceIPsFromDHCPText = "";
                        AccessControlServiceIPsFromRegistryList.Clear();
                    }
                    // The assigned value is ignored by that setter, which re-reads IsEnabled;
                    // since IsEnabled was just set to value, the two agree.
                    EnableHealthAgentControls = value;
                }
            }
        }

        public bool EnableHealthAgentControls
        {
            get { return healthAgentControlsEnabled; }
            set
            {
                // The state comes from the model, not from the assigned value.
                healthAgentControlsEnabled = HealthAgentSettingsModel.IsEnabled;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// ReloadSettings writes the field directly. The setter is what raises a notification for
        /// this single property.
        /// </summary>
        public ObservableCollection<HealthServiceAddress> AccessControlServiceIPsFromRegistryList
        {
            get { return accessControlServiceIPsFromRegistryList; }
            set
            {
                accessControlServiceIPsFromRegistryList = value;
                RaisePropertyChanged();
            }
        }

        public HealthServiceAddress SelectedServiceAddress
        {
            get { return selectedServiceAddress; }
            set
            {
                selectedServiceAddress = value;
                RaisePropertyChanged();
            }
        }

        public string AccessControlServiceIPsFromDHCPText
        {
            get { return accessControlServicesFromDHCP; }
            set
            {
                accessControlServicesFromDHCP = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The getter is derived from the NTLM flag, so the two always show as opposites. Example:
        /// with NTLM true this reads false, whatever useBasicAuthChecked holds.
        /// </summary>
        public bool UseBasicAuthChecked
        {
            get { return !UseNTLMAutheChecked; }
            set
            {
                useBasicAuthChecked = value;

                if (useBasicAuthChecked)
                {
                    // Setting NTLM to false does not call back into this setter, so the two
                    // setters cannot recurse. Setting Basic to true first writes UseNtlmAuth
                    // false, then UseBasicAuth true.
                    UseNTLMAutheChecked = false;
                }
                // Setting Basic to false leaves NTLM unchanged. Example: with NTLM false, Basic
                // still reads true afterwards, even though the model's UseBasicAuth is now false.
                HealthAgentSettingsModel.UseBasicAuth = useBasicAuthChecked;

                RaisePropertyChanged();
            }
        }

        public bool UseNTLMAutheChecked
        {
            get { return useNTLMAutheChecked; }
            set
            {
                useNTLMAutheChecked = value;

                if (useNTLMAutheChecked)
                {
                    // Setting Basic to false does not change NTLM, so this nested call ends after
                    // writing UseBasicAuth false. UseNtlmAuth true is written afterwards.
                    UseBasicAuthChecked = false;
                }
                HealthAgentSettingsModel.UseNtlmAuth = useNTLMAutheChecked;

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// This and the flags below follow one pattern: store the local copy, mirror it into the
        /// model, and notify. The model's own change notification then triggers the save attached
        /// in ReloadSettings.
        /// </summary>
        public bool ValidateX509CertChecked
        {
            get { return validateX509CertChecked; }
            set
            {
                validateX509CertChecked = value;
                HealthAgentSettingsModel.ValidateX509Cert = validateX509CertChecked;
                RaisePropertyChanged();
            }
        }

        public bool QuarantServStartChecked
        {
            get { return quarantServStartChecked; }
            set
            {
                quarantServStartChecked = value;
                HealthAgentSettingsModel.QuarantineOnNacServeStart = quarantServStartChecked;
                RaisePropertyChanged();
            }
        }

        public bool QuarantResumePowerSavingModeChecked
        {
            get { return quarantResumePowerSavingModeChecked; }
            set
            {
                quarantResumePowerSavingModeChecked = value;
                HealthAgentSettingsModel.QuarantineOnResume = quarantResumePowerSavingModeChecked;
                RaisePropertyChanged();
            }
        }

        public bool DetectOSHotfixesChecked
        {
            get { return detectOSHotfixesChecked; }
            set
            {
                detectOSHotfixesChecked = value;
                HealthAgentSettingsModel.DetectOsHotfixes = detectOSHotfixesChecked;
                RaisePropertyChanged();
            }
        }

        public bool NotifyOnHealthyChecked
        {
            get { return notifyOnHealthyChecked; }
            set
            {
                notifyOnHealthyChecked = value;
                HealthAgentSettingsModel.ReportOnHealthy = notifyOnHealthyChecked;
                RaisePropertyChanged();
            }
        }

        public bool NotifyOnQuarantineChecked
        {
            get { return notifyOnQuarantineChecked; }
            set
            {
                notifyOnQuarantineChecked = value;
                HealthAgentSettingsModel.ReportOnQuarantine = notifyOnQuarantineChecked;
                RaisePropertyChanged();
            }
        }

        // MessageReceived notification
        private void OnMessageReceived(Message e)
        {
            // The SettingsStarted message only assigns EnableSettingsControls, whose setter does
            // nothing.
            if (e.Equals(Message.SettingsStarted))
            {
                this.EnableSettingsControls = true;
            }
        }
    }
}
