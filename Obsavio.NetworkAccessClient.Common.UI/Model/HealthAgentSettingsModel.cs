using Obsavio.NetworkAccessClient.Common.Config;
using GalaSoft.MvvmLight;

namespace Obsavio.NetworkAccessClient.Common.UI.Model {
    /// <summary>
    /// The health agent settings that the settings tab shows, under the tab's names.
    /// </summary>
    public class HealthAgentSettingsModel : ObservableObject {
        private bool isEnabled;
        private bool useBasicAuth;
        private bool useNtlmAuth;
        private bool validateX509Cert;
        private bool quarantineOnNacServeStart;
        private bool quarantineOnResume;
        private bool detectOsHotfixes;
        private bool reportOnHealthy;
        private bool reportOnQuarantine;

        public bool IsEnabled { get => isEnabled; set => Set(ref isEnabled, value); }
        public bool UseBasicAuth { get => useBasicAuth; set => Set(ref useBasicAuth, value); }
        public bool UseNtlmAuth { get => useNtlmAuth; set => Set(ref useNtlmAuth, value); }
        public bool ValidateX509Cert { get => validateX509Cert; set => Set(ref validateX509Cert, value); }
        public bool QuarantineOnNacServeStart { get => quarantineOnNacServeStart; set => Set(ref quarantineOnNacServeStart, value); }
        public bool QuarantineOnResume { get => quarantineOnResume; set => Set(ref quarantineOnResume, value); }
        public bool DetectOsHotfixes { get => detectOsHotfixes; set => Set(ref detectOsHotfixes, value); }
        public bool ReportOnHealthy { get => reportOnHealthy; set => Set(ref reportOnHealthy, value); }
        public bool ReportOnQuarantine { get => reportOnQuarantine; set => Set(ref reportOnQuarantine, value); }
    }

    public static class HealthAgentSettingsExtensionMethods {
        public static HealthAgentSettingsModel ToModel(this HealthAgentSettings e) => new HealthAgentSettingsModel() {
            IsEnabled = e.EnableHealthAgentService,
            UseBasicAuth = e.UseBasicAuthentication,
            UseNtlmAuth = e.UseNTLMAuthentication,
            ValidateX509Cert = e.CheckAccessControlTrustRelationship,
            QuarantineOnNacServeStart = e.UseDefaultQuarantineRuleset,
            QuarantineOnResume = e.OnPowerResumeAutoQuarantine,
            DetectOsHotfixes = e.DetectInstalledOSHotfixes,
            ReportOnHealthy = e.NotifyHealthy,
            ReportOnQuarantine = e.NotifyQuarantine
        };

        /// <summary>
        /// Writes into the settings that were read, so the values the model does not show stay.
        /// </summary>
        public static void ToConfig(this HealthAgentSettingsModel e, ref HealthAgentSettings o) {
            o.EnableHealthAgentService = e.IsEnabled;
            o.UseBasicAuthentication = e.UseBasicAuth;
            o.UseNTLMAuthentication = e.UseNtlmAuth;
            o.CheckAccessControlTrustRelationship = e.ValidateX509Cert;
            o.UseDefaultQuarantineRuleset = e.QuarantineOnNacServeStart;
            o.OnPowerResumeAutoQuarantine = e.QuarantineOnResume;
            o.DetectInstalledOSHotfixes = e.DetectOsHotfixes;
            o.NotifyHealthy = e.ReportOnHealthy;
            o.NotifyQuarantine = e.ReportOnQuarantine;
        }
    }
}
