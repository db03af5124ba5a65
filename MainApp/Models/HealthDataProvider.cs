/*
 * Builds the health view model for the UI from replies sent by a background service over IPC.
 * GetHealthData and the two Task-based methods send a health-state request through the shared
 * ServiceConnection and pass the reply to Fill. Fill sets the overall result, one indicator box
 * per required-action bit, the VPN state, the access-control details and the ruleset hashes, and
 * makes four more requests of its own. MonitorState supplies the indicator values and texts the
 * boxes use, and its nested classes hold the action bit codes. Fill stores each health reply in a
 * field that every call on the same instance writes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MainApp.Constants.Health;
using MainApp.ViewModel.TabSettings;
using NLog;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;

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
        /// <summary>
        /// These are sequential codes, not separate bits: FAIL (3) equals SUCCESS | WARNING, so
        /// compare them with == and never test them by masking.
        /// </summary>
        public const int WARNING = 0x02;
        public const int FAIL = 0x03;
        public const int ON = 0x04;
        public const int OFF = 0x05;
        public const int DEFAULT = 0x00;

        /// <summary>
        /// Holds one of the constants above; HealthDataProvider copies it into the model's integer
        /// indicator properties.
        /// </summary>
        public int Value { get; private set; }
        public string Text { get; private set; }

        /// <summary>
        /// UNKNOWN and DISABLED both carry Value 0 (DEFAULT), so only Text tells them apart.
        /// </summary>
        public static MonitorState UNKNOWN { get { return new MonitorState(DEFAULT, "-"); } }

        public static MonitorState ENABLED { get { return new MonitorState(SUCCESS, "Enabled"); } }
        public static MonitorState DISABLED { get { return new MonitorState(DEFAULT, "Disabled"); } }

        /// <summary>
        /// SECURE shares Value 1 with ENABLED, but NOT_SECURE gives WARNING (2). A security box
        /// that needs action therefore shows a warning level, while an ordinary box that needs
        /// action shows DISABLED (DEFAULT, 0).
        /// </summary>
        public static MonitorState SECURE { get { return new MonitorState(SUCCESS, "Secure"); } }
        public static MonitorState NOT_SECURE { get { return new MonitorState(WARNING, "Not Secure"); } }


        // Only instantiable internally
        private MonitorState(int value, string text)
        {
            this.Value = value; // Is a public int, maps to int SUCCESS, WARNING, OFF, FAIL.
            this.Text = text; // Is a public string, the text to be dispalyed
        }

        // Matches any possible combination of Healthcheck bit masks.
        public static bool IsFirewallAction(ulong act)
        {
            // The switch compares the whole value, so it is true only when act equals exactly one
            // listed code. A mix such as 4 | 2 = 6, or 0, falls to default and gives false.
            bool isMatch;
            switch (act)
            {
                case HealthActions.HEALTH_ACTION_HEALTH_ENGINE_UPDATE:
                case HealthActions.HEALTH_ACTION_HEALTH_REGISTRY_REPAIR:
                case HealthActions.HEALTH_ACTION_HEALTH_REQUIRED_SECURITY_UDPATE:
                case PfwActions.HEALTH_ACTION_PFW_ENABLE_MANUAL:
                case PfwActions.HEALTH_ACTION_PFW_ENABLE_AUTO:
                case PfwActions.HEALTH_ACTION_PFW_RULESET_UPDATE:
                case WscActions.HEALTH_ACTION_WSC_WSC_ENABLE_MANUAL:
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

        /// <summary>
        /// Bits 2^1, 2^2 and 2^20, none of which overlap the bits used in the other two classes, so
        /// a single ulong can carry any mix of actions from all three.
        /// </summary>
        public sealed class PfwActions
        {
            public const ulong HEALTH_ACTION_PFW_ENABLE_MANUAL = 4UL;
            public const ulong HEALTH_ACTION_PFW_ENABLE_AUTO = 1048576UL;
            public const ulong HEALTH_ACTION_PFW_RULESET_UPDATE = 2UL;
        }

        /// <summary>
        /// Eight consecutive bits, 2^35 through 2^42, one per Windows Security Center setting shown
        /// as a box in Fill.
        /// </summary>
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

    /// <summary>
    /// Every query goes through Ask on the connection given at construction, and each call blocks
    /// until that request returns.
    /// </summary>
    public sealed class HealthDataProvider : IHealthDataProvider
    {
        private static readonly Logger logger = LogManager.GetLogger("HealthDataProvider");

        /// <summary>
        /// Both fields are only initialised. They keep their defaults, false and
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
        /// Passed to every SendMessage call. One refresh through Fill sends up to five requests,
        /// each with this same 5000 ms value.
        /// </summary>
        private const int ReplyTimeoutMs = 5000;

        private readonly ServiceConnection connection;

        /// <summary>
        /// The connection is stored without a check, so a null one only fails at the first request.
        /// </summary>
        public HealthDataProvider(ServiceConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// The health state that the service holds, with its access-control information, its
        /// rulesets and the VPN connection state. Boxes stay unknown when the service does not answer.
        /// </summary>
        public HealthModel GetHealthData() // handles the checking of service states (healthcheck, pfw, wsc)
        {
            logger.Trace("HealthDataProvider::GetHealthData() - Checking Tunnel state.");
            HealthModel model = new HealthModel();
            logger.Trace("HealthDataProvider::GetHealthData() - Created internal HealthModel object.");

            // Fill runs even when Ask returns null, so this method always returns a model, with
            // unknown states and boxes in that case.
            Fill(model, Ask(VPNCommands.CmdGetHealthstateFromFile));
            return model;
        }

        public Task<HealthModel> UpdatePostureInformationFromDSProxy()
        {
            // Runs the same blocking requests on a thread-pool thread, so the caller's thread is
            // not held while the service answers.
            return Task.Run(() => GetHealthData());
        }

        /// <summary>
        /// Validates now: the service evaluates the health again. Null when it does not answer.
        /// </summary>
        public Task<HealthModel> GetPostureInformationFromDSProxyAsync()
        {
            return Task.Run(() =>
            {
                // Unlike GetHealthData, this asks for the download-file variant of the health
                // state and gives up at once when there is no reply.
                VPNIPCMessage reply = Ask(VPNCommands.CmdGetHealthstateFromDownloadFile);
                if (reply == null)
                    return null;
                HealthModel model = new HealthModel();
                Fill(model, reply);
                return model;
            });
        }

        private VPNIPCMessage Ask(VPNCommands command)
        {
            // A new message carries only the command; the reply's Int32Val, StringVal and
            // StringVal2 are read by the callers.
            return connection.SendMessage(new VPNIPCMessage { Command = command }, ReplyTimeoutMs);
        }

        /// <summary>
        /// The health reply holds the state and the health actions still required; each box
        /// shows whether its action is among them.
        /// </summary>
        private void Fill(HealthModel model, VPNIPCMessage healthReply)
        {
            lastHACheckReply = healthReply;
            // The reply's Int32Val is cast straight to the enum, so any number outside the three
            // known states ends up as not known below.
            EHAHealthState state = healthReply == null ? EHAHealthState.HealthstateUnknown : (EHAHealthState)healthReply.Int32Val;
            ulong actions = 0;
            // StringVal is expected to hold the action mask as decimal text. If parsing fails,
            // TryParse leaves actions at 0, so no box reports a required action.
            if (healthReply != null)
                ulong.TryParse(healthReply.StringVal, out actions);
            bool known = state == EHAHealthState.HealthstateOk || state == EHAHealthState.HealthstateFail || state == EHAHealthState.HealthstateUntrusted;

            // Fail and Untrusted both give a Fail result, but the status indicator below tells
            // them apart: Ok gives SUCCESS (1), Untrusted gives WARNING (2), Fail gives FAIL (3),
            // and anything else gives DEFAULT (0).
            model.OverallResult = state == EHAHealthState.HealthstateOk ? PostureResult.Pass : known ? PostureResult.Fail : PostureResult.Unknown;
            model.StatusIndicator = state == EHAHealthState.HealthstateOk ? MonitorState.SUCCESS : state == EHAHealthState.HealthstateUntrusted ? MonitorState.WARNING : known ? MonitorState.FAIL : MonitorState.DEFAULT;
            model.StatusText = model.HealthStateText = Text(state);

            // Sets one box through the set callback, passing the indicator value, the text, and
            // the action text only when the bit is required. It also appends one source result, so
            // SourceResults gains twelve entries in the order of the calls below.
            void Box(ulong action, bool security, string actionText, Action<int, string, string> set)
            {
                // Example: state Ok with StringVal "34359738372" (2^35 + 4) marks the service box
                // and the personal firewall box as required and DISABLED; every other box shows
                // ENABLED or SECURE.
                bool required = known && (actions & action) != 0;
                MonitorState box = !known ? MonitorState.UNKNOWN : security ? (required ? MonitorState.NOT_SECURE : MonitorState.SECURE) : (required ? MonitorState.DISABLED : MonitorState.ENABLED);
                set(box.Value, box.Text, required ? actionText : "");
                // Each action passed by the calls below is in IsFirewallAction's list, so each
                // source added here gets Critical.
                HealthSource source = new HealthSource { Result = !known ? Result.Evaluating : required ? Result.Fail : Result.Pass, RequiredMode = MonitorState.IsFirewallAction(action) ? ResultMode.Critical : ResultMode.Info };
                model.SourceResults.Add(new HealthSourceResult { Source = source });
            }
            Box(MonitorState.WscActions.HEALTH_ACTION_WSC_WSC_ENABLE_MANUAL, false, Resources.AM_Wsc_Service_Enable, (i, t, a) => { model.ServiceIndicator = i; model.ServiceText = t; model.ServiceActionText = a; });
            Box(MonitorState.WscActions.HEALTH_ACTION_WSC_FW_ENABLE_MANUAL, false, Resources.AM_Wsc_Firewall_Enable, (i, t, a) => { model.FirewallIndicator = i; model.FirewallText = t; model.FirewallActionText = a; });
            Box(MonitorState.WscActions.HEALTH_ACTION_WSC_UPDATE_ENABLE_MANUAL, false, Resources.AM_Wsc_WinUpd_Enable, (i, t, a) => { model.WinUpdlIndicator = i; model.WinUpdText = t; model.WinUpdActionText = a; });
            Box(MonitorState.WscActions.HEALTH_ACTION_WSC_AV_ENABLE_MANUAL, false, Resources.AM_Wsc_VirusProtect_Enable, (i, t, a) => { model.VirusProtectionlIndicator = i; model.VirusProtectionText = t; model.VirusProtectionActionText = a; });
            Box(MonitorState.WscActions.HEALTH_ACTION_WSC_AS_ENABLE_MANUAL, false, Resources.AM_Wsc_SpywareProtect_Enable, (i, t, a) => { model.SpywareProtectionIndicator = i; model.SpywareProtectionText = t; model.SpywareProtectionActionText = a; });
            Box(MonitorState.WscActions.HEALTH_ACTION_WSC_INTERNET_ENABLE_MANUAL, true, Resources.AM_Wsc_InternetSecuritySettings, (i, t, a) => { model.InternetSecSettsIndicator = i; model.InternetSecSettsText = t; model.InternetSecSettsActionText = a; });
            Box(MonitorState.WscActions.HEALTH_ACTION_WSC_UAC_ENABLE_MANUAL, false, Resources.AM_Wsc_UAC_Enable, (i, t, a) => { model.UACIndicator = i; model.UACText = t; model.UACActionText = a; });
            Box(MonitorState.WscActions.HEALTH_ACTION_WSC_DISKENC_ENABLE_MANUAL, false, Resources.AM_Wsc_DiskEncryption_Enable, (i, t, a) => { model.DiskEncryptionIndicator = i; model.DiskEncryptionText = t; model.DiskEncryptionActionText = a; });
            Box(MonitorState.PfwActions.HEALTH_ACTION_PFW_ENABLE_MANUAL, false, Resources.AM_PersonalFirewall_Enable, (i, t, a) => { model.BarFirewallStatusIndicator = i; model.BarFirewallStatusText = t; model.BarFirewallActionText = a; });
            // This box writes only the text and action text, so the version row has no indicator
            // value.
            Box(MonitorState.HealthActions.HEALTH_ACTION_HEALTH_ENGINE_UPDATE, true, Resources.AM_HealthEngine_Update, (i, t, a) => { model.VersionText = t; model.VersionActionText = a; });
            Box(MonitorState.HealthActions.HEALTH_ACTION_HEALTH_REGISTRY_REPAIR, true, Resources.AM_RegistryCheck, (i, t, a) => { model.RegistryCheckIndicator = i; model.RegistryCheckText = t; model.RegistryCheckActionText = a; });
            Box(MonitorState.HealthActions.HEALTH_ACTION_HEALTH_REQUIRED_SECURITY_UDPATE, true, Resources.AM_WindowsSystem_Update, (i, t, a) => { model.WindowsSystemStatusIndicator = i; model.WindowsSystemStatusText = t; model.WindowsSystemActionText = a; });

            // Makes a separate status request, so the VPN row can disagree with the health reply
            // if the state changes between the two calls.
            MonitorState vpn = GetConnectionStatus() ? MonitorState.ENABLED : MonitorState.DISABLED;
            model.OverVPNIndicator = vpn.Value;
            model.OverVPNText = vpn.Text;

            // the access-control information: the isolation state and the client's "name=value" lines
            VPNIPCMessage info = Ask(VPNCommands.CmdGetHealthstateParseClientInfo);
            // With no reply, the isolation state is unknown and the info text is empty, so all the
            // name=value fields below stay "".
            EHAIsolationState isolation = info == null ? EHAIsolationState.IsolationstateUnknown : (EHAIsolationState)info.Int32Val;
            // A cast by underlying number, so it gives the right result only while both enums use
            // the same numeric values.
            model.AccControlResult = (AccControlResult)isolation;
            model.AccessControlText = Text(isolation);
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Lines without '=' are skipped. The key is the text before the first '=' and the
            // value is everything after it, both trimmed, which also removes a trailing '\r'.
            // Example: "Rule = a=b" stores key "Rule" with value "a=b". Keys ignore case, and a
            // repeated key keeps its last value.
            foreach (string line in (info?.StringVal ?? "").Split('\n').Where(l => l.Contains('=')))
                values[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            string Value(string name) => values.TryGetValue(name, out string v) ? v : "";
            model.Hostname = Value("hostname");
            model.Username = Value("username");
            model.Sid = Value("sid");
            model.Rulename = Value("rule");
            EHAClientOrigin origin;
            // Accepts a name in any case or a numeric string. When parsing fails, origin is the
            // enum's zero value, which Text then maps through its switch.
            Enum.TryParse(Value("origin"), true, out origin);
            model.ClientOrigin = model.ClientTypeText = Text(origin);

            VPNIPCMessage ruleset = Ask(VPNCommands.CmdFwGetRulesetPolsrv);
            // Both texts are null when the ruleset request gets no reply.
            model.RulesetText = ruleset?.StringVal;
            model.RulesetHashValueText = ruleset?.StringVal2;
            // A separate request for the quarantine ruleset; only its hash (StringVal2) is kept.
            model.QuarRulesetHashValueText = Ask(VPNCommands.CmdFwGetRulesetPolsrvQuarantine)?.StringVal2;
        }

        /// <summary>
        /// Any state other than the three handled ones, including values cast from unexpected
        /// numbers, shows the generic unknown text.
        /// </summary>
        private static string Text(EHAHealthState state)
        {
            switch (state)
            {
                case EHAHealthState.HealthstateOk: return Resources.AM_HealthStatus_Healthy;
                case EHAHealthState.HealthstateFail: return Resources.AM_HealthStatus_Unhealthy;
                case EHAHealthState.HealthstateUntrusted: return Resources.AM_HealthStatus_Untrusted;
                default: return Resources.AM_Unknown;
            }
        }

        /// <summary>
        /// Only the three listed isolation states get their own text; every other value shows the
        /// unknown text.
        /// </summary>
        private static string Text(EHAIsolationState isolation)
        {
            switch (isolation)
            {
                case EHAIsolationState.IsolationstateNotrestricted: return Resources.AM_HealthStatus_NotRestricted;
                case EHAIsolationState.IsolationstateInprobation: return Resources.AM_HealthStatus_InProbation;
                case EHAIsolationState.IsolationstateRestrictedaccess: return Resources.AM_HealthStatus_Restricted;
                default: return Resources.AM_Unknown;
            }
        }

        /// <summary>
        /// Values not listed, including the zero value when parsing fails, show the unknown text
        /// unless zero is one of the listed members.
        /// </summary>
        private static string Text(EHAClientOrigin origin)
        {
            switch (origin)
            {
                case EHAClientOrigin.ClientoriginLocalcomputer: return Resources.AM_ClientOrigin_LocalComputer;
                case EHAClientOrigin.ClientoriginCurrentuser: return Resources.AM_ClientOrigin_CurrentUser;
                case EHAClientOrigin.ClientoriginVpn: return Resources.AM_ClientOrigin_VPN;
                default: return Resources.AM_Unknown;
            }
        }

        /// <summary>
        /// This asks the service on the caller's thread and waits for the reply, so calling
        /// it from the UI thread can freeze the UI while the service answers.
        /// </summary>
        public bool GetConnectionStatus()
        {
            logger.Trace("HealthDataProvider::GetConnectionStatus()");
            // The same request and timeout used by Fill, and it runs again on every call.
            var vpnstatus = Ask(VPNCommands.CmdStatus);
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
