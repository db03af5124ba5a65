using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.Styling;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NLog;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using Obsavio.NetworkAccessClient.Common.Config;
using VPNConnector.Source;
using Obsavio.NetworkAccessClient.Common.Helpers;

namespace VPNConnector.ViewModel
{
    /// <summary>
    /// Bound to the connection details view. The navigation service comes from the constructor and
    /// must not be null, because both commands use it.
    /// </summary>
    public class ConnectionDetailsViewModel : ViewModelBase
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        #region Fields
        private IFrameNavigationService navigationService_;
        private string vpnServerContent;
        private string vpnUserNameContent;
        private string vpnConnectionData;
        private string clientIDContent;

        private ObservableCollection<string> clientIPContent;
        private ObservableCollection<string> policyContent;
        private ObservableCollection<string> dnsContent;
        private ObservableCollection<string> routesContent;

        private RelayCommand loadedCommand;
        private RelayCommand closeCommand;

        #endregion

        #region Properties

        public RelayCommand LoadedCommand { get; private set; }
        public RelayCommand CloseCommand { get; private set; }

        #endregion


        /// <summary>
        /// Initializes a new instance of the ConnectionDetailsViewModel class.
        /// </summary>
        public ConnectionDetailsViewModel(IFrameNavigationService navigationService)
        {
            logger.Trace("Entering ConnectionDetailsViewModel()");

            navigationService_ = navigationService;
            // The commands are created once here and take no CanExecute predicate, so they can
            // always run.
            LoadedCommand = new RelayCommand(LoadedCommandMethod);
            CloseCommand = new RelayCommand(CloseCommandMethod);
            logger.Trace("Exiting ConnectionDetailsViewModel()");
        }

        #region methods

        /// <summary>
        /// Runs when the view's Loaded event fires through the bound command, so the screen
        /// navigates to Home right after it loads.
        /// </summary>
        public void LoadedCommandMethod()
        {
            VPNUpAndRunning();
            
        }

        public void CloseCommandMethod()
        {
            VPNUpAndRunning();
          
        }

        #endregion

        #region methods
        /// <summary>
        /// Shared by both commands: loading the screen and closing it do the same thing, which is
        /// to build the connection data and navigate to "Home" with it.
        /// </summary>
        private void VPNUpAndRunning()
        {         
            Dictionary<string, object> VPNConnectionData;
            // The dictionary must be filled before navigating, because it is passed as the
            // navigation parameter to the Home page.
            LoadVPNConnectionData(out VPNConnectionData);
            // The page key "Home" has to match a page registered with the navigation service.
            navigationService_.NavigateTo("Home", VPNConnectionData);                       
        }

        /// <summary>
        /// Always returns true and hands back a new, empty dictionary, so the Home page receives no
        /// entries from this screen.
        /// </summary>
        public static bool LoadVPNConnectionData(out Dictionary<string, object> VPNConnectionData)
        {
            VPNConnectionData = new Dictionary<string, object>();
            return true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The setter does not raise PropertyChanged, so a binding only sees the value that is
        /// present when it reads the property.
        /// </summary>
        public string VPNServerContent
        {
            get
            {
                return vpnServerContent;
            }
            set
            {
                vpnServerContent = value;
            }
        }

        public string VPNUserNameContent
        {
            get
            {
                return vpnUserNameContent;
            }
            set
            {
                vpnUserNameContent = value;
            }
        }

        /// <summary>
        /// Client addresses, policies, DNS servers and routes each hold one string per entry, and
        /// each stays null until it is assigned.
        /// </summary>
        public ObservableCollection<string> ClientIPContent
        {
            get
            {
                return clientIPContent;
            }
            set
            {
                clientIPContent = value;
            }
        }

        public string ClientIDContent
        {
            get
            {
                return clientIDContent;
            }
            set
            {
                clientIDContent = value;
            }
        }

        public string DomainContent
        {
            get; set;
        }

        public ObservableCollection<string> PolicyContent
        {
            get
            {
                return policyContent;
            }
            set
            {
                policyContent = value;
            }
        }

        public ObservableCollection<string> DNSContent
        {
            get
            {
                return dnsContent;
            }
            set
            {
                dnsContent = value;
            }
        }

        public ObservableCollection<string> RoutesContent
        {
            get
            {
                return routesContent;
            }
            set
            {
                routesContent = value;
            }
        }

        #endregion
    }
}
