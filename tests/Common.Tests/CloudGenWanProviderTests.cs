using System;
using System.Collections.Generic;
using System.Linq;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.WebApi;
using Xunit;

namespace Common.Tests
{
    [Collection("Registry")]
    public class CloudGenWanProviderTests : RegistryTest, IClassFixture<CloudServiceFixture>
    {
        private readonly CloudServiceFixture cloud;

        public CloudGenWanProviderTests(CloudServiceFixture cloud) => this.cloud = cloud;

        /// <summary>
        /// A session's provider, as the login dialog hands it to the import dialog's model.
        /// </summary>
        private static IDataProvider Login(int port, string accountId, string sessionToken)
        {
            Environment.SetEnvironmentVariable("BNAC_PROVIDER_HOST", "http://127.0.0.1:" + port);
            var session = new CloudServiceSession(new CloudGenWanProvider(null), new CloudServiceAuthToken(accountId, sessionToken));
            session.DataProvider.SetSession(session);
            return session.DataProvider;
        }

        private IDataProvider Login() => Login(cloud.Port, "acme", "s3ss10n");

        [Fact]
        public void GetAllConfigurations_ListsTheAccountsVirtualWANs()
        {
            List<VirtualWANEntry> wans = Login().GetAllConfigurations();

            Assert.Equal(new[] { "wan-eu", "wan-us" }, wans.Select(w => w.Name));
            VirtualWANEntry eu = wans[0];
            Assert.Equal("Europe WAN", eu.DisplayName);
            Assert.Equal(new[] { "gw-ams", "gw-fra" }, eu.Gateways.Select(g => g.Name));
            Assert.Equal("9f1c2a40-0000-4000-8000-000000000012", eu.Gateways[1].UUid);
            Assert.Equal("Germany West Central", eu.Gateways[1].RegionName);
            Assert.Equal("gw-fra", eu.Sites.Single().GatewayName);
            Assert.Equal(new[] { "10.20.0.0/16", "10.21.0.0/16" }, eu.Sites.Single().IPAddresses);
            Assert.Null(wans[1].Sites);
        }

        [Fact]
        public void GetAllConfigurations_UnknownTokenOrHost_GivesNone()
        {
            Assert.Null(Login(cloud.Port, "acme", "t0ken").GetAllConfigurations());
            Assert.Null(Login(CloudServiceFixture.FreePort(), "acme", "s3ss10n").GetAllConfigurations());
        }

        [Fact]
        public void ClientConfig_ForGatewayAndSite_IsTheirProfile()
        {
            IDataProvider provider = Login();
            VirtualWANEntry eu = provider.GetAllConfigurations()[0];
            GatewayEntry gateway = eu.Gateways[0];
            SiteEntry site = eu.Sites[0];

            VPNProfile fromGateway = provider.CreateVPNProfileFromConfig(provider.GetClientConfigFromGatewayUUid(gateway.UUid), 0, VPNProfileContext.User);
            VPNProfile fromSite = provider.CreateVPNProfileFromConfig(provider.GetClientConfigFromSiteUUid(site.UUid), 0, VPNProfileContext.User);

            Assert.Equal("cgen:West Europe_hub-west_gw-ams", fromGateway.Name);
            Assert.Equal("cgen:Germany West Central_hub-central_site-berlin", fromSite.Name);
            Assert.Equal("gw-fra.germanywestcentral.vpn.example", fromSite.ServerAddress);
        }

        [Fact]
        public void ClientConfig_UnknownUuidOrHost_GivesNoProfile()
        {
            IDataProvider provider = Login();
            string unknownGateway = provider.GetClientConfigFromGatewayUUid("9f1c2a40-0000-4000-8000-000000000099");
            string unreachable = Login(CloudServiceFixture.FreePort(), "acme", "s3ss10n").GetClientConfigFromSiteUUid("9f1c2a40-0000-4000-8000-000000000021");

            Assert.Equal("", unreachable);
            foreach (string config in new[] { unknownGateway, unreachable })
                Assert.Null(provider.CreateVPNProfileFromConfig(config, 0, VPNProfileContext.User));
        }

        [Fact]
        public void CreateVPNProfileFromConfig_NamedAsTheProviderNamesIt_SavedInItsContext()
        {
            IDataProvider provider = Login();
            var store = new VPNProfiles();
            var expected = new Dictionary<string, VPNAuthType> { { "gw-ams", VPNAuthType.X509 }, { "gw-fra", VPNAuthType.SAML }, { "gw-nyc", VPNAuthType.UserPassword } };
            int id = 0;
            foreach (GatewayEntry gateway in provider.GetAllConfigurations().SelectMany(w => w.Gateways))
            {
                VPNProfileContext context = ++id % 2 == 0 ? VPNProfileContext.Machine : VPNProfileContext.User;
                VPNProfile profile = provider.CreateVPNProfileFromConfig(provider.GetClientConfigFromGatewayUUid(gateway.UUid), 0, context);
                profile.ID = id;
                store.SaveProfile(profile);

                VPNProfile saved = store.GetProfileById(context, id);
                Assert.Equal(((CloudGenWanProvider)provider).GetVPNProfileName(gateway.RegionName, gateway.HubName, gateway.Name), saved.Name);
                Assert.Equal(expected[gateway.Name], saved.AuthType);
                Assert.Equal(context, saved.Context);
            }
            Assert.Equal(3, id);
        }
    }
}
