/*
 * Base type for each settings section: SettingsMainViewModel calls ReloadSettings when a section
 * is selected, so the section re-reads its stored settings.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;

namespace MainApp.ViewModel.TabSettings
{
    public abstract class TabSettingsGenericViewModel : ViewModelBase
    {
        protected TabSettingsGenericViewModel()
        {
        }

        public abstract void ReloadSettings();

        protected void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
