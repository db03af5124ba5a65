/*
 * Shows the details of the current VPN connection and returns to the previous page on close. The
 * view's Loaded command calls VPNUpAndRunning. That method gets a dictionary from the static
 * LoadVPNConnectionData, keyed by this class's property names, and copies each entry into the
 * matching property. It then raises one change notification covering all of them. The properties
 * raise nothing themselves, so that final notification is what makes the view read the new values.
 */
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
    /// must not be null, because closing goes back through it.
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

        /// <summary>
        /// Both commands are created once in the constructor and reach the view only through
        /// bindings.
        /// </summary>
        public RelayCommand LoadedCommand { get; private set; }
        public RelayCommand CloseCommand { get; private set; }

        #endregion


        /// <summary>
        /// Initializes a new instance of the ConnectionDetailsViewModel class.
        /// </summary>
        public ConnectionDetailsViewModel(IFrameNavigationService navigationService)
        {
            logger.Trace("Entering ConnectionDetailsViewModel()");

            // Kept for CloseCommandMethod, the only place it is used.
            navigationService_ = navigationService;
            LoadedCommand = new RelayCommand(LoadedCommandMethod);
            CloseCommand = new RelayCommand(CloseCommandMethod);
            logger.Trace("Exiting ConnectionDetailsViewModel()");
        }

        #region methods

        /// <summary>
        /// Runs when the view's Loaded event fires through the bound command and shows the
        /// connection's details.
        /// </summary>
        public void LoadedCommandMethod()
        {
            VPNUpAndRunning();
            
        }

        public void CloseCommandMethod()
        {
            // Returns the frame to whichever page was shown before this one; this view model keeps
            // no state for that.
            navigationService_.GoBack();
          
        }

        #endregion

        #region methods
        /// <summary>
        /// Builds the connection data and shows it; without a connection every field is empty.
        /// </summary>
        private void VPNUpAndRunning()
        {         
            Dictionary<string, object> VPNConnectionData;
            LoadVPNConnectionData(out VPNConnectionData);
            object value;
            // Keys come from nameof, so they match the names LoadVPNConnectionData writes. A
            // missing key, as after a failed load, leaves the property null. The casts hold only
            // while the stored values stay strings for these four keys and
            // ObservableCollection<string> for the next four; any other stored type throws
            // InvalidCastException here.
            VPNServerContent = VPNConnectionData.TryGetValue(nameof(VPNServerContent), out value) ? (string)value : null;
            VPNUserNameContent = VPNConnectionData.TryGetValue(nameof(VPNUserNameContent), out value) ? (string)value : null;
            ClientIDContent = VPNConnectionData.TryGetValue(nameof(ClientIDContent), out value) ? (string)value : null;
            DomainContent = VPNConnectionData.TryGetValue(nameof(DomainContent), out value) ? (string)value : null;
            // Each load supplies new collection instances, so bound lists are replaced rather than
            // edited in place.
            ClientIPContent = VPNConnectionData.TryGetValue(nameof(ClientIPContent), out value) ? (ObservableCollection<string>)value : null;
            PolicyContent = VPNConnectionData.TryGetValue(nameof(PolicyContent), out value) ? (ObservableCollection<string>)value : null;
            DNSContent = VPNConnectionData.TryGetValue(nameof(DNSContent), out value) ? (ObservableCollection<string>)value : null;
            RoutesContent = VPNConnectionData.TryGetValue(nameof(RoutesContent), out value) ? (ObservableCollection<string>)value : null;
            // An empty property name tells WPF bindings that every property may have changed,
            // which is needed because the setters below raise no notification of their own.
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// Asks the service for the details of the connection, keyed by the properties that show
        /// them; false, with an empty dictionary, while no connection is up.
        /// </summary>
        public static bool LoadVPNConnectionData(out Dictionary<string, object> VPNConnectionData)
        {
            // Created before the status check, so callers always get a non-null dictionary, even
            // when the method returns false.
            VPNConnectionData = new Dictionary<string, object>();
            VPNConnectionStatusMessage status = App.VPNConnectionHelper.GetConnectionStatus();
            if (status == null)
                return false;

            // A port of 0 leaves only the IP; with port 443 the text is the IP followed by ":443".
            VPNConnectionData[nameof(VPNServerContent)] = status.VpnServerPort == 0 ? status.VpnServerIp : status.VpnServerIp + ":" + status.VpnServerPort;
            VPNConnectionData[nameof(VPNUserNameContent)] = status.UserName;
            // The client ID comes from the app's status provider, not from the connection status
            // message read above.
            VPNConnectionData[nameof(ClientIDContent)] = App.VPNStatusProvider.Status.ClientId;
            // Domains are flattened to one string: two domains "a" and "b" give "a, b", and a null
            // list gives an empty string rather than null.
            VPNConnectionData[nameof(DomainContent)] = string.Join(", ", status.Domain ?? new List<string>());
            // A null list from the service becomes an empty collection, so after a successful load
            // these four entries are never null.
            VPNConnectionData[nameof(ClientIPContent)] = new ObservableCollection<string>(status.ClientIp ?? new List<string>());
            VPNConnectionData[nameof(PolicyContent)] = new ObservableCollection<string>(status.Policy ?? new List<string>());
            VPNConnectionData[nameof(DNSContent)] = new ObservableCollection<string>(status.Dns ?? new List<string>());
            VPNConnectionData[nameof(RoutesContent)] = new ObservableCollection<string>(status.Routes ?? new List<string>());
            return true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Plain backing-field properties like this one reach the view only through the
        /// all-properties notification in VPNUpAndRunning; setting them anywhere else leaves
        /// bindings showing old values.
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

        /// <summary>
        /// Unlike its neighbours this is an auto-property; it holds the joined domain text, which
        /// is empty when a connection has no domains and null when there is no connection.
        /// </summary>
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
