using System;
using System.Collections.Generic;
using System.Linq;
using Common.Tests;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Obsavio.NetworkAccessClient.Common.WebApi;
using Xunit;

namespace UI.Tests
{
    [Collection("Registry")]
    public class CloudTests : RegistryTest, IClassFixture<CloudServiceFixture>
    {
        private const string AmsGateway = "9f1c2a40-0000-4000-8000-000000000011";
        private const string BerlinSite = "9f1c2a40-0000-4000-8000-000000000021";

        /// <summary>
        /// The sign-in's provider asks the stand-in.
        /// </summary>
        public CloudTests(CloudServiceFixture cloud)
        {
            Environment.SetEnvironmentVariable("BNAC_PROVIDER_HOST", "http://127.0.0.1:" + cloud.Port);
        }

        /// <summary>
        /// The sign-in as the dialog does it: the page's cookies are handed to the model.
        /// </summary>
        private static CloudServiceLoginDialogModel SignIn(params string[] cookies)
        {
            var login = new CloudServiceLoginDialogModel();
            login.ProcessCookies(cookies.ToList());
            return login;
        }

        [Fact]
        public void SignIn_CookiesGiveTheSessionOnTheCloudProvider()
        {
            CloudServiceLoginDialogModel login = SignIn("lang=en;", "vpnauth_name=acme;", "vpnauth=v%3d2%26refreshToken%3ds3ss10n%26exp%3d1;");
            Assert.True(login.IsCookiesValid());
            Assert.Equal("acme", login.Session.GetAccountId());
            Assert.Equal("s3ss10n", login.Session.GetSessionToken());
            Assert.Equal(new[] { "wan-eu", "wan-us" }, login.Session.DataProvider.GetAllConfigurations().Select(w => w.Name));

            login.EndBrowserSession();
            Assert.Null(login.Session);
        }

        [Fact]
        public void SignIn_WithoutAccountOrToken_IsNotValid()
        {
            Assert.False(SignIn("vpnauth=v%3d2%26refreshToken%3ds3ss10n").IsCookiesValid());
            Assert.False(SignIn("vpnauth_name=acme", "refreshToken%3dat-start").IsCookiesValid());

            CloudServiceLoginDialogModel login = SignIn("vpnauth_name=acme", "a%3d1%26refreshToken%3dt");
            login.ResetCookies();
            Assert.False(login.IsCookiesValid());
            Assert.Null(login.Session);

            login.ProcessCookies(new Uri("https://portal.example/my-org/virtual-wan/gateways?vpnauth_name=acme&refreshToken=s3ss10n"));
            Assert.True(login.IsCookiesValid());
        }

        [Fact]
        public void Import_ListsWANsAndStoresTheChosenGatewaysAndSites()
        {
            CloudServiceLoginDialogModel login = SignIn("vpnauth_name=acme", "vpnauth=v%3d2%26refreshToken%3ds3ss10n");
            Assert.True(login.IsCookiesValid());
            var import = new VPNProfileCloudServiceImportDialogModel(login.Session);

            VirtualWANEntryModel eu = import.GetVirtualWANList().First();
            Assert.Equal(new[] { "gw-ams", "gw-fra" }, import.GetGatewayList(eu).Select(g => g.Name));
            Assert.Equal("10.20.0.0/16, 10.21.0.0/16", import.GetSiteList(eu).Single().IPAddresses);
            Assert.Empty(import.GetSiteList(import.GetVirtualWANList().Last()));

            Assert.Null(import.GetProfileFromCGWUUid(CGWProfileType.Gateway, AmsGateway, VPNProfileContext.User));
            VPNProfile gateway = import.ImportProfileFromConfig(CGWProfileType.Gateway, AmsGateway, 0, VPNProfileContext.User);
            VPNProfile site = import.ImportProfileFromConfig(CGWProfileType.Site, BerlinSite, 0, VPNProfileContext.User);
            Assert.Equal(VPNAuthType.SAML, site.AuthType);
            Assert.Equal(Tuple.Create(1, gateway.Name), import.GetProfileFromCGWUUid(CGWProfileType.Gateway, AmsGateway, VPNProfileContext.User));

            // A second import replaces the stored profile, under its ID.
            Assert.Equal(1, import.ImportProfileFromConfig(CGWProfileType.Gateway, AmsGateway, 0, VPNProfileContext.User).ID);
            Assert.Equal(new[] { 1, 2 }, new VPNProfiles().GetAllProfiles(VPNProfileContext.User).Select(p => p.ID));
            Assert.Empty(new VPNProfiles().GetAllProfiles(VPNProfileContext.Machine));
            Assert.Null(import.ImportProfileFromConfig(CGWProfileType.Site, AmsGateway, 0, VPNProfileContext.Machine));
        }
    }
}
