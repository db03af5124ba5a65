/*
 * Starts the client. It logs the process and system state, then reads the command line to choose
 * between importing a profile, serving a protocol link and opening the main window, which can also
 * be told to connect a shortcut's profile. All of this runs while a SingleGlobalInstanceMutex is
 * held. A TimeoutException from that mutex is taken to mean another instance is running, and the
 * request is passed to that instance's window instead. Inside the mutex the process connects to
 * the system service, routes its messages to IPCCommandHandler and gates every path behind
 * CheckMasterPassword. Paths that need more rights relaunch an elevated copy through
 * ProcessSelfElevate, which ends this process.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.UI;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Obsavio.NetworkAccessClient.Common.UI.View;
using NLog;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.Config;
using MainApp.ViewModel;
using MainApp.Common.Helpers;
using MainApp.Messages;
using GalaSoft.MvvmLight;

namespace MainApp
{
    public partial class App : Application
    {
        /// <summary>
        /// Shared by every static helper here, so all startup and elevation steps land in the same
        /// "aclapp" log.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("aclapp");

        /// <summary>
        /// Set once in Main inside the mutex, before the window exists, so later code can assume a
        /// connected service. It stays null on paths that fail before that point.
        /// </summary>
        public static ServiceConnection SvcConnection { get; private set; } = null;

        public static bool IsProcessElevated { get; private set; } = false;
        public static string CurrentLogonUserName { get; private set; } = null;
        public static string CurrentProcessUserName { get; private set; } = null;

        public static bool IsProcessRunningAsDifferentUser => !CurrentProcessUserName.Equals(CurrentLogonUserName, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Built from SvcConnection right after Connect, because CheckMasterPassword asks the
        /// service through it.
        /// </summary>
        private static SecurityHelper securityHelper = null;

        /// <summary>
        /// The kind of start Main reads from args[0]. It decides both the normal path and what a
        /// TimeoutException from the mutex does.
        /// </summary>
        public enum AppInvocationType
        {
            None,
            ProfileImport,
            ProtocolHandler
        }
        private App() : base()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Only logs. Registering for AppDomain.UnhandledException does not stop the runtime from
        /// ending the process.
        /// </summary>
        private static void OnUnhandledException(object obj, UnhandledExceptionEventArgs e)
        {
            logger.Fatal(e.ExceptionObject as Exception, "Unhandled exception");
        }
        [STAThread]
        private static void Main(string[] args)
        {
            logger.Info(String.Format("Logging App Start ========================= APP_START (process {0}, version {1})", Process.GetCurrentProcess().Id, Assembly.GetExecutingAssembly().GetName().Version));

            // Ref: https://stackoverflow.com/a/2854801
            // Reference: https://learn.microsoft.com/en-us/dotnet/api/system.appdomain.unhandledexception
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);

            AppInvocationType appInvocation;
            // Each information step has its own try, so a failure only leaves its value null or
            // its log line missing and startup goes on.
            try
            {
                CurrentLogonUserName = SecurityHelper.GetWindowsLogonUserName();
                logger.Info("Current logon user name: " + CurrentLogonUserName);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to get the current logon user name");
            }
            try
            {
                logger.Info(String.Format("64-bit process: {0}", Environment.Is64BitProcess));
                logger.Info(String.Format("64-bit operating system: {0}", Environment.Is64BitOperatingSystem));
                logger.Info("System folder: " + Environment.GetFolderPath(Environment.SpecialFolder.System));
                logger.Info(String.Format("OS platform: {0}", OSUtils.GetOSPlatform()));
                logger.Info(String.Format("Credential provider installed and registered: {0}", CredentialProviderUtils.IsCredentialProviderInstalledAndRegistered()));
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to log system information");
            }
            try
            {
                CurrentProcessUserName = SecurityHelper.GetCurrentProcessUserName();
                logger.Info("Current process user name: " + CurrentProcessUserName);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to get the current process user name");
            }

            appInvocation = AppInvocationType.None;
            // The match is exact and case-sensitive, and it needs a second argument. A lone
            // "import-vpn-profile" therefore stays None and reaches the window path with that word
            // passed to MainViewModel.
            if (args.Count() >= 2 && args[0].Equals("import-vpn-profile"))
            {
                logger.Info($"Specified VPN profile file in command line, import the file");
                appInvocation = AppInvocationType.ProfileImport;

            }
            else if (args.Count() >= 2 && args[0].Equals("obsavio-client"))
            {
                logger.Info($"Invoke via protocol handler");
                appInvocation = AppInvocationType.ProtocolHandler;
            }
            try
            {
                // Everything from the service connection to app.Run happens while the mutex is
                // held. Disposing it on any exit from this block lets the next start proceed.
                using (var instance = new SingleGlobalInstanceMutex())
                {
                    // The handler is wired before Connect, so no message the service sends on
                    // connecting is missed.
                    SvcConnection = new ServiceConnection(VPNIdentities.IdMainApp, IPCCommandHandler.OnDataReceived);

                    SvcConnection.Connect();

                    IsProcessElevated = ElevationHelper.IsProcessElevated();
                    securityHelper = new SecurityHelper(SvcConnection);

                    logger.Info(String.Format("Running in elevated mode: {0}", IsProcessElevated));

                    // A false result, meaning the dialog was cancelled or the password was wrong,
                    // skips every path. The mutex is released and Main returns without a window.
                    if (CheckMasterPassword())
                    {
                        if (appInvocation == AppInvocationType.ProfileImport)
                        {

                            // The per-user setting picks the profile store. Only the machine store
                            // needs elevation below.
                            bool perUserEnabled = new VPNProfileProvider().IsUserContextProfilesEnabled();
                            var profileContext = perUserEnabled ? VPNProfileContext.User : VPNProfileContext.Machine;

                            logger.Info($"Importing '{args[1]}' as profile (per user setting: {perUserEnabled}, context: {profileContext.ToString()})");
                            // A user-context import runs without elevation. For example, a
                            // machine-context import started unelevated takes the else branch and
                            // relaunches.
                            if (profileContext == VPNProfileContext.User || IsProcessElevated)
                            {
                                logger.Info("Elevation satisifed, attempting to import from file");
                                var newProfile = VPNProfileImportExport.ImportProfileFromFile(args[1], profileContext);
                                logger.Info("Completed importing from file.");
                                if (newProfile != null)
                                {
                                    logger.Info("Display success dialog");
                                    Dialogs.ShowVPNProfileImportSuccessMessage(null, newProfile);
                                }
                                else
                                {
                                    logger.Error("Display failure dialog");
                                    Dialogs.ShowVPNProfileImportFailureMessage(null, false);
                                }
                                // An import never opens the main window. The result dialog is the
                                // whole interaction.
                                return;
                            }
                            else
                            {
                                logger.Info("Elevation required, launching self process with correct args to elevate");
                                // The path is re-quoted so that spaces or quotes in it reach the
                                // elevated copy as one argument.
                                ProcessSelfElevate("import-vpn-profile " + QuoteArgument(args[1]));
                            }
                            return;
                        }
                        else if (appInvocation == AppInvocationType.ProtocolHandler)
                        {
                            // Unlike an import, a protocol link always needs elevation and then
                            // continues on to open the main window.
                            if (IsProcessElevated)
                            {
                                logger.Info(String.Format("Elevation satisifed, proceed to launch GUI. Protocol arg: {0}", args[1]));
                            }
                            else
                            {
                                logger.Info("Elevation required, launching self process with correct args to elevate");
                                ProcessSelfElevate("obsavio-client " + QuoteArgument(args[1]));
                                return;
                            }
                        }

                        // App is created first because its constructor loads the application
                        // resources that MainWindow's XAML uses.
                        App app = new App();
                        MainWindow window = new MainWindow();
                        // The tabs' dialogs take the window as their owner before it is shown.
                        new System.Windows.Interop.WindowInteropHelper(window).EnsureHandle();

                        MainViewModel mainViewModel = null;
                        // args[0] is passed through unchanged; with no arguments the view model
                        // gets an empty string.
                        if (args.Count() >= 1)
                        {

                            mainViewModel = new MainViewModel(args[0]);
                        }
                        else
                        {
                            mainViewModel = new MainViewModel("");
                        }

                        window.DataContext = mainViewModel;

                        // "settings" selects the last tab, but only when there are at least two.
                        // "status" selects the first.
                        if (args.Count() >= 1 && args[0].Equals("settings"))
                        {
                            if (mainViewModel.TabViewModels.Count >= 2)
                            {
                                mainViewModel.SelectedTabViewModel = mainViewModel.TabViewModels[mainViewModel.TabViewModels.Count - 1];
                            }
                        }
                        else if (args.Count() >= 1 && args[0].Equals("status"))
                        {
                            mainViewModel.SelectedTabViewModel = mainViewModel.TabViewModels[0];
                        }
                        else if (args.Count() >= 2 && args[0].Equals(ShortCutHelpers.ConnectArgument))
                        {
                            // A shortcut's profile, connected once the window runs.
                            ClientMessaging.SendMessage(new ConnectToProfileById { Id = LocalConfiguration.GetSignedProfileId(args[1]) });
                        }
                        // Blocks until the application shuts down, so the mutex and the service
                        // connection last as long as the window.
                        app.Run(window);
                    }
                }
            }
            catch (System.TimeoutException)
            {
                // For an import or a protocol link, the running instance is not told about the
                // request. The user only sees that an instance already runs.
                if (appInvocation == AppInvocationType.ProfileImport)
                {
                    logger.Error("There is an existing instance running, display error message to user.");
                    Dialogs.ShowErrorMessage(null, Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.ProgramTitle, Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.InstanceAlreadyRunningErrorMessage);
                }
                else if (appInvocation == AppInvocationType.ProtocolHandler)
                {
                    logger.Error("The App has already running. Bring the App Window to Front");
                    Dialogs.ShowErrorMessage(null, Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.ProgramTitle, Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.InstanceAlreadyRunningErrorMessage);
                }
                else
                {
                    // Let's try to find a window to raise.  This is required in case the window wasn't
                    // created in a concurrently running process.
                    // Ref: https://learn.microsoft.com/en-us/dotnet/api/system.windows.window

                    if (args.Count() >= 2 && args[0].Equals(ShortCutHelpers.ConnectArgument))
                    {
                        // The running window connects the shortcut's profile.
                        ClientMessaging.VpnProfileProvider = new VPNProfileProvider();
                        // The running window may be titled for a normal or an elevated process, so
                        // the normal title is looked up first and the administrator title only
                        // when it is not found.
                        IntPtr window = UITools.GetWindowHandle(Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.ProgramTitle);
                        if (window == IntPtr.Zero)
                            window = UITools.GetWindowHandle(Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.ProgramTitleAdministrator);
                        // The signed profile ID travels as the message's wParam.
                        // MainWindow.WndProc turns it back into a ConnectToProfileById message.
                        UITools.SendMessage(window, MainApp.MainWindow.ConnectProfileMessage, LocalConfiguration.GetSignedProfileId(args[1]), IntPtr.Zero);
                    }
                    // Do not raise admin window as it can interfere with keyboard event handling in user window.
                    if (!UITools.BringWindowToFront(Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.ProgramTitle))
                        UITools.BringWindowToFront(Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.ProgramTitleAdministrator);
                }
            }
            catch (ServiceConnectionException ex)
            {
                // The exception's own message is shown as the dialog text.
                logger.Error(ex, "The system service cannot be reached");
                Dialogs.ShowErrorMessage(null, Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.ProgramTitle, ex.Message);
            }
            catch (Exception ex)
            {
                // Catch any exceptions thrown by GlobalMutex
                logger.Error(ex, "GlobalMutex generated an exception");
            }
        }
        /// <summary>
        /// Kept as a plain pass-through. Startup logic lives in Main because App is only created
        /// once the checks have passed.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
        }

        /// <summary>
        /// Wraps an argument in double quotes following the Windows command-line rules. Backslashes
        /// count only when they come before a quote. For example, a\"b becomes "a\\\"b" and C:\dir\
        /// becomes "C:\dir\\".
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Backslashes before a literal quote are doubled, and one more escapes the quote.
                // Those before any other character are copied as they are.
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes are doubled so that the closing quote added next is not read as
            // escaped.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
        /// <summary>
        /// Starts an elevated copy of this executable with the given arguments, then ends the
        /// current process. The temporary copy in the temp folder is replaced on every call.
        /// </summary>
        public static void ProcessSelfElevate(string args)
        {
            // Executable cannot be in same location as source file, we must copy and launch the executable from there.
            var tempFilePath = Path.GetTempPath() + "start-app.exe";
            if (File.Exists(tempFilePath))
                File.Delete(tempFilePath);
            File.Copy(System.Reflection.Assembly.GetExecutingAssembly().Location, tempFilePath);


            // Additionally, ProcessStatus is not allowed to launch another instance of itself, therefore we must temporarily
            // rename the current instance as a workaround.
            var currentProcessName = Process.GetCurrentProcess().ProcessName;
            // The running executable is renamed to name_temp.exe while the copy starts, and any
            // earlier leftover with that name is deleted first.
            var currentModuleFileName = Process.GetCurrentProcess().MainModule.FileName;
            var tempProcessFilePath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\" + Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName) + "_temp.exe";
            if (File.Exists(tempProcessFilePath))
                File.Delete(tempProcessFilePath);

            File.Move(currentModuleFileName, tempProcessFilePath);

            try
            {
                // The "runas" verb makes Windows ask for elevation. If the user declines, Start
                // throws, and the exception reaches Main's general catch once the finally block
                // has restored the file name.
                ProcessStartInfo startInfo = new ProcessStartInfo()
                {
                    Arguments = args,
                    FileName = tempFilePath,
                    Verb = "runas"
                };
                // Run the external process
                Process proc = new Process()
                {
                    StartInfo = startInfo
                };

                logger.Info("Launching new GUI process");
                proc.Start();
            }
            finally
            {
                // We must restore the original process filename.
                File.Move(tempProcessFilePath, currentModuleFileName);
            }

            logger.Info("Exiting");
            // Exits right away with code 0, so the return statements after each ProcessSelfElevate
            // call in Main are never reached on success.
            Environment.Exit(0);
        }

        /// <summary>
        /// A master password that the service keeps must be given before the window opens.
        /// </summary>
        public static bool CheckMasterPassword()
        {
            // No configured password means nothing needs checking.
            if (!securityHelper.IsMasterPasswordConfigured())
                return true;

            // A null result means the dialog was cancelled. That returns false with no error
            // shown.
            string password = Dialogs.AskMasterPassword(null);
            if (password == null)
                return false;
            if (securityHelper.ValidateClientPassword(password))
                return true;

            // There is one attempt only. A wrong password ends this start after the error dialog.
            logger.Warn("Wrong master password given");
            Dialogs.ShowErrorMessage(null, Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.ProgramTitle, Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.InvalidPasswordMessage);
            return false;
        }
    }
};
