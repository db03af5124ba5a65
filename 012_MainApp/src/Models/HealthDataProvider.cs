using System;
using System.Diagnostics;
using System.Threading.Tasks;
using MainApp.ViewModel.TabSettings;
using NLog;

/* In scope of namespace MainApp.Models */

namespace MainApp.Models
{
    // Monitor (and config) various system services, and have a function that returns their current state.

    public class HealthServiceAddress
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Instances come only from the static properties below, and each read builds a new object.
    /// Compare states by Value or Text, never by reference.
    /// </summary>
    public sealed class MonitorState
    {
        // int hex values as flags.

        public const int SUCCESS = 0x01;
        public const int WARNING = 0x02;
        public const int FAIL = 0x03;
        public const int ON = 0x04;
        public const int OFF = 0x05;
        public const int DEFAULT = 0x00;

        public int Value { get; private set; }
        public string Text { get; private set; }

        /// <summary>
        /// UNKNOWN and DISABLED both carry Value 0 (DEFAULT), so only Text tells them apart.
        /// </summary>
        public static MonitorState UNKNOWN { get { return new MonitorState(0, "-"); } }

        public static MonitorState ENABLED { get { return new MonitorState(SUCCESS, "Enabled"); } }
        public static MonitorState DISABLED { get { return new MonitorState(0, "Disabled"); } }

        public static MonitorState SECURE { get { return new MonitorState(SUCCESS, "Secure"); } }
        public static MonitorState NOT_SECURE { get { return new MonitorState(WARNING, "Not Secure"); } }


        // Only instantiable internally
        private MonitorState(int v, string t)
        {
            this.Value = v; // Is a public int, maps to int SUCCESS, WARNING, OFF, FAIL.
            this.Text = t; // Is a public string, the text to be dispalyed
        }

        // Matches any possible combination of Healthcheck bit masks.
        public static bool IsFirewallAction(ulong act)
        {
            bool isMatch;
            switch (act)
            {
                case HealthActions.HEALTH_ACTION_HEALTH_ENGINE_UPDATE:
                case HealthActions.HEALTH_ACTION_HEALTH_REGISTRY_REPAIR:
                case HealthActions.HEALTH_ACTION_HEALTH_REQUIRED_SECURITY_UDPATE:
                case PfwActions.HEALTH_ACTION_PFW_ENABLE_MANUAL:
                case PfwActions.HEALTH_ACTION_PFW_ENABLE_AUTO:
                case PfwActions.HEALTH_ACTION_PFW_RULESET_UPDATE:
                case WscActions.HEALTH_ACTION_WSC_FW_ENABLE_MANUAL:
                case WscActions.HEALTH_ACTION_WSC_UPDATE_ENABLE_MANUAL:
                case WscActions.HEALTH_ACTION_WSC_AV_ENABLE_MANUAL:
                case WscActions.HEALTH_ACTION_WSC_AS_ENABLE_MANUAL:
                case WscActions.HEALTH_ACTION_WSC_INTERNET_ENABLE_MANUAL:
                case WscActions.HEALTH_ACTION_WSC_UAC_ENABLE_MANUAL:
                case WscActions.HEALTH_ACTION_WSC_DISKENC_ENABLE_MANUAL:
                    isMatch = true;
                    break;
                default:
                    isMatch = false;
                    break;
            }
            return isMatch;
        }

        /// <summary>
        /// Each code is a single power of two, from 2 (2^1) up to 4398046511104 (2^42). This is why
        /// ulong is needed: 2^34 and above do not fit in 32 bits.
        /// </summary>
        public sealed class HealthActions
        {
            public const ulong HEALTH_ACTION_HEALTH_ENGINE_UPDATE = 8UL;
            public const ulong HEALTH_ACTION_HEALTH_REGISTRY_REPAIR = 524288UL;
            public const ulong HEALTH_ACTION_HEALTH_REQUIRED_SECURITY_UDPATE = 17179869184UL;
        }

