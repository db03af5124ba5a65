using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Common.Tests;
using GalaSoft.MvvmLight.Messaging;
using MainApp.Common.Helpers;
using MainApp.Messages;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.UI;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Xunit;
using Message = MainApp.Helpers.MessageBuilder.Message;

namespace MainApp.Tests
{
    /// <summary>
    /// The VPN tab's jobs through the helpers, providers and service calls that its view model
    /// makes (the view model itself holds WPF types), with the providers that MainViewModel hands
    /// on through ClientMessaging. Each test leaves the client's registry keys as it found them
    /// (RegistryTest).
    /// </summary>
    [Collection("MainApp")]
    public class VpnTabTests : RegistryTest
    {
        private readonly ServiceFixture f;
        private readonly VPNProfileProvider profiles = new VPNProfileProvider();

        public VpnTabTests(ServiceFixture fixture)
        {
            f = fixture;
            ClientMessaging.VpnProfileProvider = profiles;
            ClientMessaging.ConnectionHelper = new VPNConnectionHelper(f.Connection);
        }

        private VPNProfileModel Store(VPNProfileContext context, string name, string server)
        {
            var model = new VPNProfileModel(context) { Description = name };
            model.VPNProfileConfig.ServerAddress = server;
            profiles.CreateProfile(model);
            return model;
        }

        [Fact]
        public void ProfileList_HoldsBothContexts_AndTheFilterNarrowsItByNameOrServer()
        {
            Store(VPNProfileContext.Machine, "Head office", "vpn.example.com");
            Store(VPNProfileContext.User, "Home", "home.example.net");
            var listed = ClientMessaging.VpnProfileProvider.GetAllProfiles().ToList();
            var filter = new FilterHelper();
            Func<string, string[]> shown = text => listed.Where(p => filter.IsMatchingFilter(p.VPNProfileConfig, text)).Select(p => p.Description).ToArray();

            Assert.Equal(new[] { "Head office", "Home" }, shown(""));
            Assert.Equal(new[] { "Head office" }, shown("OFFICE"));
            Assert.Equal(new[] { "Home" }, shown(" example.net"));
            Assert.Empty(shown("branch"));
        }

        [Fact]
        public void EditProperties_StoresTheDialogsTimeoutsAndRetries()
        {
            VPNProfileModel model = Store(VPNProfileContext.User, "Home", "home.example.net");

            LocalConfiguration.SaveVPNProfileProperties(model, new Message { KeepAliveTimeout = 30, ConnectTimeout = 20, RetryTimeout = 10, AccessControlTimeout = 60, MaxRetryAttempts = 3 });

            VPNProfile stored = new VPNProfiles().GetProfileById(VPNProfileContext.User, model.Id);
            Assert.Equal(new[] { 30, 20, 10, 60, 3 }, new[] { stored.KeepAliveTimeout, stored.ConnectTimeout, stored.RetryTimeout, stored.AccessControlTimeout, stored.MaxRetryAttempts });
            Assert.Equal("Home", stored.Name);
        }

        [Fact]
        public void ExportThenImport_StoresACopyWithoutTheCertificate_InTheAllowedContext()
        {
            VPNProfileModel model = Store(VPNProfileContext.Machine, "Head office", "vpn.example.com");
            model.VPNProfileConfig.CertificateThumbprint = "AB12";
            string file = Path.GetTempFileName();
            try
            {
                model.VPNProfileConfig.SetCertificate(null);
                LocalConfiguration.ExportVPNProfile(model, file);
                VPNProfileModel imported = LocalConfiguration.ImportVPNProfile(file);
                LocalConfiguration.InsertVPNProfile(imported);

                Assert.Equal(VPNProfileContext.Machine, imported.Context);
                Assert.NotEqual(model.Id, imported.Id);
                VPNProfile stored = new VPNProfiles().GetProfileById(VPNProfileContext.Machine, imported.Id);
                Assert.Equal("Head office", stored.Name);
                Assert.Equal("vpn.example.com", stored.ServerAddress);
                Assert.Equal("", stored.CertificateThumbprint);

                File.WriteAllText(file, "not a profile");
                Assert.Throws<InvalidOperationException>(() => LocalConfiguration.ImportVPNProfile(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Shortcuts_NameEachProfileByItsStringId_WhichGivesTheSignedIdToConnect()
        {
            VPNProfileModel machine = Store(VPNProfileContext.Machine, "Head office", "vpn.example.com");
            VPNProfileModel user = Store(VPNProfileContext.User, "Home", "home.example.net");

            string iconDir = ShortCutHelpers.CreateIcons(new[] { machine, user });
            try
            {
                string[] stringIds = Directory.GetFiles(iconDir, "*.ico").Select(icon => Path.GetFileNameWithoutExtension(icon).Replace('.', ':')).OrderBy(id => id).ToArray();
                Assert.Equal(new[] { "Machine:" + machine.Id, "User:" + user.Id }, stringIds);
                Assert.Equal(new[] { -machine.Id, user.Id }, stringIds.Select(LocalConfiguration.GetSignedProfileId));
                Assert.Equal(0, LocalConfiguration.GetSignedProfileId("Machine:999"));
            }
            finally
            {
                Directory.Delete(iconDir, true);
            }
        }

        [Fact]
        public void ConnectById_FindsTheProfileOfTheSignedId_AndTheStatusNamesIt()
        {
            Store(VPNProfileContext.User, "Home", "home.example.net");
            VPNProfileModel machine = Store(VPNProfileContext.Machine, "Head office", "vpn.example.com");
            var status = new VPNServiceStatusProvider();
            status.Start();
            try
            {
                var found = LocalConfiguration.GetVPNProfiles().First(p => p.Item2 == -machine.Id);
                VPNProfileModel model = LocalConfiguration.ConstructVPNProfileModelFromConfiguration(found.Item3, found.Item1);
                Assert.True(model.VPNProfileConfig.Configuration.DefaultSettings.HasValue);
                Assert.False(ClientMessaging.ConnectionHelper.IsVPNConnected);

                ClientMessaging.ConnectionHelper.Connect(model.VPNProfileConfig);
                Assert.True(Wait.For(() => status.Status.ConnectState == VPNServiceStatusConnectState.Connected, 10));
                Assert.Equal("Head office", status.Status.ProfileName);
                Assert.Equal(VPNServiceStatusProfileContext.Machine, status.Status.ProfileContext);
            }
            finally
            {
                ClientMessaging.ConnectionHelper.DisconnectFromVPN();
                status.Stop();
            }
        }

        [Fact]
        public void TabListeners_HearTheirMessages_AfterAGarbageCollection()
        {
            var tab = new Listener();
            Attach(tab);
            GC.Collect();
            GC.WaitForPendingFinalizers();

            ClientMessaging.SendMessage(new ProfilesLoaded());
            ClientMessaging.SendMessage(new ConnectToProfileById { Id = -4 });
            Messenger.Default.Unregister(tab);
            Assert.Equal(new object[] { "loaded", -4 }, tab.Heard);
        }

        // Attached as TabVPNViewModel attaches its own, outside the test's frame.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Attach(Listener tab)
        {
            ClientMessaging.AttachListener<ProfilesLoaded>(tab, tab.Loaded);
            ClientMessaging.AttachListener<ConnectToProfileById>(tab, tab.ConnectById);
        }

        private class Listener
        {
            public readonly List<object> Heard = new List<object>();
            public void Loaded() => Heard.Add("loaded");
            public void ConnectById(int id) => Heard.Add(id);
        }
    }
}
