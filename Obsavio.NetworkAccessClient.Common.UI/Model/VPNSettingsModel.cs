/*
 * Carries the client-wide settings between the stored VPNClientSettings and the settings tab.
 * ToModel builds a VPNSettingsModel from the stored settings, and ToConfig writes the model back
 * onto a settings object. Each enum crosses over by its underlying number, so the two sides must
 * keep the same values in the same order.
 */
using GalaSoft.MvvmLight;
using Obsavio.NetworkAccessClient.Common.Config;

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum VPNSettingsAdapterHandlingModel
    {
        /// <summary>
        /// EnableDisable is the zero default for adapter handling.
        /// </summary>
        EnableDisable,
        /// <summary>
        /// Stored value 1 reads as AlwaysOn and 2 as ConnectDisconnect, because ToModel casts by
        /// number.
        /// </summary>
        AlwaysOn,
        ConnectDisconnect
    }

    public enum VPNSettingsAdapterAddressAssignmentModel
    {
        /// <summary>
        /// NoManual is the zero default, so no manual assignment applies unless chosen.
        /// </summary>
        NoManual,
        /// <summary>
        /// Matched by number with VPNAdapterAddressAssignment in both directions, so InternalDHCP
        /// is 1 and DirectWMI is 2.
        /// </summary>
        InternalDHCP,
        DirectWMI
    }

    /// <summary>
    /// The client-wide VPN settings of the settings tab, over VPNClientSettings.
    /// </summary>
    public class VPNSettingsModel : ObservableObject
    {
        /// <summary>
        /// Plain auto-properties that raise no PropertyChanged when set; ToModel fills them all in
        /// its object initializer.
        /// </summary>
        public bool AllowUserContextProfiles { get; set; }
        public bool DirectAccessMode { get; set; }
        public int DirectAccessProfile { get; set; }
        public VPNSettingsAdapterPrioritizationModel AdapterPrioritization { get; set; }
        public VPNSettingsAdapterHandlingModel AdapterHandling { get; set; }
        public VPNSettingsAdapterAddressAssignmentModel AdapterAddressAssignment { get; set; }
        public bool AutoRepairVPNAdapter { get; set; }
        public bool RestrictDNSQueries { get; set; }
        public bool ShowConnectNotification { get; set; }
        public bool ShowTrayIcon { get; set; }
        public bool ShowWelcomeMessage { get; set; }
        public bool CloseConnectorWhenConnected { get; set; }
        public bool CredentialProviderSingleSignOn { get; set; }
        public bool CredentialProviderConnectDefaultCheckState { get; set; }
        public bool EnableSystemServiceLogging { get; set; }
        public SystemServiceLogLevelModel SystemServiceLogLevel { get; set; }
    }

    /// <summary>
    /// The enum casts here check nothing: a stored number with no matching member passes through
    /// unchanged and shows up as a bare number on the other side.
    /// </summary>
    public static class VPNSettingsExtensionMethods
    {
        /// <summary>
        /// The model enums hold the same values as the stored ones, in the same order.
        /// </summary>
        public static VPNSettingsModel ToModel(this VPNClientSettings e) => new VPNSettingsModel()
        {
            AllowUserContextProfiles = e.AllowUserContextProfiles,
            DirectAccessMode = e.DirectAccessMode,
            DirectAccessProfile = e.DirectAccessProfile,
            AdapterPrioritization = (VPNSettingsAdapterPrioritizationModel)e.AdapterPrioritization,
            AdapterHandling = (VPNSettingsAdapterHandlingModel)e.AdapterHandling,
            AdapterAddressAssignment = (VPNSettingsAdapterAddressAssignmentModel)e.AdapterAddressAssignment,
            AutoRepairVPNAdapter = e.AutoRepairVPNAdapter,
            RestrictDNSQueries = e.RestrictDNSQueries,
            ShowConnectNotification = e.ShowConnectNotification,
            ShowTrayIcon = e.ShowTrayIcon,
            ShowWelcomeMessage = e.ShowWelcomeMessage,
            CloseConnectorWhenConnected = e.CloseConnectorWhenConnected,
            CredentialProviderSingleSignOn = e.CredentialProviderSingleSignOn,
            CredentialProviderConnectDefaultCheckState = e.CredentialProviderConnectDefaultCheckState,
            EnableSystemServiceLogging = e.EnableSystemServiceLogging,
            SystemServiceLogLevel = (SystemServiceLogLevelModel)e.SystemServiceLogLevel
        };

        /// <summary>
        /// Overwrites only the fields the model holds, so any other field of o keeps its value. o
        /// is taken by ref, so the writes reach the caller's variable whether VPNClientSettings is
        /// a class or a struct.
        /// </summary>
        public static void ToConfig(this VPNSettingsModel e, ref VPNClientSettings o)
        {
            o.AllowUserContextProfiles = e.AllowUserContextProfiles;
            o.DirectAccessMode = e.DirectAccessMode;
            o.DirectAccessProfile = e.DirectAccessProfile;
            // Stored as a plain int rather than an enum, so the model value goes back as its
            // underlying number; a model value of 2 is saved as 2.
            o.AdapterPrioritization = (int)e.AdapterPrioritization;
            o.AdapterHandling = (VPNAdapterHandling)e.AdapterHandling;
            o.AdapterAddressAssignment = (VPNAdapterAddressAssignment)e.AdapterAddressAssignment;
            o.AutoRepairVPNAdapter = e.AutoRepairVPNAdapter;
            o.RestrictDNSQueries = e.RestrictDNSQueries;
            o.ShowConnectNotification = e.ShowConnectNotification;
            o.ShowTrayIcon = e.ShowTrayIcon;
            o.ShowWelcomeMessage = e.ShowWelcomeMessage;
            o.CloseConnectorWhenConnected = e.CloseConnectorWhenConnected;
            o.CredentialProviderSingleSignOn = e.CredentialProviderSingleSignOn;
            o.CredentialProviderConnectDefaultCheckState = e.CredentialProviderConnectDefaultCheckState;
            o.EnableSystemServiceLogging = e.EnableSystemServiceLogging;
            // Cast by number back to VPNLogLevel, the reverse of the cast in ToModel, so both
            // enums must keep matching values.
            o.SystemServiceLogLevel = (VPNLogLevel)e.SystemServiceLogLevel;
        }
    }
}
