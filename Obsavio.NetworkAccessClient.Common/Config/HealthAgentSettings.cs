using Obsavio.NetworkAccessClient.Common.Config.Generic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    /// <summary>
    /// Settings for the Health Agents.
    /// </summary>
    public class HealthAgentSettings : CustomConfigEntity
    {
        /// <summary>
        /// Subnets of the policy servers for which no VPN connection is necessary.
        /// </summary>
        private List<String> _PolicyServerAddressesLocal;
        
        /// <summary>
        /// Gets or sets the allowed local policy server addresses.
        /// </summary>
        public List<String> PolicyServerAddressesLocal{ get => _PolicyServerAddressesLocal; set => _PolicyServerAddressesLocal = value; }
        
        /// <summary>
        /// This list carries no RegMap attribute, unlike the flags below.
        /// </summary>
        private List<String> _PolicyServerAddressesDHCP;

        /// <summary>
        /// The setter is private, so callers can read this list but cannot replace it.
        /// </summary>
        public List<String> PolicyServerAddressesDHCP
        {
            get => _PolicyServerAddressesDHCP;
            private set{ _PolicyServerAddressesDHCP = value; }
        }

        private string _PolicyServerAddressesLocalString;
        /// <summary>
        /// The stored form of PolicyServerAddressesLocal: the addresses separated by ';'.
        /// </summary>
        [RegMap(RegKeyName.HASettings, "PolicyServerAddressesLocal", RegValueType.String, "")]
        private string PolicyServerAddressesLocalString { get => _PolicyServerAddressesLocalString; set => _PolicyServerAddressesLocalString = value; }

        /// <summary>
        /// Enable or disable the Health Agent service
        /// </summary>
        private bool _EnableHealthAgentService;
        /// <summary>
        /// Agent values from here to the trust-chain flag are stored under the HA settings key. The
        /// quarantine and notification values below use the VPN settings key.
        /// </summary>
        [RegMap(RegKeyName.HASettings, "ServiceEnabled", RegValueType.DWORD, false)]
        public bool EnableHealthAgentService { get => _EnableHealthAgentService; set => _EnableHealthAgentService = value; }
        

        /// <summary>
        /// Enable or disable ICMP connectivity probing.
        /// </summary>
        private bool _ICMPConnectivityProbing;
        [RegMap(RegKeyName.HASettings, "ICMPProbing", RegValueType.DWORD, true)]
        public bool ICMPConnectivityProbing { get => _ICMPConnectivityProbing; set => _ICMPConnectivityProbing = value; }

        /// <summary>
        /// Disable connection state information.
        /// </summary>
        private bool _NoOfflineCheck;
        /// <summary>
        /// The stored value is named UseConnectionState while the property is NoOfflineCheck.
        /// Search by the registry name when tracing this setting.
        /// </summary>
        [RegMap(RegKeyName.HASettings, "UseConnectionState", RegValueType.DWORD, true)]
        public bool NoOfflineCheck { get => _NoOfflineCheck; set => _NoOfflineCheck = value; }

        /// <summary>
        /// Use Basic Authentication fallback for health token retrieval.
        /// </summary>
        private bool _UseBasicAuthentication;
        /// <summary>
        /// Basic fallback and NTLM are separate flags, both declared on by default.
        /// </summary>
        [RegMap(RegKeyName.HASettings, "UseBasicAuthFallback", RegValueType.DWORD, true)]
        public bool UseBasicAuthentication { get => _UseBasicAuthentication; set => _UseBasicAuthentication = value; }
        
        /// <summary>
        /// Use NTLM Authentication for health token retrieval.
        /// </summary>
        private bool _UseNTLMAuthentication;
        [RegMap(RegKeyName.HASettings, "UseNTLM", RegValueType.DWORD, true)]
        public bool UseNTLMAuthentication { get => _UseNTLMAuthentication; set => _UseNTLMAuthentication = value; }

        /// <summary>
        /// Enable certificate chain verification on server check.
        /// </summary>
        private bool _CheckAccessControlTrustRelationship;
        /// <summary>
        /// Declared off by default, like ServiceEnabled.
        /// </summary>
        [RegMap(RegKeyName.HASettings, "X509TrustChain", RegValueType.DWORD, false)]
        public bool CheckAccessControlTrustRelationship { get => _CheckAccessControlTrustRelationship; set => _CheckAccessControlTrustRelationship = value; }

        /// <summary>
        /// Use default quarantine ruleset.
        /// </summary>
        private bool _UseDefaultQuarantineRuleset;
        /// <summary>
        /// From here on the values are stored under the VPN settings key, not the HA key.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "UseDefaultQuarantineRuleset", RegValueType.DWORD, false)]
        public bool UseDefaultQuarantineRuleset { get => _UseDefaultQuarantineRuleset; set => _UseDefaultQuarantineRuleset = value; }

        /// <summary>
        /// Automatically enter quarantine if system resumes after sleep or hibernate modes.
        /// </summary>
        private bool _OnPowerResumeAutoQuarantine;
        [RegMap(RegKeyName.VPNSettings, "OnPowerResumeAutoQuarantine", RegValueType.DWORD, false)]
        public bool OnPowerResumeAutoQuarantine { get => _OnPowerResumeAutoQuarantine; set => _OnPowerResumeAutoQuarantine = value; }

        /// <summary>
        /// Include installed OS hotfixes.
        /// </summary>
        private bool _DetectInstalledOSHotfixes;
        /// <summary>
        /// The registry name uses the Sysreport prefix rather than the property name.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "SysreportIncludeHotfixes", RegValueType.DWORD, true)]
        public bool DetectInstalledOSHotfixes { get => _DetectInstalledOSHotfixes; set => _DetectInstalledOSHotfixes = value; }
        

        /// <summary>
        /// Only load quarantine ruleset in PL State (After S&amp;R or Hibernate Mode).
        /// </summary>
        private bool _OnPowerResumeQuarantineLoadOnly;
        /// <summary>
        /// Declared on by default, whereas OnPowerResumeAutoQuarantine is declared off.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "OnPowerResumeQuarantineLoadOnly", RegValueType.DWORD, true)]
        public bool OnPowerResumeQuarantineLoadOnly { get => _OnPowerResumeQuarantineLoadOnly; set => _OnPowerResumeQuarantineLoadOnly = value; }

        /// <summary>
        /// Enable reminder notifications when healthy.
        /// </summary>
        private bool _NotifyHealthy;
        /// <summary>
        /// Both notification value names begin lowercase, unlike the other names in this class.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "notifyHealthy", RegValueType.DWORD, true)]
        public bool NotifyHealthy { get => _NotifyHealthy; set => _NotifyHealthy = value; }

        /// <summary>
        /// Enable reminder notifications when in quarantine.
        /// </summary>
        private bool _NotifyQuarantine;
        [RegMap(RegKeyName.VPNSettings, "notifyQuarantine", RegValueType.DWORD, true)]
        public bool NotifyQuarantine { get => _NotifyQuarantine; set => _NotifyQuarantine = value; }

        protected override bool OnRead()
        {
            RegistryMapping.Load(this);
            return true;
        }

        protected override bool OnWrite()
        {
            RegistryMapping.Write(this);
            return true;
        }

        protected override void OnPostRead()
        {
            _PolicyServerAddressesLocal = parseLocalListFromString();
        }

        protected override void OnPreWrite()
        {
            _PolicyServerAddressesLocalString = string.Join(";", _PolicyServerAddressesLocal ?? new List<string>());
        }

        private List<string> parseLocalListFromString()
        {
            return (_PolicyServerAddressesLocalString ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => a.Trim()).Where(a => a.Length > 0).ToList();
        }
    }
}
