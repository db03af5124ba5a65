using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Common.Tests;
using Microsoft.Win32;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.UI;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using VPNService;
using Xunit;

namespace IPC.Tests
{
    /// <summary>One stand-in and one connection for all tests: PlbClient is a singleton on a fixed port.</summary>
    public sealed class ServiceFixture : IDisposable
    {
        public SystemService Service = new SystemService();
        public readonly ConcurrentQueue<VPNIPCMessage> Received = new ConcurrentQueue<VPNIPCMessage>();
        public readonly ServiceConnection Connection;

        public ServiceFixture()
        {
            Service.Start();
            Connection = new ServiceConnection(VPNIdentities.IdMainApp, Received.Enqueue);
            Connection.Connect();
        }

        public void Dispose()
        {
            Service.Stop();
        }
    }

    public class ServiceConnectionTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture f;

        public ServiceConnectionTests(ServiceFixture fixture)
        {
            f = fixture;
        }

        private bool Unsolicited(int marker)
        {
            return Wait.For(() => f.Received.Any(m => m.Channel == 0 && m.Int32Val == marker), 5);
        }

        [Fact]
        public void Connect_StandInSeesIdentity()
        {
            Assert.True(Wait.For(() => f.Service.HasClient(VPNIdentities.IdMainApp), 5));
        }

        [Fact]
        public void StatusRequest_IsAnsweredOnItsChannel_AndKeepaliveSucceeds()
        {
            f.Service.ConnectState = EVPNConnectState.ConnectstateConnected;
            VPNIPCMessage request = new VPNIPCMessage { Command = VPNCommands.CmdStatus };
            VPNIPCMessage reply = f.Connection.SendMessage(request, 5000);
            Assert.Equal(request.Channel, reply.Channel);
            Assert.Equal((int)EVPNConnectState.ConnectstateConnected, reply.Int32Val);

            reply = f.Connection.SendMessage(new VPNIPCMessage { Command = VPNCommands.CmdKeepalive, Int32Val = 41 }, 5000);
            Assert.Equal(42, reply.Int32Val);
        }

        [Fact]
        public void Unsolicited_MessageSplitOverTwoReads_ReachesCallback()
        {
            string frame = SystemService.Frame(new VPNIPCMessage { Command = VPNCommands.CmdStatus, Int32Val = 1001 });
            lock (f.Service.SendLock)
            {
                f.Service.Broadcast(frame.Substring(0, 3));
                Thread.Sleep(400);
                f.Service.Broadcast(frame.Substring(3));
            }
            Assert.True(Unsolicited(1001));
        }

        [Fact]
        public void Unsolicited_TwoMessagesInOneRead_BothReachCallback()
        {
            f.Service.Broadcast(SystemService.Frame(new VPNIPCMessage { Command = VPNCommands.CmdStatus, Int32Val = 2001 })
                + SystemService.Frame(new VPNIPCMessage { Command = VPNCommands.CmdStatus, Int32Val = 2002 }));
            Assert.True(Unsolicited(2001));
            Assert.True(Unsolicited(2002));
        }

        [Fact]
        public void Unsolicited_MalformedMessage_IsSkipped_AndLaterMessagesReachCallback()
        {
            f.Service.Broadcast("!!!\r\n.\r\n" + SystemService.Frame(new VPNIPCMessage { Command = VPNCommands.CmdStatus, Int32Val = 3001 }));
            Assert.True(Unsolicited(3001));
            f.Service.Broadcast(SystemService.Frame(new VPNIPCMessage { Command = VPNCommands.CmdStatus, Int32Val = 3002 }));
            Assert.True(Unsolicited(3002));
        }

        [Fact]
        public void ServiceRestarted_ConnectionConnectsAgain()
        {
            f.Service.Stop();
            Thread.Sleep(500);
            f.Service = new SystemService();
            f.Service.Start();

            Assert.True(Wait.For(() => f.Service.HasClient(VPNIdentities.IdMainApp), 30));
            Assert.NotNull(f.Connection.SendMessage(new VPNIPCMessage { Command = VPNCommands.CmdStatus }, 5000));
        }

        /// <summary>A User profile in the store for the length of the test.</summary>
        private sealed class StoredProfile : Common.Tests.RegistryTest
        {
            public readonly VPNProfile Profile = new VPNProfile { ID = 9015, Context = VPNProfileContext.User, Name = "Office", ServerAddress = "vpn.example.com", AuthType = VPNAuthType.X509 };

