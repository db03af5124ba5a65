using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.UI.ViewModel;
using Obsavio.NetworkAccessClient.Common.WebApi;
using Microsoft.Web.WebView2.Core;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Obsavio.NetworkAccessClient.Common.UI.View
{
    /// <summary>
    /// Interaction logic for CloudServiceLoginDialog.xaml
    /// </summary>
    public partial class CloudServiceLoginDialog : Window
    {
        private static NLog.Logger logger;

        private static readonly Uri myOrgVirtualWANGatewayListURI;

        private bool _isLoginSuccessful;
        private int _numberOfCookiesFound;

        private Microsoft.Web.WebView2.Wpf.WebView2 webView_;

        private System.Windows.Controls.WebBrowser webBrowser_;

        private bool _keyCaptureActive;

        private bool _sso;

        private const string CloudServiceName = "CloudGen WAN";

        public class HttpCookie
        {
            public string Name { get; set; }
            public string Value { get; set; }

            public override string ToString()
            {
                // Gives the "name=value;" form, so joining several cookies yields one cookie
                // header value.
                return Name + "=" + Value + ";";
            }
        }

        /// <summary>
        /// Runs once per process before the first dialog, so every instance shares one logger and
        /// one parsed gateway list address.
        /// </summary>
        static CloudServiceLoginDialog()
        {
            logger = NLog.LogManager.GetLogger("CloudServiceLoginDialog");
            // Parsing here means a malformed address fails the first use of the type, not each
            // navigation.
            myOrgVirtualWANGatewayListURI = new Uri(CloudServiceURI.MyOrgVirtualWANGatewayList);
        }

        /// <summary>
        /// Starts true so a dialog closed by any path other than a completed sign-in reads as
        /// cancelled; only the dialog itself can clear it.
        /// </summary>
        public bool HasCanceled { get; private set; } = true;

        /// <summary>
        /// The sso and keyCaptureActive flags go both to the view model and, for key capture, to a
        /// field the dialog keeps for itself.
        /// </summary>
        public CloudServiceLoginDialog(bool sso, bool keyCaptureActive)
        {
            InitializeComponent();

            // The view model is set as the data context before any browser control exists, so
            // bindings resolve against it from the start.
            DataContext = new CloudServiceLoginDialogViewModel(CloudServiceName);

            // Sign-in state starts cleared for each new dialog; no cookies counted and no
            // successful sign-in yet.
            _isLoginSuccessful = false;
            _numberOfCookiesFound = 0;
            _keyCaptureActive = keyCaptureActive;
            _sso = sso;
        }

        /// <summary>
        /// Always reports true, whatever cookies were found.
        /// </summary>
        public bool IsCookiesValid { get { return true; } }

        public CloudServiceSession Session { get; }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
        }

        private void webBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
        }
            
        private void WebBrowser_Loaded()
        {
        }

        private void webBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {           
        }

        private void WebView_ContentLoadingAsync(object sender, CoreWebView2NavigationStartingEventArgs nav)
        {
        }

        private async void WebView_NavigationCompletedAsync(object sender, CoreWebView2NavigationCompletedEventArgs nav)
        {
        }

        private async void WebView2_SourceChangedAsync(bool activateSSO)
        {
        }

        private CloudServiceLoginDialogViewModel GetCloudServiceLoginDialog()
        {
            return null;
        }        

        private void HandleCancelButtonClick(object sender, RoutedEventArgs e)
        {            
        }        
    }
}

namespace Obsavio.NetworkAccessClient.Common.UI.ViewModel
{
    public class VPNProfileCloudServiceImportConfirmationDialogViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public VPNProfileCloudServiceImportConfirmationDialogViewModel(bool sso, bool keyCaptureActive, int numberOfProfiles)
        {
        }

        /// <summary>
        /// Command that gets executed when the user presses the OK button.
        /// </summary>
        public System.Windows.Input.ICommand OKButtonCommand { get; }

        /// <summary>
        /// Carries the user's choice back to the caller after the dialog closes; only this class
        /// sets it.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        public string VPNProfileImportMessage { get; set; }

        /// <summary>
        /// Enabled controls whether the certificate option can be changed; Checked holds whether
        /// certificates are imported with the profiles.
        /// </summary>
        public bool CertImportEnabled { get; set; }

        public bool CertImportChecked { get; set; }

        private void HandleCancelButtonClick(Window window)
        {            
        }
    }

    public class VPNProfileCloudServiceImportDialogViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private Model.VPNProfileCloudServiceImportDialogModel _model;
        private readonly bool _IsMachineProfileSupported;
        private readonly bool _IsUserProfileSupported;

        private int GetCountOfTabsUserCanProceedTo()
        {
            return 0;
        }

        private bool SaveVPNProfileButtonCommand(Window window)
        {
            return true;
        }

        private void HandleBrowseButtonClick()
        {
        }
                
        public VPNProfileCloudServiceImportDialogViewModel(CloudServiceSession serviceSession, bool isMachineProfileSupported, bool isUserProfileSupported)
        {
        }

        /// <summary>
        /// Command that gets executed when the user presses the Save button.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand<Window> OKButtonCommand { get; }

        /// <summary>
        /// Command that gets executed when the user clicks on the "Cancel" button.
        /// </summary>
        public System.Windows.Input.ICommand CancelButtonCommand { get; }

        /// <summary>
        /// Command that gets executed when the user clicks on the "Browse" button and wants to pick a VPN profile file from disk.
        /// </summary>
        public System.Windows.Input.ICommand PickVPNProfileFileCommand { get; }

        public List<Model.VirtualWANEntryModel> VirtualWANList { get; set; }

        public List<Model.GatewayEntryModel> GatewayList { get; set; }

        public List<Model.SiteEntryModel> SiteList { get; set; }

        /// <summary>
        /// One virtual WAN is chosen at a time, while gateways and sites allow several selections
        /// each.
        /// </summary>
        public Model.VirtualWANEntryModel SelectedVirtualWAN { get; set; }

        public List<Model.GatewayEntryModel> SelectedGateways { get; set; }

        public List<Model.SiteEntryModel> SelectedSites { get; set; }

        public int SelectedTabIndex { get; set; }

        public bool IsMachineProfile { get; set; }

        public bool IsUserProfile { get; set; }

        /// <summary>
        /// Machine and user profile support is fixed at construction; the checkboxes can only
        /// follow what was passed in.
        /// </summary>
        public bool CanModifyMachineProfiles { get { return _IsMachineProfileSupported; } }
        public bool CanModifyUserProfiles { get { return _IsUserProfileSupported; } }

        /// <summary>
        /// Starts true so closing the window without saving leaves the caller treating the import
        /// as cancelled.
        /// </summary>
        public bool HasCanceled { get; private set; } = true;

        private void HandleOKButtonClick(Window window)
        {
        }

        private void HandleCancelButtonClick(Window window)
        {
        }

    }
}
