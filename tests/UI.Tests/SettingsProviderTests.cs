using System.Linq;
using Common.Tests;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Xunit;

namespace UI.Tests
{
    [Collection("Registry")]
    public class SettingsProviderTests : RegistryTest
    {
        private const string VpnKey = @"Software\Obsavio\ObsavioVPN";
        private const string NacKey = @"Software\Obsavio\ObsavioNAC";

        [Fact]
        public void AuthClientSettings_ReadAndWrittenKeepingTheOtherValues()
        {
            SetValue(VpnKey, "AuthIPCheckTimeout", 9);
            var provider = new AuthClientSettingsProvider();
            AuthClientSettingsModel model = provider.GetSettings();
            Assert.False(model.AuthClientEnabled.Value);
            Assert.Equal("", model.AuthClientUrl.Value);

            model.AuthClientEnabled.Value = true;
            model.AuthClientUrl.Value = "auth.example.test";
            Assert.True(provider.SaveSettings(model));

            model = provider.GetSettings();
            Assert.True(model.AuthClientEnabled.Value);
            Assert.False(model.AuthClientAutoLogin.Value);
            Assert.Equal("auth.example.test", model.AuthClientUrl.Value);
            Assert.Equal(9, GetValue(VpnKey, "AuthIPCheckTimeout"));
        }

        [Fact]
        public void HealthAgentSettings_TabNamesMapOntoTheStoredValues()
        {
            var provider = new HealthAgentSettingsProvider();
            HealthAgentSettingsModel model = provider.GetSettings();
            Assert.False(model.IsEnabled);
            Assert.True(model.UseBasicAuth);

            model.IsEnabled = true;
            model.UseNtlmAuth = false;
            model.ValidateX509Cert = true;
            model.QuarantineOnResume = true;
            model.ReportOnQuarantine = false;
            Assert.True(provider.SaveSettings(model));

            Assert.Equal(1, GetValue(NacKey, "ServiceEnabled"));
            Assert.Equal(0, GetValue(NacKey, "UseNTLM"));
            Assert.Equal(1, GetValue(NacKey, "X509TrustChain"));
            Assert.Equal(1, GetValue(VpnKey, "OnPowerResumeAutoQuarantine"));
            Assert.Equal(0, GetValue(VpnKey, "notifyQuarantine"));
            Assert.Equal(1, GetValue(VpnKey, "notifyHealthy"));
            Assert.False(provider.GetSettings().ReportOnQuarantine);
        }

        [Fact]
        public void VPNSettings_RoundTripWithTheirEnums()
        {
            var provider = new VPNSettingsProvider();
            VPNSettingsModel model = provider.GetSettings();
            Assert.True(model.ShowTrayIcon);
            Assert.Equal(VPNSettingsAdapterHandlingModel.EnableDisable, model.AdapterHandling);

            model.AdapterHandling = VPNSettingsAdapterHandlingModel.ConnectDisconnect;
            model.AdapterPrioritization = VPNSettingsAdapterPrioritizationModel.Last;
            model.SystemServiceLogLevel = SystemServiceLogLevelModel.Error;
            model.DirectAccessProfile = 3;
            model.ShowTrayIcon = false;
            Assert.True(provider.SaveSettings(model));

            Assert.Equal((int)VPNAdapterHandling.ConnectDisconnect, GetValue(VpnKey, "AdapterHandling"));
            model = provider.GetSettings();
            Assert.Equal(VPNSettingsAdapterPrioritizationModel.Last, model.AdapterPrioritization);
            Assert.Equal(SystemServiceLogLevelModel.Error, model.SystemServiceLogLevel);
            Assert.Equal(3, model.DirectAccessProfile);
            Assert.False(model.ShowTrayIcon);
        }

        [Fact]
        public void WebView2_UsedOnlyWhenEnabledAndTheRuntimeIsRecentEnough()
        {
            string runtimeKey = WebView2Settings.GetRegistryKeyString();
            Track(@"Software\WOW6432Node");
            Track(runtimeKey);
            var provider = new WebView2SettingProvider();

            WebView2Settings.EnableWebView2();
            Assert.False(provider.IsWebView2Enabled());
            SetValue(runtimeKey, "pv", "80.0.1.0");
            Assert.False(provider.IsWebView2Enabled());
            SetValue(runtimeKey, "pv", "120.0.2210.91");
            Assert.True(provider.IsWebView2Enabled());
            WebView2Settings.DisableWebView2();
            Assert.False(provider.IsWebView2Enabled());
        }

        [Fact]
        public void AppCertificateAuthorities_AddedListedAndRemoved()
        {
            var provider = new AppCertificateAuthorityProvider();
            Assert.False(provider.AddCertificateAuthority(new AppCertificateAuthorityModel { Data = "no certificate" }));
            using (var files = new CertificateFiles())
                Assert.True(provider.AddCertificateAuthority(new AppCertificateAuthorityModel { Data = files["cert.pem"] }));

            AppCertificateAuthorityModel ca = provider.GetAllCertificateAuthorities().Single();
            Assert.Equal("Test CA", ca.CertificateName);
            Assert.True(provider.RemoveCertificateAuthority(ca));
            Assert.False(provider.RemoveCertificateAuthority(ca));
            Assert.Empty(provider.GetAllCertificateAuthorities());
        }
    }
}
