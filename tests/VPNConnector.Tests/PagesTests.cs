using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Threading;
using Common.Tests;
using GalaSoft.MvvmLight.Ioc;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using Obsavio.NetworkAccessClient.Common.UI;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using VPNConnector.Source;
using VPNService;
using Xunit;

namespace VPNConnector.Tests
{
    /// <summary>
    /// The stand-in service and the connector's link to it as App.initVPNManagerServiceConnection
    /// makes them: the connection as the connector, the connection helper that the pages resolve
    /// from SimpleIoc, and the status provider.
    /// </summary>
    public sealed class ConnectorServiceFixture : IDisposable
    {
        public readonly SystemService Service = new SystemService();
        public readonly ConcurrentQueue<VPNIPCMessage> Pushed = new ConcurrentQueue<VPNIPCMessage>();
        public readonly VPNConnectionHelper Helper;
        public readonly VPNServiceStatusProvider StatusProvider = new VPNServiceStatusProvider();

        public ConnectorServiceFixture()
        {
            Service.Start();
            ServiceConnection connection = new ServiceConnection(VPNIdentities.IdVpnConnector, Pushed.Enqueue);
            connection.Connect();
            Helper = new VPNConnectionHelper(connection);
            SimpleIoc.Default.Unregister<VPNConnectionHelper>();
            SimpleIoc.Default.Register(() => Helper);
            StatusProvider.Start();
        }

        public void Dispose()
        {
            StatusProvider.Stop();
            Service.Stop();
        }
    }

    /// <summary>
    /// The jobs of the connector's pages through what their view models call (the view models
    /// themselves hold WPF types).
    /// </summary>
    [Collection("Registry")]
    public class PagesTests : RegistryTest, IClassFixture<ConnectorServiceFixture>
    {
        private readonly ConnectorServiceFixture f;

        public PagesTests(ConnectorServiceFixture fixture)
        {
            f = fixture;
            f.Helper.DisconnectFromVPN();
            Wait.For(() => f.StatusProvider.Status.ConnectState == VPNServiceStatusConnectState.Disconnected, 5);
        }

        private static VPNProfile SaveProfile(int id, VPNAuthType authType, string userName)
        {
            VPNProfile profile = new VPNProfile { ID = id, Context = VPNProfileContext.User, Name = "Office " + id, ServerAddress = "vpn.example.com:4433", AuthType = authType, Username = userName };
            new VPNProfiles().SaveProfile(profile);
            return profile;
        }

        private static bool Connect(VPNProfile profile, string userName, out string msg)
        {
            SecureString nonAuthFailureLogOnInfo;
            string debugInfo;
            return VPNHelperFunctions.ConnectVPNNoWait(profile.Context, profile.ID, userName, "secret".FromUnsecureString(), null, null, null,
                out msg, out nonAuthFailureLogOnInfo, out debugInfo);
        }

        /// <summary>
        /// The password client as the password page makes it, over the store whose active profile
        /// the connect page chose (kept when the list is read again); activeId is what it sends.
        /// </summary>
        private F51Client PasswordClient(VPNProfile chosen, out int activeId)
        {
            VPNProfileStore store = new VPNProfileStore(new VPNProfileProvider());
            store.InitActiveProfile();
            store.SetActiveProfile(store.Profiles.Single(p => p.Context == chosen.Context && p.Id == chosen.ID));
            store.InitActiveProfile();
            activeId = store.GetActiveProfileId();
            F51Client client = new F51Client();
            client.LoadConfigFile(store);
            return client;
        }

        [Fact]
        public void Connect_StatusGoesConnectingThenConnected()
        {
            VPNProfile profile = SaveProfile(9201, VPNAuthType.UserPassword, "alice");
            ConcurrentQueue<IVPNServiceStatus> seen = new ConcurrentQueue<IVPNServiceStatus>();
            Action<IVPNServiceStatus> onChange = seen.Enqueue;
            f.StatusProvider.StatusChanged += onChange;
            try
            {
                string msg;
                Assert.True(Connect(profile, "alice", out msg));
                Assert.True(Wait.For(() => f.StatusProvider.Status.ConnectState == VPNServiceStatusConnectState.Connected, 10));
                Assert.Contains(seen, s => s.ConnectState == VPNServiceStatusConnectState.Connecting);
                Assert.Equal("Office 9201", f.StatusProvider.Status.ProfileName);
            }
            finally
            {
                f.StatusProvider.StatusChanged -= onChange;
            }
        }

