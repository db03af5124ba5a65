using System.Collections.ObjectModel;
using NLog;
using VpnSettingsTab;

namespace MainApp.ViewModel.TabSettings
{
    /// <summary>
    /// join all tab view models to this one and sets up the combobox in the settings window
    /// </summary>
    public class SettingsMainViewModel : TabSettingsGenericViewModel
    {
        /// <summary>
        /// Holds the tab view models listed in the settings window selector; readonly, so the
        /// collection instance never changes.
        /// </summary>
        private readonly ObservableCollection<TabSettingsGenericViewModel> settingsViewModels;
        private TabSettingsGenericViewModel selectedSettingViewModel;

        // logging
        private static readonly Logger log = LogManager.GetCurrentClassLogger();


        public string TabName => Globalization.Instance.GetString("IDS_SETTINGS_SECTION_MAIN");

        public ObservableCollection<TabSettingsGenericViewModel> SettingsViewModels
        {
            get { return settingsViewModels; }
        }

        public SettingsMainViewModel(bool isAdmin) : base()
        {
            settingsViewModels = new ObservableCollection<TabSettingsGenericViewModel>
            {
                new VpnSettingsViewModel(),
                new TabSettingsAuthClientViewModel(),
                new TabSettingsHealthViewModel()
            };
            // The first section has read its settings; each other one reads them when it is selected.
            selectedSettingViewModel = settingsViewModels[0];
        }

        /// <summary>
        /// Reloads only the currently selected tab; throws if no tab is selected yet.
        /// </summary>
        public override void ReloadSettings()
        {
            selectedSettingViewModel.ReloadSettings();
        }

        public TabSettingsGenericViewModel SelectedSettingViewModel
        {
            get { return selectedSettingViewModel; }
            set
            {
                // the section reads its settings before the view shows it
                selectedSettingViewModel = value;
                if (value != null)
                    ReloadSettings();
                RaisePropertyChanged(nameof(SelectedSettingViewModel));
            }
        }
    }
}
