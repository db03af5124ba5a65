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

        /// <summary>
        /// SimpleIoc resolves the navigation service for this constructor, so it must already be
        /// registered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WelcomeViewModel(IFrameNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Gets the LoadedCommand.
        /// </summary>
        public RelayCommand LoadedCommand { get; private set; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void LoadedCommandExecute()
        {
        }

        /// <summary>
        /// Gets the GetStartedCommand.
        /// </summary>
        public RelayCommand GetStartedCommand { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshIsUserProfilesAllowedControls()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateUACIconVisibilityForUI()
        {
        }

        public System.Windows.Media.Imaging.BitmapSource UACShieldIcon { get; }

        /// <summary>
        /// This is an auto-property with no initializer. It starts at Visibility.Visible, because
        /// that is the enum's zero value.
        /// </summary>
        public System.Windows.Visibility UACShieldIconVisibility { get; set; }
    }
}