        public sealed class PfwActions
        {
            public const ulong HEALTH_ACTION_PFW_ENABLE_MANUAL = 4UL;
            public const ulong HEALTH_ACTION_PFW_ENABLE_AUTO = 1048576UL;
            public const ulong HEALTH_ACTION_PFW_RULESET_UPDATE = 2UL;
        }

        public sealed class WscActions
        {
            public const ulong HEALTH_ACTION_WSC_WSC_ENABLE_MANUAL = 34359738368UL;
            public const ulong HEALTH_ACTION_WSC_FW_ENABLE_MANUAL = 68719476736UL;
            public const ulong HEALTH_ACTION_WSC_UPDATE_ENABLE_MANUAL = 137438953472UL;
            public const ulong HEALTH_ACTION_WSC_AV_ENABLE_MANUAL = 274877906944UL;
            public const ulong HEALTH_ACTION_WSC_AS_ENABLE_MANUAL = 549755813888UL;
            public const ulong HEALTH_ACTION_WSC_INTERNET_ENABLE_MANUAL = 1099511627776UL;
            public const ulong HEALTH_ACTION_WSC_UAC_ENABLE_MANUAL = 2199023255552UL;
            public const ulong HEALTH_ACTION_WSC_DISKENC_ENABLE_MANUAL = 4398046511104UL;
        }
    }

    public sealed class HealthDataProvider : IHealthDataProvider
    {
        private static readonly Logger logger = LogManager.GetLogger("HealthDataProvider");

        /// <summary>
        /// Both fields are only initialised in the shown code. They keep their defaults, false and
        /// null.
        /// </summary>
        private bool dbusOK = false; // indicates to the UI at startup whether the D-BUS is busy, or not.
        private String lastErrorMsg = null; // the UI label named HealthResultMsgLabel.
        
        private VPNIPCMessage lastInternetConnCheckReply; // for the ID Network internet status check
        private VPNIPCMessage lastHACheckReply; // for firewall-related status
        private VPNIPCMessage lastWscCheckReply; // for windows security ceter status
        private VPNIPCMessage healthcheckSvcPresenceReply;
        private EHAHealthState healthcheckSvcPresenceLastIterationState;
        private EHAHealthState pfwSvcPresenceLastIterationState;
        private EHAHealthState pfwSvcPresenceLastKnownState;
        private EHAHealthState wscSvcPresenceLastIterationState;
        private EVPNConnectState vpnConnected;
        private string vpnLastFailReason;
        private string vpnLastGoodReason;

        /// <summary>
        /// This returns a new, empty HealthModel on each call, and none of the cached reply or
        /// state fields are read.
        /// </summary>
        public HealthModel GetHealthData() // handles the checking of service states (healthcheck, pfw, wsc)
        {
            logger.Trace("HealthDataProvider::GetHealthData() - Checking Tunnel state.");
            HealthModel model = new HealthModel();
            logger.Trace("HealthDataProvider::GetHealthData() - Created internal HealthModel object.");

            return model;
        }

        public Task<HealthModel> UpdatePostureInformationFromDSProxy()
        {
            return Task.Run(() => GetHealthData());
        }

        public Task<HealthModel> GetPostureInformationFromDSProxyAsync()
        {
            return Task.Run(() => GetHealthData());
        }

        /// <summary>
        /// This asks the service on the caller's thread and waits for the reply, so calling
        /// it from the UI thread can freeze the UI while the service answers.
        /// </summary>
        public bool GetConnectionStatus()
        {
            logger.Trace("HealthDataProvider::GetConnectionStatus()");
            var vpnstatus = App.SvcConnection.SendMessage(new VPNIPCMessage { Command = VPNCommands.CmdStatus }, 5000);
            // Any other status, including a transitional one, counts as not connected.
            if (vpnstatus == null || vpnstatus.Int32Val != (int)EVPNConnectState.ConnectstateConnected)
            {
                logger.Info("HealthDataProvider::GetConnectionStatus() - returning FALSE");
                return false;
            }
            else
            {
                logger.Info("HealthDataProvider::GetConnectionStatus() - returning TRUE");
                return true;
            }
        }
    }
}
