/*
 * Backs the confirmation dialog shown before a VPN profile is deleted. The constructor fixes
 * everything once: whether the delete-credentials checkbox appears, its initial tick, and a title
 * and message built from constants imported by the using static directive. The Yes and No commands
 * record Result and close the Window passed as their parameter. The caller reads Result and
 * DeleteCredentialsChecked after the window closes. No property raises PropertyChanged, so values
 * must be set before the view binds.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using System.Windows.Input;
using static Obsavio.NetworkAccessClient.Common.UI.ViewModel.NACConfirmationDialogViewModel;

namespace Obsavio.NetworkAccessClient.Common.UI.ViewModel
{
    public class VPNProfileDeletionConfirmationDialogViewModel : ViewModelBase
    {
        public VPNProfileDeletionConfirmationDialogViewModel(
            bool showDeleteCredentialsOption,
            bool isRasDialSuccessfullyInvoked,
            bool canModifyProfile,
            string profileName)
        {
            _yesButtonCommand = new RelayCommand<Window>(YesButtonClick);
            _noButtonCommand = new RelayCommand<Window>(NoButtonClick);
            // Three outcomes. The option is shown and the dial succeeded: ticked only if a stored
            // Windows credential password is found. Shown without a dial: unticked. Hidden:
            // unticked, so a hidden option always reports false.
            if (showDeleteCredentialsOption)
            {
                // If dialog displayed with the DeleteCredentials option
                DeleteCredentialsVisibility = Visibility.Visible;
                if (isRasDialSuccessfullyInvoked)
                {
                    DeleteCredentialsChecked = CredentialsUtil.Instance.CheckForPasswordInWindowsCredentialsEntry();
                }
                else
                {
                    DeleteCredentialsChecked = false;
                }
            }
            else
            {
                DeleteCredentialsVisibility = Visibility.Collapsed;
                DeleteCredentialsChecked = false;
            }
            VPNProfileDeletionTitle = ConfirmDeleteWindowTitle;
            // For profile "Office", a modifiable profile gives Part1, newline, Office, newline,
            // Part2. Otherwise a blank line and Part3 are added as well.
            if (canModifyProfile)
            {
                VPNProfileDeletionMessage = $"{ConfirmDeleteLocalPopUpMessagePart1}{Environment.NewLine}{profileName}{Environment.NewLine}{ConfirmDeleteLocalPopUpMessagePart2}";
            }
            else
            {
                VPNProfileDeletionMessage = $"{ConfirmDeleteLocalPopUpMessagePart1}{Environment.NewLine}{profileName}{Environment.NewLine}{ConfirmDeleteLocalPopUpMessagePart2}{Environment.NewLine}{Environment.NewLine}{ConfirmDeleteLocalPopUpMessagePart3}";
            }
        }

        #region "Properties"
        public ICommand YesButtonCommand => _yesButtonCommand;

        public ICommand NoButtonCommand => _noButtonCommand;

        /// <summary>
        /// Stays at the enum default MessageBoxResult.None until Yes or No is clicked. A window
        /// closed any other way therefore reports None.
        /// </summary>
        public MessageBoxResult Result
        {
            get
            {
                return _result;
            }
            private set
            {
                _result = value;
            }
        }

        public string VPNProfileDeletionTitle
        {
            get
            {
                return _vpnProfileDeletionTitle;
            }
            set
            {
                _vpnProfileDeletionTitle = value;
            }
        }

        public string VPNProfileDeletionMessage
        {
            get
            {
                return _vpnProfileDeletionMessage;
            }
            set
            {
                _vpnProfileDeletionMessage = value;
            }
        }

        public Visibility DeleteCredentialsVisibility
        {
            get
            {
                return _deleteCredentialsVisibility;
            }
            set
            {
                _deleteCredentialsVisibility = value;
            }
        }

        /// <summary>
        /// The checkbox writes back through this setter, and the caller reads it after close.
        /// </summary>
        public bool DeleteCredentialsChecked
        {
            get
            {
                return _deleteCredentialsChecked;
            }
            set
            {
                _deleteCredentialsChecked = value;
            }
        }
        #endregion

        #region "Private members"
        private readonly ICommand _yesButtonCommand;
        private readonly ICommand _noButtonCommand;
        private MessageBoxResult _result;
        private string _vpnProfileDeletionTitle;
        private string _vpnProfileDeletionMessage;
        private Visibility _deleteCredentialsVisibility;
        private bool _deleteCredentialsChecked;
        #endregion

        #region "Private functions"
        /// <summary>
        /// Expects the dialog's own Window as the command parameter. Result is set before Close so
        /// the caller finds it filled in once the window is gone.
        /// </summary>
        private void YesButtonClick(Window window)
        {
            Result = MessageBoxResult.Yes;
            window.Close();
        }

        private void NoButtonClick(Window window)
        {
            Result = MessageBoxResult.No;
            window.Close();
        }
        #endregion
    }
}
