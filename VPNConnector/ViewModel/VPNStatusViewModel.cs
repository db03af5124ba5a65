using Obsavio.NetworkAccessClient.Common.UI.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NLog;
using System.Windows;
using Obsavio.NetworkAccessClient.Common.UI;
using Obsavio.NetworkAccessClient.Common.Helpers;
using VPNConnector.Source;
using Obsavio.NetworkAccessClient.Common.IPC;
using System.Net.NetworkInformation;
using Obsavio.NetworkAccessClient.Common.Config;
using System.Security;
using System.Runtime.CompilerServices;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;

namespace VPNConnector.ViewModel
{
    /// <summary>
    /// ViewModel for our vpn status page
    /// </summary>
    public class VPNStatusViewModel : ViewModelBase
    {
        #region Members
        /// <summary>
        /// The container supplies this through the constructor, and it is kept for later page
        /// changes.
        /// </summary>
        IFrameNavigationService _navigationService;

        #endregion

        /// <summary>
        /// SimpleIoc fills this parameter when it builds the view model, so an
        /// IFrameNavigationService must be registered before the first resolution.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VPNStatusViewModel(IFrameNavigationService navigationService)
        {
            _navigationService = navigationService;
            LoadedCommand = new RelayCommand(LoadedCommandMethod);
            ReconnectCommand = new RelayCommand(() => ReconnectCommandExecute(null), () => ReconnectCommandCan(null));
            DisconnectAndCancelCommand = new RelayCommand<object>(DisconnectAndCancelCommandExecute, DisconnectAndCancelCommandCan);
        }

        /// <summary>
        /// The text set by SetCustomStatusMessage, shown in place of the state's own.
        /// </summary>
        private string customStatusMessage;

        /// <summary>
        /// What cancelling a connect that is under way does after disconnecting.
        /// </summary>
        private System.Action cancelAction;

        #region Commands

