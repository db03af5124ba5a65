/*
 * Backs the page where a VPN profile is picked and connected, and keeps the profile list, the
 * chosen profile and the credentials typed for it. On load, ReloadProfileList fills the list from
 * App.VPNProfileStore. The page then moves to the welcome page when no profile exists, or to the
 * status page while a connection is up or coming up. List refreshes go through NotifyUI and then
 * ProfileMainSelectionChangedMethod, which makes the selection the store's active profile and sets
 * the change-password tab on the shared MainViewModel. Connecting opens the status page, hands its
 * view model the profile and secrets, and returns to the main page from its callback. No property
 * setter here raises a change event; the methods raise them after changing state.
 */
using Obsavio.NetworkAccessClient.Common.UI;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using VPNConnector.Source;
using System;
using System.Windows.Input;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Obsavio.NetworkAccessClient.Common.Config;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Obsavio.NetworkAccessClient.Common.IPC;
using NLog;
using System.Security;

namespace VPNConnector.ViewModel
{
    public partial class ConnectVPNViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// One logger shared by all instances, which records page loads and the lock and unlock
        /// steps around a reload.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("ConnectVPNViewModel");
        IFrameNavigationService frameNavigationService;
        /// <summary>
        /// NotifyUI replaces this list rather than editing it. SetSelectedProfile's -1 path can
        /// leave it null when the store has neither list.
        /// </summary>
        private ObservableCollection<VPNProfileModel> vpnProfilesMainList = new ObservableCollection<VPNProfileModel>();
        /// <summary>
        /// The profile that Connect uses; ProfileMainSelectionChangedMethod copies it from
        /// selectedVpnMainProfile, the list's own selection.
        /// </summary>
        private VPNProfileModel selectedVpnProfile;
        private VPNProfileModel selectedVpnMainProfile;
        private bool hasStoredWindowsCredentials;
        private string userNameInputText;
        private bool isInputCredentialsRequired;
        /// <summary>
        /// Secrets set from the view and passed by reference to the status view model on Connect;
        /// nothing in this class reads their contents.
        /// </summary>
        private SecureString userPassword;
        private SecureString certOrLicPassword;
        private SecureString oneTimePassword;
        private bool hasSelectedProfile = true;

        public ICommand LoadedCommand { get; private set; }
        public RelayCommand<object> ConnectCommand { get; private set; }
        public ICommand ProfileMainSelectionChangedCommand { get; private set; }

        /// <summary>
        /// The getter is private, so only this class reads the value, in ConnectCommandMethod.
        /// </summary>
        public SecureString UserPassword
        {
            private get { return userPassword; }
            set
            {
                userPassword = value;
            }
        }

        public SecureString CertOrLicPassword
        {
            private get { return certOrLicPassword; }
            set
            {
                certOrLicPassword = value;
            }
        }

        public SecureString OneTimePassword
        {
            private get { return oneTimePassword; }
            set
            {
                oneTimePassword = value;
            }
        }

        public ConnectVPNViewModel(IFrameNavigationService navigationService)
        {
            // CanConnectCommand enables Connect only while a profile is selected.
            ConnectCommand = new RelayCommand<object>(ConnectCommandMethod, CanConnectCommand);
            LoadedCommand = new RelayCommand(LoadedCommandMethod);
            ProfileMainSelectionChangedCommand = new RelayCommand(ProfileMainSelectionChangedMethod);
            frameNavigationService = navigationService;
        }
        public void LoadedCommandMethod()
        {
            OnLoadedCommandMethod();
        }

