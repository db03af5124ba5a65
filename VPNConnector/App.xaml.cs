using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using VPNConnector.ViewModel;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using Obsavio.NetworkAccessClient.Common.UI;
using NLog;
using Obsavio.NetworkAccessClient.Common.Config;
using System.Diagnostics;
using ServiceConnectionException = Obsavio.NetworkAccessClient.Common.IPC.ServiceConnectionException;
using System.Windows.Controls;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Obsavio.NetworkAccessClient.Common.Styling;
using System.Drawing;
using Runtime2;

namespace VPNConnector
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
        #region Data members
        /// <summary>
        /// AppDomain handler is registered before startup so failures outside the try block below
        /// still reach it.
        /// </summary>
        private static readonly NLog.Logger Logger = LogManager.GetLogger("AppUI");

        private static MainWindow mainWindow = null;

        public static Frame currentMainFrame;

        private static System.Windows.Forms.ToolStripItem trayOpenItem = null;

        private static System.Windows.Forms.ToolStripItem trayAboutItem = null;

        private static System.Windows.Forms.ToolStripMenuItem traySitesMenu = null;

        private static System.Windows.Forms.ToolStripItem trayLoadSiteItem = null;

        private static System.Windows.Forms.ToolStripItem trayClearCredentialItem = null;

        private static System.Windows.Forms.ToolStripItem traySeparatorItem = null;

        private static System.Windows.Forms.ToolStripItem trayExitItem = null;

        private bool isInitialized;

        /// <summary>
        /// The last notification that the service pushed, shown by showToast.
        /// </summary>
        private static ToastNotifications.ToastType toastType;

        private static string toastText;
        #endregion

        #region Properties
        /// <summary>
        /// Gets main window.
        /// </summary>
        public static Window AppMainWindow
        {
            // Null until Main creates the window.
            get { return mainWindow; }
        }

        /// <summary>
        /// Gets or sets service connection.
        /// </summary>
        public static ServiceConnection SvcConnection { get; private set; }

        /// <summary>
        /// Gets or sets VPNStatusProvider
        /// </summary>
        public static IVPNServiceStatusProvider VPNStatusProvider { get; private set; }

        /// <summary>
        /// Gets or sets VPNConnectionHelper
        /// </summary>
        public static VPNConnectionHelper VPNConnectionHelper { get; private set; }

        /// <summary>
        /// Gets or sets VPN profile provider.
        /// </summary>
        public static Obsavio.NetworkAccessClient.Common.UI.Model.IVPNProfileProvider VPNProfileProvider { get; private set; }

        /// <summary>
        /// Gets the profiles that the connect and password change pages choose from.
        /// </summary>
        public static VPNConnector.Source.VPNProfileStore VPNProfileStore { get; private set; }

        /// <summary>
        /// Gets or sets settings provider.
        /// </summary>
        private static Obsavio.NetworkAccessClient.Common.UI.Model.IVPNSettingsProvider settingsProvider = null;

        /// <summary>
        /// Gets or sets auth client settings provider.
        /// </summary>
        private static Obsavio.NetworkAccessClient.Common.UI.Model.IAuthClientSettingsProvider authClientSettingsProvider = null;

        /// <summary>
        /// Gets or sets WebView2 settings provider.
        /// </summary>
        private static Obsavio.NetworkAccessClient.Common.UI.Model.IWebView2SettingProvider webView2SettingsProvider = null;

        /// <summary>
        /// Gets or sets FWAuthHelper
        /// </summary>
        public static FWAuthHelper FWAuthHelper { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether start with hidden main window ["-hide" has been used].
        /// </summary>
        public static bool StartWithHiddenMainWindow
        {
            get { return hideMainWindow; }
            set { hideMainWindow = value; }
        }

        private static bool hideMainWindow = false;

        /// <summary>
        /// Gets or sets trayIcon
        /// </summary>
        public static System.Windows.Forms.NotifyIcon TrayIcon { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// App
        /// </summary>
        private App()
        {
            this.InitializeComponent();
        }


        private void App_Startup()
        {
            InitTrayIcon();
            TakeMessageFromUser();
            ((ViewModelLocator)Resources["Locator"]).Main.OpenStartPage();
            if (StartWithHiddenMainWindow)
            {
                mainWindow.Hide();
            }
            isInitialized = true;
        }

        /// <summary>
        /// setup tray icon
        /// </summary>
        private void InitTrayIcon()
        {
            TrayIcon = new System.Windows.Forms.NotifyIcon
            {
                Icon = Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location),
                Text = Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.VPNConnectorWindowTitle,
                Visible = settingsProvider.GetSettings().ShowTrayIcon,
            };
            TrayIcon.DoubleClick += NotifyIcon_DoubleClick;
            SetupContextMenu();
        }

        /// <summary>
        /// hide tray icon
        /// </summary>
        public static void HideTrayIcon()
        {
            if (TrayIcon != null)
            {
                TrayIcon.Visible = false;
            }
        }

        private static void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            AFToast.ShowErrorMessage();
        }

        private static void showToast()
        {
            ToastNotifications.Show(toastType, toastText);
        }

        /// <summary>
        /// Shows the tray icon, which the service may have hidden, and the notification in it.
        /// </summary>
        private void showToastMsgAndTrayIcon(VPNProfileContext profileContext)
        {
            Logger.Info("Notification for a {0} profile: {1}", profileContext, toastText);
            Dispatcher.Invoke(() =>
            {
                if (TrayIcon != null)
                {
                    TrayIcon.Visible = true;
                }
            });
            showToast();
        }

        /// <summary>
        /// Main
        /// </summary>
        /// <param name="args">The args.</param>
        [STAThread]
        private static void Main(string[] args)
        {
            Logger.Info(string.Format(Bootstrapper.vk(2770), Process.GetCurrentProcess().Id, Assembly.GetExecutingAssembly().GetName().Version));
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnAppDomainUnhandledException);
            Logger.Info(Bootstrapper.vk(2880));

            // With this argument the process exits before taking the single-instance mutex, so no
            // window or service connection is created.
            if (args.Contains(Bootstrapper.vk(2952)))
            {
                return;
            }

            try
            {
                // The mutex is disposed only after app.Run returns, so it is held for the whole
                // lifetime of the UI.
                using (new SingleGlobalInstanceMutex())
                {
                    // The App is constructed before MainWindow so that resources loaded by its
                    // InitializeComponent exist when the window is built.
                    App app = new App();
                    Logger.Info(Bootstrapper.vk(2984));
                    mainWindow = new MainWindow();
                    Logger.Info(Bootstrapper.vk(3034));

                    // Only the first argument is checked, and the comparison is case-sensitive;
                    // the profile switch in the TimeoutException handler is compared in lower case
                    // instead.
                    if (args.Length != 0 && args[0].Equals(Bootstrapper.vk(3084)))
                    {
                        Logger.Info(Bootstrapper.vk(3092));
                        StartWithHiddenMainWindow = true;
                    }

                    // Order matters here: the service connection is set up first, then status
                    // monitoring starts, then site discovery and automatic login run, all before
                    // the message loop starts.
                    initVPNManagerServiceConnection();
                    VPNStatusProvider.Start();
                    Logger.Info(Bootstrapper.vk(3132));
                    FWAuthHelper.ReloadAndCheckSiteAutoDiscovery();
                    FWAuthHelper.DoAutoLoginOnStartup();
                    // Run(window) would show the window after the startup has hidden it: a hidden
                    // start runs without it, until ShowVPNConnector shows it.
                    app.Run(StartWithHiddenMainWindow ? null : mainWindow);
                }
            }
            catch (TimeoutException)
            {
                IntPtr windowHandle = UITools.GetWindowHandle(Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.VPNConnectorWindowTitle);
                // If no window with that title is found, nothing is sent and this process simply
                // exits.
                if (windowHandle != IntPtr.Zero)
                {
                    // Zero means no profile was requested or none matched the given id.
                    int profileId = 0;
                    if (args.Length >= 2 && !string.IsNullOrEmpty(args[0]) && !string.IsNullOrEmpty(args[1]) && args[0].ToLower().Equals(Bootstrapper.vk(3190)))
                    {
                        // A null result leaves profileId at zero.
                        Tuple<VPNProfileContext, int> profile = new Obsavio.NetworkAccessClient.Common.UI.Model.VPNProfileProvider(VPNProfileSearchFilter.All, null).GetVPNProfileFromStringId(args[1]);
                        if (profile != null)
                        {
                            // The sign carries the profile context: machine profile 4 is sent as
                            // -4, user profile 4 as 4. The receiving window must decode it the
                            // same way.
                            profileId = profile.Item1 == VPNProfileContext.Machine ? -profile.Item2 : profile.Item2;
                        }
                    }

                    // The receiving window has to handle this exact message number; profileId
                    // travels in the wParam.
                    UITools.SendMessage(windowHandle, VPNConnector.MainWindow.WM_SHOW_VPN_CONNECTOR, profileId, IntPtr.Zero);
                }
            }
            catch (Exception ex)
            {
                // Any other startup failure is only logged, and Main returns, ending the process.
                Logger.Error(ex, Bootstrapper.vk(3210));
            }
        }



        /// <summary>
        /// on start up
        /// </summary>
        /// <param name="e">event argument</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (!isInitialized)
            {
                App_Startup();
            }
        }

        /// <summary>
        /// Handles VPN service status updates.
        /// </summary>
        /// <param name="status">Service event's argument.</param>
        public static void RefreshServiceStatus(IVPNServiceStatus status)
        {
            if (status == null || Current == null)
            {
                return;
            }
            Current.Dispatcher.BeginInvoke(new Action(() => notifyViewAboutNewServiceStatus(status)));
        }

        /// <summary>
        /// Notifies main view about updated status and displays main window if error has occured.
        /// </summary>
        /// <param name="status">New service status.</param>
        private static void notifyViewAboutNewServiceStatus(IVPNServiceStatus status)
        {
            MainViewModel main = ((ViewModelLocator)Current.Resources["Locator"]).Main;
            ((ViewModelLocator)Current.Resources["Locator"]).VPNStatusPage.SetUIFromVPNStatus();
            if (status.ConnectState == VPNServiceStatusConnectState.Connected || status.ConnectState == VPNServiceStatusConnectState.Connecting)
            {
                main.SwitchFromConnectToStatusPageIfRequired();
            }
            else if (status.ConnectState == VPNServiceStatusConnectState.Disconnected)
            {
                main.SwitchFromStatusToConnectPageIfRequired();
            }

            if (status.IsError != 0)
            {
                ShowVPNConnector();
            }
        }

        /// <summary>
        /// Setup connection with UI service if not connected by specified interval of time.
        /// </summary>
        private static void initVPNManagerServiceConnection()
        {
            VPNProfileProvider = new Obsavio.NetworkAccessClient.Common.UI.Model.VPNProfileProvider(VPNProfileSearchFilter.All, null);
            VPNProfileStore = new VPNConnector.Source.VPNProfileStore(VPNProfileProvider);
            settingsProvider = new Obsavio.NetworkAccessClient.Common.UI.Model.VPNSettingsProvider();
            authClientSettingsProvider = new Obsavio.NetworkAccessClient.Common.UI.Model.AuthClientSettingsProvider();
            FWAuthHelper = new FWAuthHelper(authClientSettingsProvider);

            SvcConnection = new ServiceConnection(VPNIdentities.IdVpnConnector, OnDataReceived);
            VPNConnectionHelper = new VPNConnectionHelper(SvcConnection);
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register(() => VPNConnectionHelper);
            VPNServiceStatusProvider statusProvider = new VPNServiceStatusProvider();
            statusProvider.StatusChanged += RefreshServiceStatus;
            VPNStatusProvider = statusProvider;
            try
            {
                SvcConnection.Connect();
            }
            catch (ServiceConnectionException ex)
            {
                // The status provider tells the pages that the service is unavailable; the
                // connection is tried again until the service answers.
                Logger.Warn(ex, "The system service cannot be reached yet");
                new System.Threading.Thread(ConnectWhenServiceAvailable) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Tries to connect to the service every few seconds until it answers.
        /// </summary>
        private static void ConnectWhenServiceAvailable()
        {
            while (true)
            {
                System.Threading.Thread.Sleep(3000);
                try
                {
                    SvcConnection.Connect();
                    Logger.Info("Connected to the system service");
                    return;
                }
                catch (ServiceConnectionException)
                {
                }
            }
        }

        /// <summary>
        /// The messages that the service pushes: show or hide the tray icon, and notifications;
        /// status changes come through the status provider.
        /// </summary>
        private static void OnDataReceived(VPNIPCMessage msg)
        {
            switch (msg.Command)
            {
                case VPNCommands.CmdNorlalioShowicon:
                    Current.Dispatcher.BeginInvoke(new Action(() => { if (TrayIcon != null) TrayIcon.Visible = true; }));
                    break;
                case VPNCommands.CmdNorlalioHideicon:
                    Current.Dispatcher.BeginInvoke(new Action(HideTrayIcon));
                    break;
                case VPNCommands.CmdNotifyVpnInfo:
                case VPNCommands.CmdNotifyVpnWarning:
                case VPNCommands.CmdNotifyVpnError:
                    toastType = msg.Command == VPNCommands.CmdNotifyVpnError ? ToastNotifications.ToastType.Error
                        : msg.Command == VPNCommands.CmdNotifyVpnWarning ? ToastNotifications.ToastType.Warning : ToastNotifications.ToastType.Info;
                    toastText = msg.StringVal;
                    ((App)Current).showToastMsgAndTrayIcon((VPNProfileContext)msg.ProfileContext);
                    break;
                case VPNCommands.CmdMotd:
                case VPNCommands.CmdMotd2:
                    // A message pushed after a connect (CMD_MOTD2) closes back to the page it came over.
                    Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShowVPNConnector();
                        ((ViewModelLocator)Current.Resources["Locator"]).Main.OpenConnectorPageWithMOTD(msg.StringVal, msg.Command == VPNCommands.CmdMotd2);
                    }));
                    break;
            }
        }

        public static void ShowVPNConnector(Tuple<VPNProfileContext, int> profile = null)
        {
            mainWindow.Dispatcher.Invoke(() =>
            {
                mainWindow.Show();
                if (mainWindow.WindowState == WindowState.Minimized)
                {
                    mainWindow.WindowState = WindowState.Normal;
                }
                mainWindow.Activate();
                if (profile != null)
                {
                    ((ViewModelLocator)Current.Resources["Locator"]).Main.OpenConnectorPageWithCurrentProfile(profile.Item1, profile.Item2);
                }
            });
        }

        #endregion

        #region properties for single instance handler
        private static bool addStartlog()
        {
            return true;
        }

        /// <summary>
        /// Hooks the main window's message 1025, by which a second start hands over its profile.
        /// </summary>
        private static bool TakeMessageFromUser()
        {
            System.Windows.Interop.HwndSource source = System.Windows.Interop.HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(mainWindow).EnsureHandle());
            if (source == null)
            {
                return false;
            }
            source.AddHook(mainWindow.WndProc);
            return true;
        }

        /// <summary>
        /// SetupContextMenu of Tray Icon
        /// </summary>
        public static void SetupContextMenu()
        {
            System.Windows.Forms.ContextMenuStrip menu = new System.Windows.Forms.ContextMenuStrip();
            trayOpenItem = menu.Items.Add(Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.ShowMenuItemText, null, ctxIcon_openApp);
            traySitesMenu = new System.Windows.Forms.ToolStripMenuItem(Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.AuthenticationClientMenuItemText);
            if (FWAuthHelper.SiteURL != null)
            {
                traySitesMenu.DropDownItems.Add(FWAuthHelper.SiteURL.ToString(), null, ctxIcon_GotoURL).Tag = FWAuthHelper.SiteURL;
            }
            traySitesMenu.Enabled = traySitesMenu.DropDownItems.Count != 0;
            menu.Items.Add(traySitesMenu);
            trayLoadSiteItem = menu.Items.Add(Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.FirewallAuthenticationTitle, null, LoadSite);
            trayClearCredentialItem = menu.Items.Add(Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.ClearCredentialsMenuItemText, null, clearCredential);
            traySeparatorItem = new System.Windows.Forms.ToolStripSeparator();
            menu.Items.Add(traySeparatorItem);
            trayAboutItem = menu.Items.Add(Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.AboutMenuItemText, null, aboutContextMenu);
            trayExitItem = menu.Items.Add(Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.Close, null, ExitContextMenu);
            TrayIcon.ContextMenuStrip = menu;
        }

        /// <summary>
        /// ContextMenu of TrayIcon - Open Event Handler (invoked once user select 'Open' in taskbar context menu).
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void ctxIcon_openApp(object sender, EventArgs e)
        {
            ShowVPNConnector();
        }

        /// <summary>
        /// Handling tray Icon double click event - To show AF UI
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void NotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            ShowVPNConnector();
        }

        /// <summary>
        /// ContextMenu of TrayIcon - About Event Handler
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void aboutContextMenu(object sender, EventArgs e)
        {
            MessageBox.Show(string.Format("{0} {1}", Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.VPNConnectorWindowTitle, Assembly.GetExecutingAssembly().GetName().Version),
                Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.AboutMenuItemText);
        }

        /// <summary>
        /// ContextMenu of TrayIcon - Close Event Handler
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void ExitContextMenu(object sender, EventArgs e)
        {
            HideTrayIcon();
            Current.Shutdown();
        }

        /// <summary>
        /// ContextMenu of TrayIcon - Swith to URL Event Handler (invoked once user select 'Swith to URL' in taskbar context menu).
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void ctxIcon_GotoURL(object sender, EventArgs e)
        {
            Process.Start(((Uri)((System.Windows.Forms.ToolStripItem)sender).Tag).ToString());
        }

        /// <summary>
        /// ContextMenu of TrayIcon - Load Site Event Handler (invoked once user select 'Load Site' in taskbar context menu).
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void LoadSite(object sender, EventArgs e)
        {
            FWAuthHelper.ReloadAndCheckSiteAutoDiscovery();
            SetupContextMenu();
            FWAuthHelper.OpenLogin();
        }

        /// <summary>
        /// ContextMenu of TrayIcon - Clear Credential Event Handler (invoked once user select 'Clear Credential' in taskbar context menu).
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void clearCredential(object sender, EventArgs e)
        {
            TemporaryCredentialStore.ClearCredentials();
        }
        #endregion
    }
}
