/*
 * Backs the welcome page. Its start command opens the profile management page. On load it decides
 * whether to show the Windows shield icon that marks an action needing elevation, showing it only
 * when user profiles are not allowed and the process is not running as administrator.
 */
using Obsavio.NetworkAccessClient.Common.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Runtime.CompilerServices;
using VPNConnector.Source;

namespace VPNConnector.ViewModel
{
    public class WelcomeViewModel : ViewModelBase
    {
        IFrameNavigationService _navigationService;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WelcomeViewModel(IFrameNavigationService navigationService)
        {
            _navigationService = navigationService;
            LoadedCommand = new RelayCommand(LoadedCommandExecute);
            // Navigation goes by URI rather than key. Because the URI matches the configured
            // ManageVPNProfiles entry, the history records that key, and Parameter is left as it
            // was.
            GetStartedCommand = new RelayCommand(() => _navigationService.NavigateToPage(new System.Uri("/UI/View/ManageVPNProfiles.xaml", System.UriKind.Relative)));
            // The bitmap is converted once from the system shield icon; only its visibility
            // changes later.
            UACShieldIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Shield.Handle,
                System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Whether profiles may be kept for the user; else a new profile is the machine's, which
        /// takes an administrator.
        /// </summary>
        private bool isUserProfilesAllowed;

        /// <summary>
        /// Gets the LoadedCommand.
        /// </summary>
        public RelayCommand LoadedCommand { get; private set; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void LoadedCommandExecute()
        {
            RefreshIsUserProfilesAllowedControls();
        }

        /// <summary>
        /// Gets the GetStartedCommand.
        /// </summary>
        public RelayCommand GetStartedCommand { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshIsUserProfilesAllowedControls()
        {
            isUserProfilesAllowed = App.VPNProfileProvider.IsUserContextProfilesEnabled();
            UpdateUACIconVisibilityForUI();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateUACIconVisibilityForUI()
        {
            bool elevated = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent())
                .IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            // For example, user profiles disabled and a non-elevated process give Visible; either
            // condition being true gives Collapsed.
            UACShieldIconVisibility = isUserProfilesAllowed || elevated ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            // The property's setter raises nothing, so the view is told here.
            RaisePropertyChanged(nameof(UACShieldIconVisibility));
        }

        public System.Windows.Media.Imaging.BitmapSource UACShieldIcon { get; }

        public System.Windows.Visibility UACShieldIconVisibility { get; set; }
    }
}
