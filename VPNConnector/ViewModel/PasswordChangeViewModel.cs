/*
 * Lets the user change the password of the store's active VPN profile, then decides which page to
 * show. The view writes the three secrets through public setters, and they are read only inside
 * this class, when the change command hands them to a client along with the active profile id. The
 * outcome sets an error label and message that the view binds to. On success the connector page
 * opens. Cancel picks its target page from the current connection state.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.UI;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Linq;
using System.Security;
using System.Windows;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using VPNConnector.Source;

namespace VPNConnector.ViewModel
{
    public class PasswordChangeViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// The navigation service given to the constructor; every page change in this class goes
        /// through it.
        /// </summary>
        IFrameNavigationService frameNavigationService;
        private SecureString oldPassword;
        private SecureString newPassword;
        private SecureString confirmPassword;
        private string vpnProfileName;
        private string passwordErrorMessage;
        /// <summary>
        /// Starts hidden and is changed only by the change command, which raises PropertyChanged
        /// itself because this setter does not.
        /// </summary>
        private Visibility enablePasswordChangeFailedLabel = Visibility.Hidden;

        public SecureString OldPassword
        {
            // The getter is private, so the view can write the secret but only this class reads
            // it; the same holds for NewPassword and ConfirmPassword.
            private get { return oldPassword; }
            set
            {
                oldPassword = value;
            }
        }

        public SecureString NewPassword
        {
            private get { return newPassword; }
            set
            {
                newPassword = value;
            }
        }

        public SecureString ConfirmPassword
        {
            private get { return confirmPassword; }
            set
            {
                confirmPassword = value;
            }
        }

        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand ChangePasswordCommand { get; private set; }

        public PasswordChangeViewModel(IFrameNavigationService navigationService)
        {
            ChangePasswordCommand = new RelayCommand(ChangePasswordCommandMethod, CheckChangePasswordCommand);
            CancelCommand = new RelayCommand(CancelCommandMethod);

            frameNavigationService = navigationService;
        }

        public string VPNProfileName
        {
            get { return vpnProfileName; }
            set
            {
                vpnProfileName = value;
                // This is the only setter here that notifies the view, so a profile name set from
                // outside shows at once.
                RaisePropertyChanged(nameof(VPNProfileName));
            }
        }

        public string PasswordErrorMessage
        {
            get { return passwordErrorMessage; }
            set
            {
                // This setter raises no notification, so whoever sets the message must raise
                // PropertyChanged for it, as the change command does.
                passwordErrorMessage = value;
            }
        }

        public Visibility EnablePasswordChangeFailedLabel
        {
            get { return enablePasswordChangeFailedLabel; }
            set
            {
                enablePasswordChangeFailedLabel = value;
            }
        }

        /// <summary>
        /// Each attempt builds a new client and loads the config into it before changing the active
        /// profile's password.
        /// </summary>
        private void ChangePasswordCommandMethod()
        {
            PasswordChangeResult result;
            VPNProfileStore profileStore = App.VPNProfileStore;
            // A new client is made on each attempt, and its config is loaded from the store before
            // ChangePassword runs.
            F51Client client = new F51Client();
            client.LoadConfigFile(profileStore);
           
            // ChangePassword gets only the profile id and the three secrets. Whether the new and
            // confirm entries match is reported back through its result.
            result = client.ChangePassword(profileStore.GetActiveProfileId(), OldPassword, NewPassword, ConfirmPassword);
            
            // On failure the matching profile is saved, removed from both lists, and the active
            // profile is re-initialised. If no profile has the active id, only the failure label
            // is shown.
            if (result != PasswordChangeResult.Success)
            {
                EnablePasswordChangeFailedLabel = Visibility.Visible;
                // PasswordsDoNotMatch gets its own message. Any other result that is not Success
                // gets the generic invalid-password message.
                PasswordErrorMessage = result == PasswordChangeResult.PasswordsDoNotMatch ? Resources.PasswordErrorDoNotMatch : Resources.InvalidPasswordMessage;
                RaisePropertyChanged(nameof(EnablePasswordChangeFailedLabel));
                RaisePropertyChanged(nameof(PasswordErrorMessage));
                VPNProfileModel profile;
                // The local list is checked first. SingleOrDefault throws if two profiles share
                // the id.
                profile = profileStore.LocalProfiles.SingleOrDefault(p => p.Id == profileStore.GetActiveProfileId());
                if (profile == null)
                    profile = profileStore.NonLocalProfileList.SingleOrDefault(p => p.Id == profileStore.GetActiveProfileId());

                if (profile != null)
                {
                    // The profile is saved before it is removed from the lists.
                    profileStore.SaveConfig(profile);
                    profileStore.LocalProfiles.Remove(profile);
                    profileStore.NonLocalProfileList.Remove(profile);
                    // This runs after both removals, so it works on lists that no longer hold the
                    // profile.
                    App.VPNProfileStore.InitActiveProfile();
                }

            }
            else
            {
                // On success the failure label is hidden and the connector page opens.
                EnablePasswordChangeFailedLabel = Visibility.Hidden;
                RaisePropertyChanged(nameof(EnablePasswordChangeFailedLabel));
                frameNavigationService.NavigateToPage(new Uri("/UI/View/ConnectorView.xaml", UriKind.Relative));
            }
        }

        private bool CheckChangePasswordCommand()
        {
            // This always returns true, so the change command is always enabled; bad entries are
            // caught only through ChangePassword's result.
            return true;
        }

        private void CancelCommandMethod()
        {
            // Only Connected returns to the status page. Connecting and every other status go to
            // the start page.
            if (App.VPNStatusProvider.Status.ConnectState == VPNServiceStatusConnectState.Connected)
            {
                frameNavigationService.NavigateToPage(new Uri("/UI/View/VPNStatusView.xaml", UriKind.Relative));
            }
            else
            {
                frameNavigationService.NavigateToPage(new Uri("/UI/View/OurVpnConnect.xaml", UriKind.Relative));
            }
        }
    }
}
