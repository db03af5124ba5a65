using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obsavio.NetworkAccessClient.Common.Config;
using Xunit;

namespace Common.Tests
{
    [Collection("Registry")]
    public class SettingsTests : RegistryTest
    {
        private const string VpnKey = @"Software\Obsavio\ObsavioVPN";

        [Fact]
        public void AuthClientSettings_DefaultsThenWrittenValues()
        {
            var read = new AuthClientSettings();
            read.Read();
            Assert.Equal(3u, read.AuthIPCheckTimeout);
            Assert.False(read.AuthClientEnabled);
            Assert.Equal("", read.AuthClientUrl);

            new AuthClientSettings { AuthClientEnabled = true, AuthClientUrl = "auth.example.test/login", AuthClientAutoLogin = true, AuthIPCheckTimeout = 4000000000 }.Write();
            read = new AuthClientSettings();
            read.Read();
            Assert.True(read.AuthClientEnabled);
            Assert.True(read.AuthClientAutoLogin);
            Assert.Equal("auth.example.test/login", read.AuthClientUrl);
            Assert.Equal(4000000000u, read.AuthIPCheckTimeout);
            Assert.Equal(1, GetValue(VpnKey, "AuthClientEnabled"));
        }

        [Fact]
        public void Read_KeepsTheDefaultForAValueOfTheWrongType()
        {
            SetValue(VpnKey, "AuthIPCheckTimeout", "soon");
            var read = new AuthClientSettings();
            read.Read();
            Assert.Equal(3u, read.AuthIPCheckTimeout);
        }

        [Fact]
        public void HealthAgentSettings_DefaultsThenWrittenValuesAndLocalList()
        {
            var read = new HealthAgentSettings();
            read.Read();
            Assert.True(read.ICMPConnectivityProbing);
            Assert.False(read.EnableHealthAgentService);
            Assert.Empty(read.PolicyServerAddressesLocal);

            var written = new HealthAgentSettings();
            written.Read();
            written.EnableHealthAgentService = true;
            written.ICMPConnectivityProbing = false;
            written.NotifyQuarantine = false;
            written.PolicyServerAddressesLocal = new List<string> { "10.0.0.0/8", "192.168.1.0/24" };
            written.Write();

            read = new HealthAgentSettings();
            read.Read();
            Assert.True(read.EnableHealthAgentService);
            Assert.False(read.ICMPConnectivityProbing);
            Assert.False(read.NotifyQuarantine);
            Assert.True(read.NotifyHealthy);
            Assert.Equal(new[] { "10.0.0.0/8", "192.168.1.0/24" }, read.PolicyServerAddressesLocal);
        }

        [Fact]
        public void WebView2_DefaultsAndEnableDisableFlipTheRegistry()
        {
            var read = new WebView2Settings();
            read.Read();
            Assert.False(read.WebView2Enabled);
            Assert.True(read.WebView2ActivateSSO);
            Assert.Equal(new System.Version(86, 0, 616, 0), read.WebView2MinSupportedVersion);

            Assert.True(WebView2Settings.EnableWebView2());
            Assert.Equal(1, GetValue(VpnKey, "WebView2Enabled"));
            Assert.True(WebView2Settings.DisableWebView2());
            Assert.Equal(0, GetValue(VpnKey, "WebView2Enabled"));
        }

        [Fact]
        public void WebView2_RuntimeConfiguredOnlyFromTheMinimumVersion()
        {
            string runtimeKey = WebView2Settings.GetRegistryKeyString();
            Track(runtimeKey);
            Assert.Null(WebView2Settings.GetRuntimeVersion());
            Assert.False(WebView2Settings.IsRuntimeConfigured());

            SetValue(runtimeKey, "pv", "86.0.615.9");
            Assert.False(WebView2Settings.IsRuntimeConfigured());
            SetValue(runtimeKey, "pv", "120.0.2210.91");
            Assert.Equal("120.0.2210.91", WebView2Settings.GetRuntimeVersion());
            Assert.True(WebView2Settings.IsRuntimeConfigured());
        }

        [Fact]
        public void ProfileSorting_DefaultsThenStored()
        {
            Assert.Equal(System.Tuple.Create(VPNProfileSortType.Description, VPNProfileSortOrder.Ascending), VPNMisc.GetVPNProfileSorting());
            VPNMisc.SetVPNProfileSorting(VPNProfileSortType.ProfileAvailability, VPNProfileSortOrder.Descending);
            Assert.Equal(System.Tuple.Create(VPNProfileSortType.ProfileAvailability, VPNProfileSortOrder.Descending), VPNMisc.GetVPNProfileSorting());
        }

        [Fact]
        public void PolicyServers_AddReadRemove()
        {
            PolicyServer.AddElement("10.0.0.5");
            PolicyServer.AddElement("policy.example.test");
            Assert.Equal(new[] { "0 10.0.0.5", "1 policy.example.test" }, PolicyServer.ReadAllElements().Select(s => s.ID + " " + s.Address).OrderBy(s => s));

            PolicyServer.RemoveElement(0);
            Assert.Equal(new[] { "1 policy.example.test" }, PolicyServer.ReadAllElements().Select(s => s.ID + " " + s.Address));
        }
    }

    [Collection("Registry")]
    public class AppCertificateAuthorityTests : RegistryTest, IClassFixture<CertificateFiles>
    {
        private readonly CertificateFiles files;

        public AppCertificateAuthorityTests(CertificateFiles files) => this.files = files;

        [Fact]
        public void AddFromPemFile_ReadBack_Remove()
        {
            Assert.True(AppCertificateAuthority.AddElement(files["cert.pem"]));
            AppCertificateAuthority ca = Assert.Single(AppCertificateAuthority.ReadAllElements());
            Assert.Equal("Test CA", ca.CertificateName);
            Assert.Equal("Test CA", ca.IssuerName);

            Assert.True(AppCertificateAuthority.RemoveElement(ca.ID));
            Assert.Empty(AppCertificateAuthority.ReadAllElements());
            Assert.False(AppCertificateAuthority.RemoveElement(ca.ID));
        }

        [Fact]
        public void InvalidCertificateDataIsRefused()
        {
            File.WriteAllText(files["bad.pem"], "-----BEGIN CERTIFICATE-----\nbm90IGEgY2VydA==\n-----END CERTIFICATE-----\n");
            Assert.False(AppCertificateAuthority.AddElement(files["bad.pem"]));
            Assert.False(AppCertificateAuthority.AddElement("not a certificate"));
            Assert.Empty(AppCertificateAuthority.ReadAllElements());
        }
    }
}
