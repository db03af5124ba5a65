using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using VPNConnector.ViewModel;
using Obsavio.NetworkAccessClient.Common.Config.Types.Branding;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.Storage;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using Obsavio.NetworkAccessClient.Common.UI;
using NLog;
using Obsavio.NetworkAccessClient.Common.Config;
using System.Diagnostics;
using ServiceConnectionException = Obsavio.NetworkAccessClient.Common.IPC.ServiceConnectionException;
using System.Windows.Controls;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Obsavio.NetworkAccessClient.Common.Exceptions;
using Obsavio.NetworkAccessClient.Common.UI.Controls;
using Obsavio.NetworkAccessClient.Common.Styling;
using Obsavio.NetworkAccessClient.Common.Styling.TrustedDevice;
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
        }

        /// <summary>
        /// setup tray icon
        /// </summary>
        private void InitTrayIcon()
        {
        }

        /// <summary>
        /// hide tray icon
        /// </summary>
        public static void HideTrayIcon()
        {
        }

        private static void OnAppDomainUnhandedException(object sender, UnhandledExceptionEventArgs e)
        {
            AFToast.ShowErrorMessage();
        }

        private static void showToast()
        {
        }

        private void showToastMsgAndTrayIcon(VPNProfileContext profileContext)
        {
        }

        /// <summary>
        /// Main
        /// </summary>
        /// <param name="args">The args.</param>
        [STAThread]
        private static void Main(string[] args)
        {
            Logger.Info(string.Format(Bootstrapper.vk(2770), Process.GetCurrentProcess().Id, Assembly.GetExecutingAssembly().GetName().Version));
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnAppDomainUnhandedException);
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
                    app.Run(mainWindow);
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
                    UITools.SendMessage(windowHandle, 1025, profileId, IntPtr.Zero);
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
        }

        /// <summary>
        /// Handles VPN service status updates.
        /// </summary>
        /// <param name="obj">Service event's argument.</param>
        public static void RefreshServiceStatus(IVPNServiceStatus obj)
        {
        }

        /// <summary>
        /// Notifies main view about updated status and displays main window if error has occured.
        /// </summary>
        /// <param name="status">New service status.</param>
        private static void notifyViewAboutNewServiceStatus(IVPNServiceStatus status)
        {
        }

        /// <summary>
        /// Setup connection with UI service if not connected by specified interval of time.
        /// </summary>
        private static void initVPNManagerServiceConnection()
        {
        }

        public static void ShowVPNConnector(Tuple<VPNProfileContext, int> tuple_data = null)
        {
        }

        #endregion

        #region properties for single instance handler
        private static bool addStartlog()
        {
            return true;
        }

        private static bool TakeMessageFromUser()
        {
            return true;
        }

        /// <summary>
        /// SetupContextMenu of Tray Icon
        /// </summary>
        public static void SetupContextMenu()
        {
        }

        /// <summary>
        /// ContextMenu of TrayIcon - Open Event Handler (invoked once user select 'Open' in taskbar context menu).
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void ctxIcon_openApp(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handling tray Icon double click event - To show AF UI
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void NotifyIcon_DoubleClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// ContextMenu of TrayIcon - About Event Handler
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void aboutContextMenu(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// ContextMenu of TrayIcon - Close Event Handler
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void ExitContextMenu(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// ContextMenu of TrayIcon - Swith to URL Event Handler (invoked once user select 'Swith to URL' in taskbar context menu).
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void ctxIcon_GotoURL(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// ContextMenu of TrayIcon - Load Site Event Handler (invoked once user select 'Load Site' in taskbar context menu).
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void LoadSite(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// ContextMenu of TrayIcon - Clear Credential Event Handler (invoked once user select 'Clear Credential' in taskbar context menu).
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private static void clearCredential(object sender, EventArgs e)
        {
        }
        #endregion
    }
}
