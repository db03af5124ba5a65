using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Common.Tests;
using GalaSoft.MvvmLight.Messaging;
using MainApp;
using MainApp.RestAPI.ServiceIPList;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using VPNService;
using Xunit;

namespace MainApp.Tests
{
    /// <summary>
    /// The stand-in service and the app's connection to it (PlbClient is one per process, on a
    /// fixed port), made as App.Main makes it.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public readonly SystemService Service = new SystemService();
        public readonly ServiceConnection Connection;

        public ServiceFixture()
        {
            Service.Start();
            Connection = new ServiceConnection(VPNIdentities.IdMainApp, IPCCommandHandler.OnDataReceived);
            Connection.Connect();
        }

        public void Dispose()
        {
            Service.Stop();
        }
    }

    [CollectionDefinition("MainApp", DisableParallelization = true)]
    public class MainAppCollection : ICollectionFixture<ServiceFixture>
    {
    }

    /// <summary>
    /// Each test leaves the client's registry keys (HKLM and HKCU) as it found them (RegistryTest).
    /// </summary>
    [Collection("MainApp")]
    public class MainAppTests : RegistryTest
    {
        private readonly ServiceFixture f;

        public MainAppTests(ServiceFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void ImportVpnProfile_StoresTheFilesProfileInTheContext_AndRefusesAFileWithoutOne()
        {
            string file = Path.GetTempFileName();
            try
            {
                using (FileStream stream = File.Create(file))
                    new XmlSerializer(typeof(VPNProfile)).Serialize(stream, new VPNProfile { ID = 77, Context = VPNProfileContext.Machine, Name = "Office", ServerAddress = "vpn.example.com" });

                VPNProfileModel imported = VPNProfileImportExport.ImportProfileFromFile(file, VPNProfileContext.User);

                VPNProfile stored = new VPNProfiles().GetProfileById(VPNProfileContext.User, imported.Id);
                Assert.Equal("Office", stored.Name);
                Assert.Equal("vpn.example.com", stored.ServerAddress);
                Assert.Null(new VPNProfiles().GetProfileById(VPNProfileContext.Machine, 77));

                File.WriteAllText(file, "not a profile");
                Assert.Null(VPNProfileImportExport.ImportProfileFromFile(file, VPNProfileContext.User));
                Assert.Single(new VPNProfiles().GetAllProfiles(VPNProfileContext.User));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void MasterPassword_IsAskedForOnlyWhenSet_AndOnlyTheRightOneOpens()
        {
            var helper = new SecurityHelper(f.Connection);
            try
            {
                f.Service.MasterPassword = null;
                Assert.False(helper.IsMasterPasswordConfigured());

                f.Service.MasterPassword = "s3cret";
                Assert.True(helper.IsMasterPasswordConfigured());
                Assert.False(helper.ValidateClientPassword("wrong"));
                Assert.True(helper.ValidateClientPassword("s3cret"));
            }
            finally
            {
                f.Service.MasterPassword = null;
            }
        }

        [Fact]
        public void HealthSection_ServiceAddressList_ReplacesTheStoredOneInOrder_LeavingBlanksOut()
        {
            ServiceIPListRequest.SaveCustomIPListLocal(new[] { "10.0.0.1", " ", "10.0.0.2 " });
            Assert.Equal(new[] { "10.0.0.1", "10.0.0.2" }, ServiceIPListRequest.GetCustomIPListLocal().Select(a => a.Address));

            ServiceIPListRequest.SaveCustomIPListLocal(new[] { "10.0.0.3", "10.0.0.1" });
            Assert.Equal(new[] { "10.0.0.3", "10.0.0.1" }, ServiceIPListRequest.GetCustomIPListLocal().Select(a => a.Address));
        }

        [Fact]
        public void HealthSection_DHCPList_ComesFromTheServiceAndIsClearedThroughIt()
        {
            f.Service.PolicyServersFromDHCP = "10.1.1.1;10.1.1.2";
            Assert.Equal("10.1.1.1;10.1.1.2", ServiceIPListRequest.GetDHCPIPList(f.Connection));

            Assert.True(ServiceIPListRequest.ClearDHCPIPList(f.Connection));
            Assert.Equal("", f.Service.PolicyServersFromDHCP);
            Assert.Equal("", ServiceIPListRequest.GetDHCPIPList(f.Connection));
        }

        [Fact]
        public void ServiceMessages_UnsolicitedOnesReachTheApp_RepliesAndKeepalivesDoNot()
        {
            var received = new ConcurrentQueue<VPNIPCMessage>();
            object recipient = new object();
            Messenger.Default.Register<VPNIPCMessage>(recipient, received.Enqueue);
            try
            {
                Assert.NotNull(f.Connection.SendMessage(new VPNIPCMessage { Command = VPNCommands.CmdStatus }, 5000));
                Assert.NotNull(f.Connection.SendMessage(new VPNIPCMessage { Command = VPNCommands.CmdKeepalive, Int32Val = 1 }, 5000));
                f.Service.Broadcast(SystemService.Frame(new VPNIPCMessage { Command = VPNCommands.CmdKeepalive, Int32Val = 7 }));
                f.Service.Broadcast(SystemService.Frame(new VPNIPCMessage { Command = VPNCommands.CmdStatus, Int32Val = (int)EVPNConnectState.ConnectstateConnecting }));

                Assert.True(Wait.For(() => received.Any(), 5));
                Thread.Sleep(200);
                VPNIPCMessage message = Assert.Single(received);
                Assert.Equal(VPNCommands.CmdStatus, message.Command);
                Assert.Equal((int)EVPNConnectState.ConnectstateConnecting, message.Int32Val);
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }
        }
    }
}
