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
        /// sso lets WebView2 sign in with the account of the Windows session; keyCaptureActive is
        /// kept in a field of the dialog.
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

        /// <summary>
        /// The session of a completed sign-in; null otherwise.
        /// </summary>
        public CloudServiceSession Session { get; private set; }

        /// <summary>
        /// Opens the sign-in page in WebView2 where it is enabled, else in the WebBrowser control.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            if (new Model.WebView2SettingProvider().IsWebView2Enabled())
            {
                webView_ = new Microsoft.Web.WebView2.Wpf.WebView2();
                webView_.NavigationStarting += WebView_NavigationStarting;
                webView_.NavigationCompleted += WebView_NavigationCompletedAsync;
                MainGrid.Children.Add(webView_);
                StartWebView2Async(_sso);
            }
            else
            {
                webBrowser_ = new System.Windows.Controls.WebBrowser();
                webBrowser_.Navigating += webBrowser_Navigating;
                webBrowser_.Navigated += webBrowser_Navigated;
                webBrowser_.Loaded += (s, args) => WebBrowser_Loaded();
                MainGrid.Children.Add(webBrowser_);
            }
        }

        /// <summary>
        /// The portal goes on to the gateway list once signed in: the session is then built from
        /// the browser's cookies and the address's query, and the dialog closes.
        /// </summary>
        private void webBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.Uri == null || !IsGatewayListPage(e.Uri))
                return;
            var viewModel = GetViewModel();
            List<string> cookies = viewModel.GetBrowserCookies(e.Uri);
            _numberOfCookiesFound = cookies.Count;
            viewModel.ProcessCookies(cookies);
            viewModel.ProcessCookies(e.Uri);
            if (CompleteLogin())
                e.Cancel = true;
        }

        private void WebBrowser_Loaded()
        {
            webBrowser_.Navigate(GetViewModel().AuthURL);
        }

        private void webBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            logger.Debug("Navigated to {0}", e.Uri?.GetLeftPart(UriPartial.Path));
        }

        private void WebView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs nav)
        {
            if (Uri.TryCreate(nav.Uri, UriKind.Absolute, out Uri uri) && IsGatewayListPage(uri))
                GetViewModel().ProcessCookies(uri);
        }

        private async void WebView_NavigationCompletedAsync(object sender, CoreWebView2NavigationCompletedEventArgs nav)
        {
            Uri uri = webView_.Source;
            if (!nav.IsSuccess || uri == null || !IsGatewayListPage(uri))
                return;
            var cookies = new List<string>();
            foreach (CoreWebView2Cookie cookie in await webView_.CoreWebView2.CookieManager.GetCookiesAsync(uri.AbsoluteUri))
                cookies.Add(new HttpCookie { Name = cookie.Name, Value = cookie.Value }.ToString());
            _numberOfCookiesFound = cookies.Count;
            GetViewModel().ProcessCookies(cookies);
            CompleteLogin();
        }

        /// <summary>
        /// Starts WebView2 (with single sign-on when activateSSO is set), drops the cookies of an
        /// earlier sign-in where that is enabled, and opens the sign-in page.
        /// </summary>
        private async void StartWebView2Async(bool activateSSO)
        {
            try
            {
                await webView_.EnsureCoreWebView2Async(await CreateWebView2EnvironmentAsync(activateSSO));
                if (Obsavio.NetworkAccessClient.Common.Config.VPNMisc.WebView2DeleteAllCookiesEnabled)
                    webView_.CoreWebView2.CookieManager.DeleteAllCookies();
                webView_.Source = GetViewModel().AuthURL;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "WebView2 could not be started");
                Close();
            }
        }

        /// <summary>
        /// The WebView2 environment of the library's dialogs: its user data in a folder under the
        /// user's local application data, which the user can write wherever the app is installed.
        /// </summary>
        internal static System.Threading.Tasks.Task<CoreWebView2Environment> CreateWebView2EnvironmentAsync(bool activateSSO)
        {
            string userDataFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obsavio", "WebView2");
            return CoreWebView2Environment.CreateAsync(null, userDataFolder, new CoreWebView2EnvironmentOptions { AllowSingleSignOnUsingOSPrimaryAccount = activateSSO });
        }

        private CloudServiceLoginDialogViewModel GetViewModel()
        {
            return DataContext as CloudServiceLoginDialogViewModel;
        }

        private static bool IsGatewayListPage(Uri uri)
        {
            return uri.IsAbsoluteUri && uri.Host.Equals(myOrgVirtualWANGatewayListURI.Host, StringComparison.OrdinalIgnoreCase)
                && uri.AbsolutePath.StartsWith(myOrgVirtualWANGatewayListURI.AbsolutePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Closes the dialog with the session when the cookies gave one.
        /// </summary>
        private bool CompleteLogin()
        {
            var viewModel = GetViewModel();
            _isLoginSuccessful = viewModel.IsCookiesValid;
            logger.Info("Sign-in page left with {0} cookies, signed in: {1}", _numberOfCookiesFound, _isLoginSuccessful);
            if (!_isLoginSuccessful)
                return false;
            Session = viewModel.Session;
            HasCanceled = false;
            viewModel.EndBrowserSession();
            Close();
            return true;
        }

        private void HandleCancelButtonClick(object sender, RoutedEventArgs e)
        {
            var viewModel = GetViewModel();
            viewModel.ResetCookies();
            viewModel.EndBrowserSession();
            HasCanceled = true;
            Close();
        }
    }
}

namespace Obsavio.NetworkAccessClient.Common.UI.ViewModel
{
    using Obsavio.NetworkAccessClient.Common.Config;

