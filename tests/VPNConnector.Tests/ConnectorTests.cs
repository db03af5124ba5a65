using System;
using System.Collections.Concurrent;
using System.Linq;
using Common.Tests;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.UI;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using VPNConnector;
using VPNService;
using Xunit;

namespace VPNConnector.Tests
{
    /// <summary>
    /// The connector's start as App.initVPNManagerServiceConnection makes it (App itself is a WPF
    /// type): the service connection as the connector, the status provider and its refresh.
    /// </summary>
    [Collection("Registry")]
    public class ConnectorTests : RegistryTest
    {
        [Fact]
        public void Start_ConnectsAsTheConnector_AndStatusChangesReachTheRefresh()
        {
            SystemService service = new SystemService();
            service.Start();
            try
            {
                ServiceConnection connection = new ServiceConnection(VPNIdentities.IdVpnConnector, m => { });
                connection.Connect();
                VPNServiceStatusProvider provider = new VPNServiceStatusProvider();
                ConcurrentQueue<IVPNServiceStatus> refreshed = new ConcurrentQueue<IVPNServiceStatus>();
                provider.StatusChanged += refreshed.Enqueue;
                provider.Start();
                Assert.True(Wait.For(() => service.HasClient(VPNIdentities.IdVpnConnector), 5));

                // A connect's status changes are the connect page's test (PagesTests).
                Assert.True(Wait.For(() => refreshed.Any(s => s.IsServiceAvailable && s.ConnectState == VPNServiceStatusConnectState.Disconnected), 10));
                provider.Stop();
            }
            finally
            {
                service.Stop();
            }
        }

        [Fact]
        public void LoginSite_FromTheAuthClientSettings()
        {
            AuthClientSettingsProvider settingsProvider = new AuthClientSettingsProvider();
            FWAuthHelper helper = new FWAuthHelper(settingsProvider);
            AuthClientSettingsModel settings = settingsProvider.GetSettings();

            settings.AuthClientUrl.Value = "fw.example.com";
            settingsProvider.SaveSettings(settings);
            helper.ReloadAndCheckSiteAutoDiscovery();
            Assert.Null(helper.SiteURL);

            settings.AuthClientEnabled.Value = true;
            settingsProvider.SaveSettings(settings);
            helper.ReloadAndCheckSiteAutoDiscovery();
            Assert.Equal(new Uri("https://fw.example.com/"), helper.SiteURL);

            settings.AuthClientUrl.Value = "http://fw.example.com:8080/login";
            settingsProvider.SaveSettings(settings);
            helper.ReloadAndCheckSiteAutoDiscovery();
            Assert.Equal(new Uri("http://fw.example.com:8080/login"), helper.SiteURL);

            settings.AuthClientUrl.Value = "http://[fw";
            settingsProvider.SaveSettings(settings);
            helper.ReloadAndCheckSiteAutoDiscovery();
            Assert.Null(helper.SiteURL);
        }
    }
}
