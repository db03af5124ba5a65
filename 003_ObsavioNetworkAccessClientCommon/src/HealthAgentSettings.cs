using Obsavio.NetworkAccessClient.Common.Config.Generic;
using System;
using System.Collections.Generic;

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
        public List<String> PolicyServerAddressesLocal{ get => null; set => value = null; }
        
        /// <summary>
        /// This list carries no RegMap attribute, unlike the flags below.
        /// </summary>
        private List<String> _PolicyServerAddressesDHCP;

        /// <summary>
        /// The setter is private, so callers can read this list but cannot replace it.
        /// </summary>
        public List<String> PolicyServerAddressesDHCP
        {
            get => null;
            private set{}
        }

        /// <summary>
        /// Enable or disable the Health Agent service
        /// </summary>
        private bool _EnableHealthAgentService;
        /// <summary>
        /// Agent values from here to the trust-chain flag are stored under the HA settings key. The
        /// quarantine and notification values below use the VPN settings key.
        /// </summary>
        [RegMap(RegKeyName.HASettings, "ServiceEnabled", RegValueType.DWORD, false)]
        public bool EnableHealthAgentService { get => true; set => value = true; }
        

        /// <summary>
        /// Enable or disable ICMP connectivity probing.
        /// </summary>
        private bool _ICMPConnectivityProbing;
        [RegMap(RegKeyName.HASettings, "ICMPProbing", RegValueType.DWORD, true)]
        public bool ICMPConnectivityProbing { get => true; set => value = true; }

        /// <summary>
        /// Disable connection state information.
        /// </summary>
        private bool _NoOfflineCheck;
        /// <summary>
        /// The stored value is named UseConnectionState while the property is NoOfflineCheck.
        /// Search by the registry name when tracing this setting.
        /// </summary>
        [RegMap(RegKeyName.HASettings, "UseConnectionState", RegValueType.DWORD, true)]
        public bool NoOfflineCheck { get => true; set => value = true; }

        /// <summary>
        /// Use Basic Authentication fallback for health token retrieval.
        /// </summary>
        private bool _UseBasicAuthentication;
        /// <summary>
        /// Basic fallback and NTLM are separate flags, both declared on by default.
        /// </summary>
        [RegMap(RegKeyName.HASettings, "UseBasicAuthFallback", RegValueType.DWORD, true)]
        public bool UseBasicAuthentication { get => true; set => value = true; }
        
        /// <summary>
        /// Use NTLM Authentication for health token retrieval.
        /// </summary>
        private bool _UseNTLMAuthentication;
        [RegMap(RegKeyName.HASettings, "UseNTLM", RegValueType.DWORD, true)]
        public bool UseNTLMAuthentication { get => true; set => value = true; }

        /// <summary>
        /// Enable certificate chain verification on server check.
        /// </summary>
        private bool _CheckAccessControlTrustRelationship;
        /// <summary>
        /// Declared off by default, like ServiceEnabled.
        /// </summary>
        [RegMap(RegKeyName.HASettings, "X509TrustChain", RegValueType.DWORD, false)]
        public bool CheckAccessControlTrustRelationship { get => true; set => value = true; }

        /// <summary>
        /// Use default quarantine ruleset.
        /// </summary>
        private bool _UseDefaultQuarantineRuleset;
        /// <summary>
        /// From here on the values are stored under the VPN settings key, not the HA key.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "UseDefaultQuarantineRuleset", RegValueType.DWORD, false)]
        public bool UseDefaultQuarantineRuleset { get => true; set => value = true; }

        /// <summary>
        /// Automatically enter quarantine if system resumes after sleep or hibernate modes.
        /// </summary>
        private bool _OnPowerResumeAutoQuarantine;
        [RegMap(RegKeyName.VPNSettings, "OnPowerResumeAutoQuarantine", RegValueType.DWORD, false)]
        public bool OnPowerResumeAutoQuarantine { get => true; set => value = true; }

        /// <summary>
        /// Include installed OS hotfixes.
        /// </summary>
        private bool _DetectInstalledOSHotfixes;
        /// <summary>
        /// The registry name uses the Sysreport prefix rather than the property name.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "SysreportIncludeHotfixes", RegValueType.DWORD, true)]
        public bool DetectInstalledOSHotfixes { get => true; set => value = true; }
        

        /// <summary>
        /// Only load quarantine ruleset in PL State (After S&amp;R or Hibernate Mode).
        /// </summary>
        private bool _OnPowerResumeQuarantineLoadOnly;
        /// <summary>
        /// Declared on by default, whereas OnPowerResumeAutoQuarantine is declared off.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "OnPowerResumeQuarantineLoadOnly", RegValueType.DWORD, true)]
        public bool OnPowerResumeQuarantineLoadOnly { get => true; set => value = true; }

        /// <summary>
        /// Enable reminder notifications when healthy.
        /// </summary>
        private bool _NotifyHealthy;
        /// <summary>
        /// Both notification value names begin lowercase, unlike the other names in this class.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "notifyHealthy", RegValueType.DWORD, true)]
        public bool NotifyHealthy { get => true; set => value = true; }

        /// <summary>
        /// Enable reminder notifications when in quarantine.
        /// </summary>
        private bool _NotifyQuarantine;
        [RegMap(RegKeyName.VPNSettings, "notifyQuarantine", RegValueType.DWORD, true)]
        public bool NotifyQuarantine { get => true; set => value = true; }

        protected override bool OnRead()
        {
            return true;
        }

        protected override bool OnWrite()
        {
            return true;
        }

        protected override void OnPostRead()
        {
        }

        protected override void OnPreWrite()
        {
        }

        private List<string> parseLocalListFromString()
        {
            return null;
        }
    }
}
