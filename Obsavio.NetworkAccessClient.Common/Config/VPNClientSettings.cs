using Obsavio.NetworkAccessClient.Common.Config.Generic;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    /// <summary>
    /// The client-wide VPN settings that the settings tab shows, stored with the VPN settings.
    /// </summary>
    public class VPNClientSettings : CustomConfigEntity
    {
        [RegMap(RegKeyName.VPNSettings, "AllowUserContextProfiles", RegValueType.DWORD, false)]
        public bool AllowUserContextProfiles { get; set; }

        [RegMap(RegKeyName.VPNSettings, "DirectAccessMode", RegValueType.DWORD, false)]
        public bool DirectAccessMode { get; set; }

        /// <summary>
        /// The ID of the Machine profile that direct access uses.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "DirectAccessProfile", RegValueType.DWORD, 0)]
        public int DirectAccessProfile { get; set; }

        /// <summary>
        /// 0: the adapter keeps its place, 1: first, 2: last.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "AdapterPrioritization", RegValueType.DWORD, 0)]
        public int AdapterPrioritization { get; set; }

        [RegMap(RegKeyName.VPNSettings, "AdapterHandling", RegValueType.DWORD, VPNAdapterHandling.EnableDisable)]
        public VPNAdapterHandling AdapterHandling { get; set; }

        [RegMap(RegKeyName.VPNSettings, "AdapterAddressAssignment", RegValueType.DWORD, VPNAdapterAddressAssignment.NoManual)]
        public VPNAdapterAddressAssignment AdapterAddressAssignment { get; set; }

        [RegMap(RegKeyName.VPNSettings, "AutoRepairVPNAdapter", RegValueType.DWORD, true)]
        public bool AutoRepairVPNAdapter { get; set; }

        [RegMap(RegKeyName.VPNSettings, "RestrictDNSQueries", RegValueType.DWORD, false)]
        public bool RestrictDNSQueries { get; set; }

        [RegMap(RegKeyName.VPNSettings, "ShowConnectNotification", RegValueType.DWORD, true)]
        public bool ShowConnectNotification { get; set; }

        [RegMap(RegKeyName.VPNSettings, "ShowTrayIcon", RegValueType.DWORD, true)]
        public bool ShowTrayIcon { get; set; }

        [RegMap(RegKeyName.VPNSettings, "ShowWelcomeMessage", RegValueType.DWORD, true)]
        public bool ShowWelcomeMessage { get; set; }

        [RegMap(RegKeyName.VPNSettings, "CloseConnectorWhenConnected", RegValueType.DWORD, false)]
        public bool CloseConnectorWhenConnected { get; set; }

        [RegMap(RegKeyName.VPNSettings, "CredentialProviderSingleSignOn", RegValueType.DWORD, false)]
        public bool CredentialProviderSingleSignOn { get; set; }

        [RegMap(RegKeyName.VPNSettings, "CredentialProviderConnectDefaultCheckState", RegValueType.DWORD, false)]
        public bool CredentialProviderConnectDefaultCheckState { get; set; }

        [RegMap(RegKeyName.VPNSettings, "EnableSystemServiceLogging", RegValueType.DWORD, false)]
        public bool EnableSystemServiceLogging { get; set; }

        [RegMap(RegKeyName.VPNSettings, "SystemServiceLogLevel", RegValueType.DWORD, VPNLogLevel.Info)]
        public VPNLogLevel SystemServiceLogLevel { get; set; }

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
        }

        protected override void OnPreWrite()
        {
        }
    }
}