        /// <summary>
        /// Gets the LoadedCommand.
        /// </summary>
        public RelayCommand LoadedCommand { get; private set; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadedCommandMethod()
        {
            SetUIFromVPNStatus();
        }

        /// <summary>
        /// Gets the ReconnectCommand.
        /// </summary>
        public RelayCommand ReconnectCommand { get; private set; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReconnectCommandExecute(object variable)
        {
            // Only a profile that this page connected can be connected again.
            if (SelectedVpnProfile != null)
            {
                TriggerVPNConnect(true, cancelAction);
            }
        }

        /// <summary>
        /// Gets the DisconnectAndCancelCommand.
        /// </summary>
        public RelayCommand<object> DisconnectAndCancelCommand { get; private set; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DisconnectAndCancelCommandExecute(object variable)
        {
            // Ends the connection, or the connect under way, and returns to the connect page.
            App.VPNConnectionHelper.DisconnectFromVPN();
            if (cancelAction != null)
            {
                cancelAction();
            }
        }

        /// <summary>
        /// Returns true for any argument, so this check never disables the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool DisconnectAndCancelCommandCan(object variable)
        {
            return true;
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets and sets the SelectedVpnProfile property.
        /// </summary>
        public VPNProfileModel SelectedVpnProfile { private get; set; }

        /// <summary>
        /// What is one Time password required.
        /// </summary>
        public bool IsOneTimePasswordRequired { private get; set; } = true;

        /// <summary>
        /// Gets and sets the UserName property.
        /// </summary>
        public string UserName { private get; set; }

        /// <summary>
        /// Gets and sets the UserPassword property.
        /// </summary>
        public SecureString UserPassword { private get; set; }

        /// <summary>
        /// Gets and sets the CertificateOrLicensePassword property.
        /// </summary>
        public SecureString CertificateOrLicensePassword { private get; set; }

        /// <summary>
        /// Gets and sets the OneTimePassword property.
        /// </summary>
        public SecureString OneTimePassword { private get; set; }

        #endregion

        #region dependencies

        /// <summary>
        /// Connects the selected profile with the credentials handed over; onCancel returns to the
        /// connect page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TriggerVPNConnect(bool userInitiated, System.Action onCancel)
        {
            string msg;
            SecureString nonAuthFailureLogOnInfo;
            string debugInfoForNonAuthFailure;
            cancelAction = onCancel;
            customStatusMessage = null;
            ProfileNameLabel = SelectedVpnProfile.Description;
            logger.Info("Connecting profile {0} {1} (asked by the user: {2})", SelectedVpnProfile.Context, SelectedVpnProfile.Id, userInitiated);
            if (!VPNHelperFunctions.ConnectVPNNoWait(SelectedVpnProfile.Context, SelectedVpnProfile.Id, UserName, UserPassword, CertificateOrLicensePassword,
                IsOneTimePasswordRequired ? OneTimePassword : null, null, out msg, out nonAuthFailureLogOnInfo, out debugInfoForNonAuthFailure))
            {
                HasErrorRetry = true;
                SetCustomStatusMessage(msg);
                return;
            }
            HasErrorRetry = false;
            StatusMessage = string.Format(Resources.ConnectingTo, ProfileNameLabel);
            SetBindingStatusForUI();
        }

        private static Logger logger = LogManager.GetLogger(nameof(VPNStatusViewModel));

        /// <summary>
        /// Deal with any required navigation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Navigate()
        {
        }

        /// <summary>
        /// Like DisconnectAndCancelCommandCan, any argument leaves reconnect enabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool ReconnectCommandCan(object variable)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetUIFromVPNStatus()
        {
            IVPNServiceStatus status = App.VPNStatusProvider.Status;
            ServiceAvailable = status.IsServiceAvailable;
            ConnectBindingStatus = (int)status.ConnectState;
            if (!string.IsNullOrEmpty(status.ProfileName))
            {
                ProfileNameLabel = status.ProfileName;
            }

            // A custom message (a connect that was refused) stays while the service stays
            // disconnected without an error of its own.
            if (status.IsError != 0 || status.ConnectState != VPNServiceStatusConnectState.Disconnected)
            {
                customStatusMessage = null;
            }
            HasErrorRetry = status.IsError != 0 || customStatusMessage != null;
            switch (status.ConnectState)
            {
                case VPNServiceStatusConnectState.Connecting:
                    StatusMessage = string.Format(Resources.ConnectingTo, ProfileNameLabel);
                    break;
                case VPNServiceStatusConnectState.Connected:
                    StatusMessage = string.Format(Resources.ConnectedTo, ProfileNameLabel);
                    break;
                case VPNServiceStatusConnectState.Disconnecting:
                    StatusMessage = Resources.Disconnecting;
                    break;
                case VPNServiceStatusConnectState.Reconnecting:
                    StatusMessage = Resources.Reconnecting;
                    break;
                default:
                    StatusMessage = Resources.Disconnected;
                    break;
            }
            if (status.IsError != 0 && !string.IsNullOrEmpty(status.StatusMessage))
            {
                StatusMessage = status.StatusMessage;
            }
            SetBindingStatusForUI();
        }

        /// <summary>
        /// The desired custom message on the ready screen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCustomStatusMessage(string customStatusMessage)
        {
            this.customStatusMessage = customStatusMessage;
            SetBindingStatusForUI();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetCustomStatusMessage()
        {
            customStatusMessage = null;
            SetBindingStatusForUI();
        }
        #endregion

        #region BindingFunctions
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetBindingStatusForUI()
        {
            if (customStatusMessage != null)
            {
                StatusMessage = customStatusMessage;
            }
            RaisePropertyChanged(nameof(ProfileNameLabel));
            RaisePropertyChanged(nameof(StatusMessage));
            RaisePropertyChanged(nameof(ConnectBindingStatus));
            RaisePropertyChanged(nameof(ServiceAvailable));
            RaisePropertyChanged(nameof(HasErrorRetry));
        }

        /// <summary>
        /// ProfileNameLabel and StatusMessage are plain auto-properties. Setting them does not
        /// raise PropertyChanged through ViewModelBase, so a binding only picks up a new value when
        /// it reads the property again.
        /// </summary>
        public string ProfileNameLabel
        {
            get;
            set;
        }

        public string StatusMessage
        {
            get;
            set;
        }

        /// <summary>
        /// This is an auto-property with no change notification, the same as the labels above.
        /// </summary>
        public int ConnectBindingStatus { get; set; }

        /// <summary>
        /// Both flags start as true before anything assigns them.
        /// </summary>
        public bool ServiceAvailable { get; set; } = true;
        public bool HasErrorRetry { get; set; } = true;
        #endregion
    }
}