        /// <summary>
        /// The profile chosen in the list is the one to connect; one with user and password
        /// authentication asks for them, starting with the profile's user name.
        /// </summary>
        private void ProfileMainSelectionChangedMethod()
        {
            SelectedVpnProfile = SelectedVpnMainProfile;
            hasSelectedProfile = SelectedVpnProfile != null;
            // The && skips IsUserNameRequired when no profile is selected, so the config of a null
            // profile is never read.
            IsInputCredentialsRequired = hasSelectedProfile && VPNHelperFunctions.IsUserNameRequired(SelectedVpnProfile.VPNProfileConfig);
            if (hasSelectedProfile)
            {
                UserNameInputText = SelectedVpnProfile.VPNProfileConfig.Username;
                // Every selection becomes the store's active profile, including the one NotifyUI
                // makes on each refresh.
                App.VPNProfileStore.SetActiveProfile(SelectedVpnProfile);
            }
            // The properties raise nothing when set, so the bound view learns of these changes
            // only here.
            RaisePropertyChanged(nameof(SelectedVpnProfile));
            RaisePropertyChanged(nameof(SelectedVpnMainProfile));
            RaisePropertyChanged(nameof(IsInputCredentialsRequired));
            RaisePropertyChanged(nameof(UserNameInputText));
            // A password can be changed for a profile that signs in with one.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MainViewModel>().EnableChangePasswordTabItem =
                IsInputCredentialsRequired ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        private void ConnectCommandMethod(object obj)
        {
            // Navigation comes first, so the status page's view model exists before it is filled.
            // The cast throws if that page's DataContext is not a VPNStatusViewModel.
            VPNStatusViewModel statusViewModel = (VPNStatusViewModel)
                                       frameNavigationService.NavigateToPage(new Uri("/UI/View/VPNStatusView.xaml", UriKind.Relative)).DataContext;
            statusViewModel.SelectedVpnProfile = SelectedVpnProfile;
            statusViewModel.UserName = UserNameInputText;

            statusViewModel.CertificateOrLicensePassword = CertOrLicPassword;
            statusViewModel.OneTimePassword = OneTimePassword;
            // The user password goes only with profiles that ask for credentials. Other profiles
            // get null, so a password typed for an earlier profile is not handed on.
            if (isInputCredentialsRequired == true) 
                statusViewModel.UserPassword = UserPassword;
            else
                statusViewModel.UserPassword = null;
          
            // Connect
            statusViewModel.TriggerVPNConnect(true, () =>
            {
                // Once the status model calls back, the frame returns to the main page through the
                // navigation service's shared instance.
                SwitchToConnectClicked();
            });

        }

        private bool CanConnectCommand(object arg)
        {
            // Selection raises no change event, so the button's state is re-read only when WPF's
            // CommandManager re-queries the command.
            return SelectedVpnProfile != null;
        }

        private void SwitchToConnectClicked()
        {
            IFrameNavigationService navigationService = FrameNavigationService.GetInstance();
            navigationService.NavigateToPage(new Uri("/UI/View/MainView.xaml", UriKind.Relative));
        }

        public VPNProfileModel SelectedVpnProfile
        {
            get { return selectedVpnProfile; }
            set
            {
                selectedVpnProfile = value;
            }
        }

        public VPNProfileModel SelectedVpnMainProfile
        {
            get { return selectedVpnMainProfile; }
            set
            {
                selectedVpnMainProfile = value;
            }
        }
        public bool IsInputCredentialsRequired
        {
            get
            {
                return isInputCredentialsRequired;
            }
            set
            {
                isInputCredentialsRequired = value;
            }
        }

        public bool HasStoredWindowsCredentials
        {
            get
            {
                return hasStoredWindowsCredentials;
            }
            set
            {
                hasStoredWindowsCredentials = value;
            }
        }

        public bool ShouldDisableCredentialInput
        {
            get
            {
                return true;
            }
        }

        public string UserNameInputText
        {
            get
            {
                return userNameInputText;
            }
            set
            {
                userNameInputText = value;
            }
        }

        public ObservableCollection<VPNProfileModel> VpnProfilesMainList
        {
            get { return vpnProfilesMainList; }
            set
            {
                vpnProfilesMainList = value;
            }
        }

        /// <summary>
        /// An id of -1 rebuilds the list from the context and selects its current profile. Any
        /// other id is looked up in the existing list, and null is selected if no profile matches.
        /// vpnProfilesMainList must be non-null on entry. The page then shows the selection.
        /// </summary>
        public void SetSelectedProfile(VPNProfileContext profileContext, int selectedProfileId)
        {
            // With profiles listed, the match needs both context and id, and SingleOrDefault
            // throws if two entries match. An empty list falls back to the main selection as it
            // stands.
            if (vpnProfilesMainList.Count != 0)
            {
                // A Machine and a User profile may share the id; the context tells them apart.
                SelectedVpnProfile = vpnProfilesMainList.SingleOrDefault(p => p.Context == profileContext && p.Id == selectedProfileId);
            }
            else
            {
                SelectedVpnProfile = SelectedVpnMainProfile;
            }

            // Set true even when the lookup found nothing; only the -1 path below clears it.
            hasSelectedProfile = true;
            if (selectedProfileId == -1)
            {
                // The old collection is emptied before the field points at a new one, so anything
                // still holding the old instance sees no profiles.
                vpnProfilesMainList.Clear();
                // LocalProfiles is used over Profiles whenever it is non-null.
                // GetObservableCollection turns a null list into a null field.
                vpnProfilesMainList = GetObservableCollection(App.VPNProfileStore.LocalProfiles != null ? App.VPNProfileStore.LocalProfiles : App.VPNProfileStore.Profiles);
                SelectedVpnMainProfile = App.VPNProfileStore.GetCurrentProfile();
                SelectedVpnProfile = SelectedVpnMainProfile;
                if (SelectedVpnMainProfile == null)
                {
                    hasSelectedProfile = false;
                }

            }

            // The page shows the profile, also when it is already open.
            if (vpnProfilesMainList != null)
            {
                // NotifyUI keeps SelectedVpnProfile if the new list holds its context and id. For
                // example, an id with no match leaves it null, and NotifyUI then selects the
                // store's current profile.
                NotifyUI(vpnProfilesMainList.ToList());
            }
        }

        private void OnLoadedCommandMethod()
        {
            logger.Debug("Loaded");

            // The list is refreshed before the checks below, whichever page ends up shown.
            ReloadProfileList(false);
            // The state is read once here. The profile check comes first, so with no profiles the
            // welcome page wins even while connected.
            VPNServiceStatusConnectState state = App.VPNStatusProvider.Status.ConnectState;
            // Without any profile there is nothing to connect: the welcome page helps set one up.
            if (!App.VPNProfileProvider.GetAllProfiles().Any())
            {
                frameNavigationService.NavigateToPage(new Uri("/UI/View/WelcomeView.xaml", UriKind.Relative));
            }
            // A connection that is up or coming up (such as at start, when the first status came
            // before this page) shows on the status page.
            else if (state == VPNServiceStatusConnectState.Connected || state == VPNServiceStatusConnectState.Connecting)
            {
                GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MainViewModel>().SwitchFromConnectToStatusPageIfRequired();
            }
        }

        public void ReloadProfileList(bool isEdited)
        {
            // A null store leaves the list and selection unchanged.
            VPNProfileStore profileStore = App.VPNProfileStore;
            IList<VPNProfileModel> profileModels = null;
            if (null != profileStore)
            {
                // While connected or connecting the store is not touched: the list already shown
                // is rebuilt as it is, and NotifyUI keeps the selection on the same profile.
                if (App.VPNStatusProvider.Status.ConnectState == VPNServiceStatusConnectState.Connected
                    || App.VPNStatusProvider.Status.ConnectState == VPNServiceStatusConnectState.Connecting)
                {
                    NotifyUI(vpnProfilesMainList.ToList());
                    return;
                }
                else
                {
                    // Lock and Unlock only write debug log entries around the reload.
                    LockMainThreadSelectionManeuver();

                    // The active profile is set up before Profiles is read and the active id is
                    // looked up.
                    profileStore.InitActiveProfile();
                    profileModels = profileStore.Profiles;
                    if (null != PasswordTrigger)
                    {
                        // The active profile is matched by id only; when none matches, subscribers
                        // are not told.
                        VPNProfileModel activeProfile = profileModels.SingleOrDefault(p => p.Id == profileStore.GetActiveProfileId());
                        if (activeProfile != null)
                        {
                            // Subscribers learn whether the active profile uses SAML. Nothing is
                            // raised when no handler is attached.
                            PasswordTrigger(activeProfile.SAMLSelected);
                        }
                    }

                    NotifyUI(profileModels);
                    UnlockMainThreadSelectionManeuver();
                }
            }
        }

        /// <summary>
        /// Shows the profiles in the page's list.
        /// </summary>
        private void NotifyUI(IList<VPNProfileModel> profileModels)
        {
            // Taken first: the list's new items may clear the list box's selection.
            VPNProfileModel selected = SelectedVpnProfile;
            // A new collection each time gives the list box a new source instead of changed items.
            VpnProfilesMainList = new ObservableCollection<VPNProfileModel>(profileModels);
            RaisePropertyChanged(nameof(VpnProfilesMainList));
            // The selection stays on its profile, else goes to the store's active one.
            SelectedVpnMainProfile = profileModels.FirstOrDefault(p => selected != null && p.Context == selected.Context && p.Id == selected.Id)
                ?? App.VPNProfileStore.GetCurrentProfile();
            // Applies the choice as a user selection would: it copies the choice to
            // SelectedVpnProfile, sets the store's active profile and raises the change events.
            ProfileMainSelectionChangedMethod();
        }

        private void LockMainThreadSelectionManeuver()
        { 
            logger.Debug("LockMainThreadSelectionManeuver");
        }

        public delegate void ProfileListEventUpdate(bool isSAMLProfileSelected);
        /// <summary>
        /// Raised only by ReloadProfileList, with the active profile's SAMLSelected flag.
        /// </summary>
        public event ProfileListEventUpdate PasswordTrigger;

        private void UnlockMainThreadSelectionManeuver()
        {
            logger.Debug("UnlockMainThreadSelectionManeuver");
        }

        private ObservableCollection<VPNProfileModel> GetObservableCollection(IEnumerable<VPNProfileModel> profileModelCollection)
        {
            // Null in gives null out, which SetSelectedProfile stores in the list field.
            if (profileModelCollection == null)
                return null;

            return new ObservableCollection<VPNProfileModel>(profileModelCollection);
        }
    }
}
