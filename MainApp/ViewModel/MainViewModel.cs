/*
 * The main window's view model. The constructor sets the title by elevation and puts the VPN
 * profile provider, status provider and connection helper into ClientMessaging's static slots. It
 * then builds the three tabs, attaches the message listeners, and only after that sends a first
 * ProfilesLoaded and starts both providers. Closing the window stops both providers and cleans up
 * each tab and then this view model. CloseSettingsTab flips ButtonCloseSettingsVisibility and
 * moves the selected tab between the settings tab and the first other tab. A DoAuthentication
 * message selects the status tab once.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using MainApp.Common.Helpers;
using MainApp.Messages;
using Obsavio.NetworkAccessClient.Common.UI;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using MainApp.Constants.Health;
using MainApp.Events;
using MainApp.Helpers;
using MainApp.Helpers.MessageBuilder;
using MainApp.Models;
using MainApp.Models.Events;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.IO;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using TabSettingsViewModel = MainApp.ViewModel.TabSettings.SettingsMainViewModel;
using TabStatusViewModel = MainApp.ViewModel.TabVPNViewModel;


namespace MainApp.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public partial class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// A single static logger, shared by every instance.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("MainViewModel");

        /// <summary>
        /// The name of the global mutex that the running app holds (SingleGlobalInstanceMutex
        /// names it after the program).
        /// </summary>
        public static readonly string MUTEX_NAME = @"Global\" + Path.GetFileNameWithoutExtension(NACUtils.FILENAME_MAIN_APPLICATION);

        private string mainAppTitle;

        private bool enableAdminInfoText;

        /// <summary>
        /// The order matters: index 0 is the status tab, which is selected at start and whenever a
        /// ShowStatusScreenCommand arrives.
        /// </summary>
        private readonly ObservableCollection<ViewModelBase> tabViewModels;

        private ViewModelBase selectedTabViewModel;

        /// <summary>
        /// Bound to the window's Closing event. Its handler never sets Cancel, so closing always
        /// goes ahead.
        /// </summary>
        RelayCommand<CancelEventArgs> closingWindowCommand;

        private RelayCommand closeSettingsTabCommand;

        private RelayCommand settingsClick;

        public string MainAppTitle
        {
            get { return mainAppTitle; }
            set
            {
                mainAppTitle = value;
                this.RaisePropertyChanged(nameof(this.MainAppTitle));
            }
        }
        public bool EnableAdminInfoText
        {
            get { return enableAdminInfoText; }
            set
            {
                enableAdminInfoText = value;
                this.RaisePropertyChanged(nameof(this.EnableAdminInfoText));
            }
        }
        public ObservableCollection<ViewModelBase> TabViewModels
        {
            get { return this.tabViewModels; }
        }

        public RelayCommand<CancelEventArgs> ClosingWindowCommand
        {
            get { return closingWindowCommand; }
            private set { closingWindowCommand = value; }
        }
        public RelayCommand CloseSettingsTabCommand
        {
            get { return closeSettingsTabCommand; }
            private set { closeSettingsTabCommand = value; }
        }
        public RelayCommand SettingsClick
        {
            get { return settingsClick; }
            private set { settingsClick = value; }
        }
        public MainViewModel(string title)
        {
            // The argument is the window's CancelEventArgs. OnClosingWindow ignores it and only
            // tears down.
            ClosingWindowCommand = new RelayCommand<CancelEventArgs>(this.OnClosingWindow);            
            // Both commands run the same toggle, and their CanExecute is always true. Each press
            // therefore flips between the settings tab and the status tab.
            this.CloseSettingsTabCommand = new RelayCommand(this.CloseSettingsTab, () => true);           
            this.SettingsClick = new RelayCommand(this.CloseSettingsTab, () => true);            

            // The window's title tells an elevated instance apart; a second start looks for both.
            MainAppTitle = App.IsProcessElevated ? Resources.ProgramTitleAdministrator : Resources.ProgramTitle;
            // The admin information text is shown only when the process runs elevated.
            EnableAdminInfoText = App.IsProcessElevated;

            // The VPN tab's providers and connection helper, which ClientMessaging hands on; the
            // profiles are loaded again whenever their store changes.
            DispatcherHelper.Initialize();
            // CheckBeginInvokeOnUI needs the DispatcherHelper.Initialize call above, made on the
            // UI thread. With it, a store change that the provider reports on another thread sends
            // ProfilesLoaded on the UI thread.
            ClientMessaging.VpnProfileProvider = new VPNProfileProvider(VPNProfileSearchFilter.All, () => DispatcherHelper.CheckBeginInvokeOnUI(() => ClientMessaging.SendMessage(new ProfilesLoaded())));
            ClientMessaging.VpnStatusProvider = new VPNServiceStatusProvider();
            // Commands from the VPN tab reach the service over the app's shared service
            // connection.
            ClientMessaging.ConnectionHelper = new VPNConnectionHelper(App.SvcConnection);
            tabViewModels = new ObservableCollection<ViewModelBase>
            {
                new TabStatusViewModel(false),
                new TabHealthViewModel(),
                new TabSettingsViewModel(App.IsProcessElevated)
            };
            // The status tab is shown first.
            SelectedTabViewModel = tabViewModels[0];
            // Two handlers are registered for Message: this one and the one below. Every Message
            // goes to both, so a DoAuthentication message is also shown as a dialog.
            Messenger.Default.Register<Message>(this, OnMessageReceived);
            // What the VPN tab asks of the window: toasts, messages with buttons, the log and the
            // status view.
            ClientMessaging.AttachListener<ShowToastMessage>(this, toast => DispatcherHelper.CheckBeginInvokeOnUI(() => Dialogs.ShowToast(toast)));
            // This handler stays registered when OnMessageReceived unregisters itself. Every later
            // Message is still shown through Dialogs.ShowMessage.
            Messenger.Default.Register<Message>(this, message => DispatcherHelper.CheckBeginInvokeOnUI(() => Dialogs.ShowMessage(message)));
            ClientMessaging.AttachListener<OpenLogAction>(this, OpenLog);
            ClientMessaging.AttachListener<ShowStatusScreenCommand>(this, () => SelectedTabViewModel = tabViewModels[0]);
            // The listeners are attached first, so this first ProfilesLoaded reaches them.
            // Monitoring and status polling start only after that.
            ClientMessaging.SendMessage(new ProfilesLoaded());
            ClientMessaging.VpnProfileProvider.StartExternalMonitoring();
            ClientMessaging.VpnStatusProvider.Start();
        }

        /// <summary>
        /// The app closes: the view models stop listening to messages.
        /// </summary>
        private void OnCloseApp()
        {
            // The providers stop before the view models are cleaned up.
            logger.Info("Closing the main window");
            ClientMessaging.VpnProfileProvider.StopExternalMonitoring();
            ClientMessaging.VpnStatusProvider.Stop();
            // MvvmLight's ViewModelBase.Cleanup unregisters each tab from its messenger, so no tab
            // gets messages once the window closes.
            foreach (ViewModelBase tab in tabViewModels)
                tab.Cleanup();
            Cleanup();
        }

        /// <summary>
        /// Opens the app's log file, when its logging writes one.
        /// </summary>
        private void OpenLog()
        {
            // Uses the first NLog FileTarget. Its FileName layout is rendered with an empty event
            // to get a path. With no NLog configuration or no file target, logFile is null and
            // nothing opens.
            string logFile = LogManager.Configuration?.AllTargets.OfType<NLog.Targets.FileTarget>()
                .Select(target => target.FileName.Render(LogEventInfo.CreateNullEvent())).FirstOrDefault();
            // If the path is rendered but no file exists yet, nothing opens. Otherwise the path
            // goes to Process.Start.
            if (logFile != null && File.Exists(logFile))
                System.Diagnostics.Process.Start(logFile);
        }

        void OnSessionSwitch(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the tab is unchanged, so the view always
        /// re-reads it.
        /// </summary>
        public ViewModelBase SelectedTabViewModel
        {
            get { return selectedTabViewModel; }
            set
            {
                this.selectedTabViewModel = value;
                this.RaisePropertyChanged(nameof(this.SelectedTabViewModel));
            }
        }

        
        /// <summary>
        /// Starts true, so the first toggle sets it to false and opens the settings tab.
        /// </summary>
        public bool _buttonCloseSettingsVisibility = true;
        public bool ButtonCloseSettingsVisibility
        {
            get { return _buttonCloseSettingsVisibility; }
            set
            {
                _buttonCloseSettingsVisibility = value;
                this.RaisePropertyChanged(nameof(this.ButtonCloseSettingsVisibility));
            }
        }

        /// <summary>
        /// Example: from true, the first call sets false and selects the settings tab. The second
        /// sets true and selects the first non-settings tab, which is the status tab at index 0.
        /// </summary>
        private void CloseSettingsTab()
        {
            ButtonCloseSettingsVisibility = !ButtonCloseSettingsVisibility;

            if (ButtonCloseSettingsVisibility)
            {
                foreach (ViewModelBase tmodel in this.tabViewModels)
                {
                    if (tmodel.GetType() == typeof(TabSettingsViewModel))
                    {
                        // Runs once for each settings tab in the list. With the single settings
                        // tab built in the constructor, it runs once.
                        SelectedTabViewModel = tabViewModels.Where(x => x.GetType() != typeof(TabSettingsViewModel)).First();
                    }
                }
            }
            else
            {
                // SingleOrDefault gives null when there is no settings tab and throws when there
                // are two. The constructor adds exactly one.
                SelectedTabViewModel = tabViewModels.SingleOrDefault(x => x.GetType() == typeof(TabSettingsViewModel));
            }
            // Notifies that the command property changed, so bindings to it are evaluated again.
            this.RaisePropertyChanged(nameof(this.CloseSettingsTabCommand));
        }
    

        private void OnClosingWindow(CancelEventArgs e)
        {            
            this.OnCloseApp();
        }

        /// <summary>
        /// Only DoAuthentication is handled here. The first one selects the status tab and
        /// unregisters this handler, so later ones no longer switch tabs.
        /// </summary>
        private void OnMessageReceived(Message message)
        {
            if (message.Event == MessageEvent.DoAuthentication)
            {
                Messenger.Default.Unregister<Message>(this, OnMessageReceived);
                SelectedTabViewModel = tabViewModels.Where(x => x.GetType() == typeof(TabStatusViewModel)).SingleOrDefault();
            }
        }
    }    
}
