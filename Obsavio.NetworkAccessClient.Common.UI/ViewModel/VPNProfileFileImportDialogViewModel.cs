/*
 * Backs the dialog that imports a VPN profile file. The user picks a file with the standard
 * open-file dialog, which starts in the logged-in user's Downloads folder. The user also marks the
 * profile as machine and/or user scope. OK or Cancel closes the Window passed as the command
 * parameter and records HasCanceled. The permission flags are fixed at construction for the view
 * to read. Only FilePath raises change notification, so the path box refreshes after a pick.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Input;

namespace Obsavio.NetworkAccessClient.Common.UI.ViewModel
{
    public class VPNProfileFileImportDialogViewModel : ViewModelBase
    {

        #region "Public functions"
        /// <summary>
        /// The permission flags go into readonly fields and cannot change during the dialog's life.
        /// </summary>
        public VPNProfileFileImportDialogViewModel(
            bool canModifyMachineProfiles, bool canModifyUserProfiles)
        {
            _okButtonCommand = new RelayCommand<Window>(OKButtonClick);
            _cancelButtonCommand = new RelayCommand<Window>(CancelButtonClick);
            _pickVPNProfileFileCommand = new RelayCommand<Window>(PickVPNProfileFileClick);
            _canModifyMachineProfiles = canModifyMachineProfiles;
            _canModifyUserProfiles = canModifyUserProfiles;
        }
        #endregion

        #region "Public members"
        public ICommand OKButtonCommand => _okButtonCommand;

        public ICommand CancelButtonCommand => _cancelButtonCommand;

        public ICommand PickVPNProfileFileCommand => _pickVPNProfileFileCommand;

        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                // Set updates the field and raises PropertyChanged only when the value differs,
                // which refreshes the bound path text.
                Set(ref _filePath, value);
            }
        }

        /// <summary>
        /// These have no notification; the view writes them and the caller reads them after close.
        /// </summary>
        public bool IsMachineProfile
        {
            get
            {
                return _isMachineProfile;
            }
            set
            {
                _isMachineProfile = value;
            }
        }

        public bool IsUserProfile
        {
            get
            {
                return _isUserProfile;
            }
            set
            {
                _isUserProfile = value;
            }
        }


        public bool CanModifyMachineProfiles
        {
            get
            {
                return _canModifyMachineProfiles;
            }
        }

        public bool CanModifyUserProfiles
        {
            get
            {
                return _canModifyUserProfiles;
            }
        }

        /// <summary>
        /// Starts false, so closing the window by any means other than Cancel leaves it false.
        /// </summary>
        public bool HasCanceled
        {
            get
            {
                return _hasCanceled;
            }
            private set
            {
                _hasCanceled = value;
            }
        }

        #endregion

        #region "Private Members"
        private readonly ICommand _okButtonCommand;
        private readonly ICommand _cancelButtonCommand;
        private readonly ICommand _pickVPNProfileFileCommand;
        private string _filePath;
        private bool _isMachineProfile;
        private bool _isUserProfile;
        private bool _hasCanceled;
        private readonly bool _canModifyMachineProfiles;
        private readonly bool _canModifyUserProfiles;
        #endregion

        #region "Private functions"
        /// <summary>
        /// FilePath may still be null here if no file was picked, so the caller must handle an
        /// empty choice.
        /// </summary>
        private void OKButtonClick(Window window)
        {
            HasCanceled = false;
            window.Close();
        }

        private void CancelButtonClick(Window window)
        {
            HasCanceled = true;
            window.Close();
        }

        private void PickVPNProfileFileClick(Window window)
        {
            // The filter has five entries, and "All Files" comes first, so the default filter
            // index of 1 lists every file.
            OpenFileDialog ofd = new OpenFileDialog
            {
                InitialDirectory = CredentialsUtil.Instance.GetLoggedInUserDownloadsFolderPath(),
                Filter = "All Files|*.*|EC&I Files(*.ecproj;*.cssp)|*.ecproj;*.cssp|SSP Files (*.ssp)|*.ssp|ProxySG Files (*.spg)|*.spg|CC Files (*.ccproj;*.ccpolicy)|*.ccproj;*.ccpolicy"
            };
            // The path is only replaced when the dialog returns true; cancelling the picker keeps
            // the previous FilePath.
            if (ofd.ShowDialog() == true)
            {
                FilePath = ofd.FileName;
            }
        }

        #endregion
    }
}