        [Fact]
        public void Connect_EmptyUserName_RefusedOnlyWhereTheProfileNeedsOne()
        {
            string msg;
            Assert.False(Connect(SaveProfile(9202, VPNAuthType.UserPassword, null), " ", out msg));
            Assert.Equal(Resources.CredentialsRequired, msg);
            Assert.False(Wait.For(() => f.StatusProvider.Status.ConnectState != VPNServiceStatusConnectState.Disconnected, 1));

            Assert.True(Connect(SaveProfile(9204, VPNAuthType.X509, null), null, out msg));
            Assert.True(Wait.For(() => f.StatusProvider.Status.ConnectState == VPNServiceStatusConnectState.Connected, 10));
        }

        [Fact]
        public void Connect_ProfileNotInTheStore_IsRefused()
        {
            string msg;
            Assert.False(Connect(new VPNProfile { ID = 9205, Context = VPNProfileContext.User }, "alice", out msg));
            Assert.Equal(Resources.InvalidVPNProfileStoreErrorMessage, msg);
        }

        [Fact]
        public void StatusPage_ConnectWaitsForTheConnection_ThenDisconnects()
        {
            VPNProfile profile = SaveProfile(9206, VPNAuthType.X509, null);
            SecureString nonAuthFailureLogOnInfo;
            string msg, debugInfo;
            Assert.True(VPNHelperFunctions.ConnectVPNWait(profile.Context, profile.ID, null, null, null, null, null, true, 100,
                out msg, out nonAuthFailureLogOnInfo, out debugInfo));

            f.Helper.DisconnectFromVPN();
            Assert.True(Wait.For(() => f.StatusProvider.Status.ConnectState == VPNServiceStatusConnectState.Disconnected, 10));
        }

        [Fact]
        public void PasswordChange_RightOldPassword_ChangesIt()
        {
            // The machine's profile is listed first; the password page changes the chosen one's.
            new VPNProfiles().SaveProfile(new VPNProfile { ID = 9211, Context = VPNProfileContext.Machine, Name = "Office 9211", AuthType = VPNAuthType.UserPassword, Username = "mallory" });
            VPNProfile profile = SaveProfile(9207, VPNAuthType.UserPassword, "carol");
            f.Service.SetPassword("carol", "old-secret");
            int id;
            F51Client client = PasswordClient(profile, out id);

            Assert.Equal(PasswordChangeResult.Success, client.ChangePassword(id, "old-secret".FromUnsecureString(), "new-secret".FromUnsecureString(), "new-secret".FromUnsecureString()));
        }

        [Fact]
        public void PasswordChange_WrongOldOrMismatchingNew_IsRefused()
        {
            VPNProfile profile = SaveProfile(9208, VPNAuthType.UserPassword, "dave");
            f.Service.SetPassword("dave", "old-secret");
            int id;
            F51Client client = PasswordClient(profile, out id);

            Assert.Equal(PasswordChangeResult.Failed, client.ChangePassword(id, "wrong".FromUnsecureString(), "new-secret".FromUnsecureString(), "new-secret".FromUnsecureString()));
            Assert.Equal(PasswordChangeResult.PasswordsDoNotMatch, client.ChangePassword(id, "old-secret".FromUnsecureString(), "new-secret".FromUnsecureString(), "new-secreT".FromUnsecureString()));
            Assert.Equal(PasswordChangeResult.Failed, client.ChangePassword(9299, "old-secret".FromUnsecureString(), "new-secret".FromUnsecureString(), "new-secret".FromUnsecureString()));
        }

        [Fact]
        public void ConnectionDetails_OfTheConnectedProfile()
        {
            Assert.Null(f.Helper.GetConnectionStatus());

            string msg;
            Assert.True(Connect(SaveProfile(9209, VPNAuthType.UserPassword, "erin"), "erin", out msg));
            Assert.True(Wait.For(() => f.StatusProvider.Status.ConnectState == VPNServiceStatusConnectState.Connected, 10));

            VPNConnectionStatusMessage details = f.Helper.GetConnectionStatus();
            Assert.Equal("Office 9209", details.ProfileName);
            Assert.Equal("vpn.example.com", details.VpnServerIp);
            Assert.Equal(4433u, details.VpnServerPort);
            Assert.Equal("erin", details.UserName);
            Assert.Equal("UserPassword", details.AuthType);
            Assert.Single(details.ClientIp);
        }

        [Fact]
        public void MessageOfTheDay_PushedNow_AndAfterTheNextConnect()
        {
            f.Service.SetMessageOfTheDay("Maintenance at 22:00");
            Assert.True(Wait.For(() => f.Pushed.Any(m => m.Command == VPNCommands.CmdMotd && m.StringVal == "Maintenance at 22:00"), 5));

            string msg;
            Assert.True(Connect(SaveProfile(9210, VPNAuthType.X509, null), null, out msg));
            Assert.True(Wait.For(() => f.Pushed.Any(m => m.Command == VPNCommands.CmdMotd2 && m.StringVal == "Maintenance at 22:00"), 10));
            f.Service.SetMessageOfTheDay("");
        }
    }
}
