/*
 * The health tab's view model. It loads posture information through HealthDataProvider when it
 * starts, every 10 seconds on a timer, when the service reports a status change, and on posture or
 * CA result messages. Each of these plain refreshes sets isValidationRequired to true. The
 * Validate command asks for a fresh evaluation, and if a model comes back it clears that flag and
 * works out whether the record button is enabled. HealthModel is the state the view and both info
 * dialogs bind to.
 */
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.UI.Commands;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MainApp.Constants.Health;
using MainApp.Events;
using MainApp.Helpers;
using MainApp.Helpers.MessageBuilder;
using MainApp.Models;
using MainApp.Models.Events;
using MainApp.Views.Subviews;
using NLog;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Runtime.InteropServices;

namespace MainApp.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public class TabHealthViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, but assigned in the constructor, so each new instance sets the same shared
        /// logger again.
        /// </summary>
        private static Logger logger;

        private bool recordButtonEnable;
        /// <summary>
        /// True after any refresh that did not validate, false after a validation that returned a
        /// model. While it is true, the record button is never enabled.
        /// </summary>
        private bool isValidationRequired;
        private bool CaActivationRequired;
        private IHealthDataProvider healthDataProvider;

        private HealthModel healthModel;

        /// <summary>
        /// Ticks every AutoRefreshSeconds and runs a non-validating refresh.
        /// </summary>
        private AsyncDispatcherTimer autoRefreshTimer;

        private IAsyncCommand healthValidateCommand;

        private RelayCommand accessControlDialogCommand;

        private RelayCommand rulesetDialogCommand;
       
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr OpenEvent(uint dwDesiredAccessArg, bool bInheritHandleArg, string lpNameArg);
        [DllImport("Kernel32.dll")]
        static extern bool SetEvent(IntPtr hEventArg);
        [DllImport("Kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hObjectArg);

        /// <summary>
        /// The tab's header text, taken from the localized UI resources.
        /// </summary>
        public string TabName
        {
            get { return UIResources.TabLabelHealth; }
        }

        public IAsyncCommand HealthValidateCommand
        {
            get { return healthValidateCommand; }
            private set { healthValidateCommand = value; }
        }       
        public RelayCommand AccessControlDialogCommand
        {
            get { return accessControlDialogCommand; }
            private set { accessControlDialogCommand = value; }
        }
        public RelayCommand RulesetDialogCommand
        {
            get { return rulesetDialogCommand; }
            private set { rulesetDialogCommand = value; }
        }
        public TabHealthViewModel()
        {
            logger = LogManager.GetLogger("TabHealthViewModel");
            // Set here because the DefaultValue attribute below does not initialize the property.
            EnableHealthBoxes = true;
            this.healthDataProvider = new HealthDataProvider(App.SvcConnection);
            this.HealthValidateCommand = new AsyncCommand(this.ValidateAsync);
            this.AccessControlDialogCommand = new RelayCommand(this.OpenAccessControlDialogWindow);
            this.RulesetDialogCommand = new RelayCommand(this.OpenRulesetDialogWindow);
            // Handles posture and CA result messages; see OnMessageReceived.
            Messenger.Default.Register<MainApp.Helpers.MessageBuilder.Message>(this, OnMessageReceived);
            // a status change that the service announces (IPCCommandHandler) refreshes the boxes at once
            Messenger.Default.Register<VPNIPCMessage>(this, message => { if (message.Command == VPNCommands.CmdStatus) _ = this.GetPostureInformationAsync(false); });

            // the boxes show the service's health state at once, then refresh on the timer
            _ = this.GetPostureInformationAsync(false);
            // Example: with AutoRefreshSeconds at 10, the posture is read again every 10 seconds
            // until the view model is gone.
            this.autoRefreshTimer = new AsyncDispatcherTimer(TimeSpan.FromSeconds(AutoRefreshSeconds), () => this.GetPostureInformationAsync(false));
            this.autoRefreshTimer.Start();
        }

        private const int AutoRefreshSeconds = 10;
        public HealthModel HealthModel
        {
            get
            {
                return healthModel;
            }
            set
            {
                healthModel = value;
                this.RaisePropertyChanged(nameof(this.HealthModel));
            }
        }

        /// <summary>
        /// DefaultValue is metadata only. The initial true comes from the constructor.
        /// </summary>
        [DefaultValue(true)]
        public bool EnableHealthBoxes { get; set; }       

        /// <summary>
        /// The default is to validate. Validating asks GetPostureInformationFromDSProxyAsync for a
        /// new evaluation. A plain refresh calls UpdatePostureInformationFromDSProxy and marks that
        /// validation is needed.
        /// </summary>
        private async Task<HealthModel> GetPostureInformationAsync(bool validate = true)
        {
            if (!validate)
            {
                HealthModel = await this.healthDataProvider.UpdatePostureInformationFromDSProxy();
                isValidationRequired = true;
                return HealthModel;
            }
            var validateResponse = await this.healthDataProvider.GetPostureInformationFromDSProxyAsync();
            // A null answer leaves the current HealthModel in place and returns null, so
            // ValidateAsync leaves the flag set.
            if (validateResponse == null)
            {
                return null;
            }

            HealthModel = validateResponse;
            return HealthModel;
        }

        /// <summary>
        /// Needs HealthModel set once boxes are enabled, because it reads its results directly. The
        /// rules are checked in order: pending validation, boxes disabled, access control on an
        /// overall pass, then each source.
        /// </summary>
        private bool CheckIfButtonShouldBeEnabled()
        {
            if (isValidationRequired)
            {
                return false;
            }
            if(!EnableHealthBoxes)
            {
                return true;
            }

            // An overall pass still disables the button unless access control also passed.
            if (HealthModel.OverallResult == PostureResult.Pass)
            {
                if (HealthModel.AccControlResult != AccControlResult.Pass)
                {
                    return false;
                }
            }

            // Sources still evaluating are skipped. If every source is skipped or continues, the
            // result is true.
            foreach (var source in HealthModel.SourceResults)
            {
                var result = source.Source.Result;
                if (result != Result.Evaluating)
                {
                    // These comparisons follow the numeric order of the Result enum. A result at
                    // or below Pass falls through to return false.
                    if (result > Result.Pass)
                    {
                        // At or above Info, a source is tolerated unless its required mode is
                        // Info.
                        if (result >= Result.Info)
                        {
                            if (source.Source.RequiredMode != ResultMode.Info)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // Between Pass and Info, a source is tolerated only when its required
                            // mode is Critical.
                            if (source.Source.RequiredMode == ResultMode.Critical)
                            {
                                continue;
                            }
                        }
                    }
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Validate now: the service evaluates the health again and the boxes follow its answer.
        /// </summary>
        private async Task ValidateAsync()
        {
            if (await this.GetPostureInformationAsync() != null)
            {
                // The flag is cleared before the check runs. Otherwise
                // CheckIfButtonShouldBeEnabled would return false at its first test.
                isValidationRequired = false;
                this.RecordButtonEnable();
            }
        }

        /// <summary>
        /// The outcome is stored in recordButtonEnable.
        /// </summary>
        private void RecordButtonEnable()
        {
            this.recordButtonEnable = this.CheckIfButtonShouldBeEnabled();
        }

        private void OpenAccessControlDialogWindow()
        {
            // A modal window owned by the main window and bound to the current HealthModel.
            // ShowDialog blocks until the user closes it.
            var dialog = new AccessControlInfoDialog
            {
                Owner = Application.Current.MainWindow,
                DataContext = HealthModel,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            dialog.ShowDialog();
        }

        private void OpenRulesetDialogWindow()
        {
            // Built the same way as the access control dialog, showing the same HealthModel.
            var dialog = new RulesetInfoDialog
            {
                Owner = Application.Current.MainWindow,
                DataContext = HealthModel,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            dialog.ShowDialog();
        }

        /// <summary>
        /// async void, so the awaits below finish after the sender's call returns.
        /// CaActivationRequired is reset to false for every message, whatever its event.
        /// </summary>
        private async void OnMessageReceived(MainApp.Helpers.MessageBuilder.Message message)
        {
            CaActivationRequired = false;
            if (message.Event == MainApp.Events.MessageEvent.PostureInformationResult)
            {
                // This refresh sets isValidationRequired to true. The check below then runs and
                // records false until a later validation succeeds.
                HealthModel = await this.GetPostureInformationAsync(false);

                // the activation Required is determined by the checking if pheader with tag "CA_INSTALLATION_REQUIRED" is present in proto message
                CaActivationRequired = ((PostureInformationResult)message).CAInstallationRequired;
                if (isValidationRequired)
                {
                    this.RecordButtonEnable();
                }
            }
            if (message.Event == MainApp.Events.MessageEvent.CaInfoResult)
            {
                // A CA result refreshes the boxes the same way, without touching the CA flag.
                HealthModel = await this.GetPostureInformationAsync(false);
                if (isValidationRequired)
                {
                    this.RecordButtonEnable();
                }
            }
        }
    }
}