            public StoredProfile()
            {
                new VPNProfiles().SaveProfile(Profile);
            }
        }

        /// <summary>Starts a provider as the apps do, once the service is disconnected; it records each status that it raises.</summary>
        private VPNServiceStatusProvider StartProvider(ConcurrentQueue<IVPNServiceStatus> raised)
        {
            new VPNConnectionHelper(f.Connection).DisconnectFromVPN();
            Assert.True(Wait.For(() => f.Service.ConnectState == EVPNConnectState.ConnectstateDisconnected, 5));
            VPNServiceStatusProvider provider = new VPNServiceStatusProvider();
            provider.StatusChanged += raised.Enqueue;
            provider.Start();
            return provider;
        }

        [Fact]
        public void Status_TellsTheServiceState_AndWhetherItRuns()
        {
            VPNConnectionHelper helper = new VPNConnectionHelper(f.Connection);
            VPNServiceStatusProvider provider = StartProvider(new ConcurrentQueue<IVPNServiceStatus>());
            using (StoredProfile stored = new StoredProfile())
            try
            {
                helper.Connect(stored.Profile);
                Assert.True(Wait.For(() => provider.Status.ConnectState == VPNServiceStatusConnectState.Connected, 10));
                IVPNServiceStatus status = provider.Status;
                Assert.True(status.IsServiceAvailable);
                Assert.Equal(VPNServiceStatusProfileContext.User, status.ProfileContext);
                Assert.Equal(9015, status.ProfileId);
                Assert.Equal("Office", status.ProfileName);
                Assert.Equal("vpn.example.com", status.VPNServerAddress);
                Assert.Equal(VPNServiceStatusProfileAuthType.X509, status.ProfileAuthType);

                f.Service.Stop();
                Assert.True(Wait.For(() => !provider.Status.IsServiceAvailable, 5));
                f.Service = new SystemService();
                f.Service.Start();
                Assert.True(Wait.For(() => provider.Status.IsServiceAvailable, 5));
                Assert.Equal(VPNServiceStatusConnectState.Disconnected, provider.Status.ConnectState);
                Assert.True(Wait.For(() => f.Service.HasClient(VPNIdentities.IdMainApp), 30));
            }
            finally
            {
                provider.Stop();
            }
        }

        [Fact]
        public void ConnectProfile_GoesConnectingThenConnected()
        {
            VPNConnectionHelper helper = new VPNConnectionHelper(f.Connection);
            ConcurrentQueue<IVPNServiceStatus> raised = new ConcurrentQueue<IVPNServiceStatus>();
            VPNServiceStatusProvider provider = StartProvider(raised);
            using (StoredProfile stored = new StoredProfile())
            try
            {
                helper.Connect(stored.Profile);
                Assert.True(Wait.For(() => raised.Any(s => s.ConnectState == VPNServiceStatusConnectState.Connected), 10));
                Assert.Equal(new[] { VPNServiceStatusConnectState.Connecting, VPNServiceStatusConnectState.Connected },
                    raised.Select(s => s.ConnectState).SkipWhile(s => s != VPNServiceStatusConnectState.Connecting).ToArray());
                Assert.Equal("Office", provider.Status.ProfileName);
                Assert.True(helper.IsVPNConnected);
                Assert.Equal(VPNProfileContext.User, helper.LastConnectedVpnProfileContext);
                Assert.Equal("X509", helper.LastConnectedVpnProfileType);
            }
            finally
            {
                provider.Stop();
            }
        }

        [Fact]
        public void Disconnect_GoesDisconnected()
        {
            VPNConnectionHelper helper = new VPNConnectionHelper(f.Connection);
            VPNServiceStatusProvider provider = StartProvider(new ConcurrentQueue<IVPNServiceStatus>());
            using (StoredProfile stored = new StoredProfile())
            try
            {
                helper.Connect(stored.Profile);
                Assert.True(Wait.For(() => provider.Status.ConnectState == VPNServiceStatusConnectState.Connected, 10));
                helper.DisconnectFromVPN();
                Assert.True(Wait.For(() => provider.Status.ConnectState == VPNServiceStatusConnectState.Disconnected, 5));
                Assert.Null(provider.Status.ProfileName);
                Assert.False(helper.IsVPNConnected);
            }
            finally
            {
                provider.Stop();
            }
        }
    }
}