    public class VPNProfileCloudServiceImportConfirmationDialogViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public VPNProfileCloudServiceImportConfirmationDialogViewModel(bool sso, bool keyCaptureActive, int numberOfProfiles)
        {
            VPNProfileImportMessage = numberOfProfiles + " VPN profile(s) will be imported. Do you want to continue?";
            OKButtonCommand = new GalaSoft.MvvmLight.Command.RelayCommand<Window>(window =>
            {
                Result = MessageBoxResult.OK;
                window.Close();
            });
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
            Result = MessageBoxResult.Cancel;
            window.Close();
        }
    }

    public class VPNProfileCloudServiceImportDialogViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private Model.VPNProfileCloudServiceImportDialogModel _model;
        private readonly bool _IsMachineProfileSupported;
        private readonly bool _IsUserProfileSupported;

        private Model.VirtualWANEntryModel _selectedVirtualWAN;
        private List<Model.GatewayEntryModel> _gatewayList;
        private List<Model.SiteEntryModel> _siteList;
        private int _selectedTabIndex;

        /// <summary>
        /// The tabs are the virtual WAN, its gateways and sites, and the context: the second opens
        /// once a virtual WAN is chosen, the third once a gateway or site is.
        /// </summary>
        private int GetCountOfTabsUserCanProceedTo()
        {
            if (SelectedVirtualWAN == null)
                return 1;
            return SelectedGateways.Count + SelectedSites.Count == 0 ? 2 : 3;
        }

        /// <summary>
        /// Imports the chosen gateways and sites into the chosen context once the user confirms
        /// their number; false when the user does not, or a profile could not be imported.
        /// </summary>
        private bool ImportSelectedProfiles(Window window)
        {
            int numberOfProfiles = SelectedGateways.Count + SelectedSites.Count;
            var confirmation = new VPNProfileCloudServiceImportConfirmationDialogViewModel(false, false, numberOfProfiles);
            new View.VPNProfileCloudServiceImportConfirmationDialog(confirmation) { Owner = window }.ShowDialog();
            if (confirmation.Result != MessageBoxResult.OK)
                return false;

            VPNProfileContext context = IsMachineProfile ? VPNProfileContext.Machine : VPNProfileContext.User;
            int imported = 0;
            foreach (Model.GatewayEntryModel gateway in SelectedGateways)
                if (_model.ImportProfileFromConfig(CGWProfileType.Gateway, gateway.UUid, 0, context) != null)
                    imported++;
            foreach (Model.SiteEntryModel site in SelectedSites)
                if (_model.ImportProfileFromConfig(CGWProfileType.Site, site.UUid, 0, context) != null)
                    imported++;
            return imported == numberOfProfiles;
        }

        private void HandleBrowseButtonClick()
        {
        }
                
        public VPNProfileCloudServiceImportDialogViewModel(CloudServiceSession serviceSession, bool isMachineProfileSupported, bool isUserProfileSupported)
        {
            _model = new Model.VPNProfileCloudServiceImportDialogModel(serviceSession);
            _IsMachineProfileSupported = isMachineProfileSupported;
            _IsUserProfileSupported = isUserProfileSupported;
            IsMachineProfile = isMachineProfileSupported && !isUserProfileSupported;
            IsUserProfile = isUserProfileSupported;
            SelectedGateways = new List<Model.GatewayEntryModel>();
            SelectedSites = new List<Model.SiteEntryModel>();
            VirtualWANList = new List<Model.VirtualWANEntryModel>(_model.GetVirtualWANList());
            OKButtonCommand = new GalaSoft.MvvmLight.Command.RelayCommand<Window>(HandleOKButtonClick);
            CancelButtonCommand = new GalaSoft.MvvmLight.Command.RelayCommand<Window>(HandleCancelButtonClick);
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

        public List<Model.GatewayEntryModel> GatewayList { get => _gatewayList; set => Set(ref _gatewayList, value); }

        public List<Model.SiteEntryModel> SiteList { get => _siteList; set => Set(ref _siteList, value); }

        /// <summary>
        /// One virtual WAN is chosen at a time, while gateways and sites allow several selections
        /// each.
        /// </summary>
        public Model.VirtualWANEntryModel SelectedVirtualWAN
        {
            get => _selectedVirtualWAN;
            set
            {
                Set(ref _selectedVirtualWAN, value);
                GatewayList = new List<Model.GatewayEntryModel>(_model.GetGatewayList(value));
                SiteList = new List<Model.SiteEntryModel>(_model.GetSiteList(value));
                SelectedGateways.Clear();
                SelectedSites.Clear();
            }
        }

        public List<Model.GatewayEntryModel> SelectedGateways { get; set; }

        public List<Model.SiteEntryModel> SelectedSites { get; set; }

        public int SelectedTabIndex { get => _selectedTabIndex; set => Set(ref _selectedTabIndex, value); }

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

        /// <summary>
        /// Goes on to the next tab that the choices open; on the last one imports, and closes the
        /// dialog when that went through.
        /// </summary>
        private void HandleOKButtonClick(Window window)
        {
            if (SelectedTabIndex < 2)
            {
                if (SelectedTabIndex + 1 < GetCountOfTabsUserCanProceedTo())
                    SelectedTabIndex++;
                return;
            }
            if (GetCountOfTabsUserCanProceedTo() == 3 && (IsMachineProfile || IsUserProfile) && ImportSelectedProfiles(window))
            {
                HasCanceled = false;
                window.Close();
            }
        }

        private void HandleCancelButtonClick(Window window)
        {
            HasCanceled = true;
            window.Close();
        }

    }
}
