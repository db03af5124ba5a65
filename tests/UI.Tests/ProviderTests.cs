using System;
using System.Linq;
using System.Threading;
using Common.Tests;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Xunit;

namespace UI.Tests
{
    [Collection("Registry")]
    public class VPNProfileProviderTests : RegistryTest
    {
        private static VPNProfileModel Profile(VPNProfileContext context, string name) =>
            new VPNProfileModel(context) { Description = name };

        [Fact]
        public void Profiles_SavedListedAndRemovedPerContext()
        {
            var provider = new VPNProfileProvider();
            Assert.Equal(1, provider.SaveProfile(Profile(VPNProfileContext.Machine, "office")));
            Assert.Equal(2, provider.SaveProfile(Profile(VPNProfileContext.Machine, "lab")));
            Assert.Equal(1, provider.CreateProfile(Profile(VPNProfileContext.User, "home")));

            Assert.Equal(new[] { "office", "lab", "home" }, provider.GetAllProfiles().Select(p => p.Description));
            Assert.Equal(new[] { "home" }, new VPNProfileProvider(VPNProfileSearchFilter.User).GetAllProfiles().Select(p => p.Description));
            Assert.Equal(Tuple.Create(VPNProfileContext.Machine, 2, "lab"), provider.GetAllProfileDescriptions(VPNProfileContext.Machine).Last());

            Assert.True(provider.RemoveProfile(VPNProfileContext.User, 1, VPNProfileDeleteMode.DeleteCredentials));
            Assert.False(provider.RemoveProfile(VPNProfileContext.User, 1, VPNProfileDeleteMode.KeepCredentials));
            Assert.True(provider.ProfileExists(VPNProfileContext.Machine, 1));
            Assert.Empty(provider.GetAllProfiles(VPNProfileContext.User));

            Assert.True(provider.RemoveProfile(provider.GetProfileById(VPNProfileContext.Machine, 1), VPNProfileDeleteMode.KeepCredentials));
            Assert.Equal(3, provider.CreateProfile(Profile(VPNProfileContext.Machine, "new")));
        }

        [Fact]
        public void SaveProfile_KeepsEditsAndDefaultMark_CloneIsSeparate()
        {
            var provider = new VPNProfileProvider();
            var model = Profile(VPNProfileContext.Machine, "office");
            model.IsDefault = true;
            int id = provider.SaveProfile(model);

            VPNProfileModel stored = provider.GetProfileById(VPNProfileContext.Machine, id);
            Assert.True(stored.IsDefault);
            var copy = (VPNProfileModel)stored.Clone();
            copy.Description = "renamed";
            copy.IsDefault = false;
            Assert.Equal(id, provider.SaveProfile(copy));

            Assert.Equal("office", stored.Description);
            Assert.True(stored.IsDefault);
            VPNProfileModel read = provider.GetProfileById(VPNProfileContext.Machine, id);
            Assert.Equal("renamed", read.Description);
            Assert.False(read.IsDefault);
            Assert.Single(provider.GetAllProfiles());
        }

        [Fact]
        public void StringIds_NameAStoredProfileOfTheirContext()
        {
            var provider = new VPNProfileProvider();
            provider.SaveProfile(Profile(VPNProfileContext.Machine, "office"));
            provider.SaveProfile(Profile(VPNProfileContext.User, "home"));

            Assert.Equal(Tuple.Create(VPNProfileContext.User, 1), provider.GetVPNProfileFromStringId("user:1"));
            Assert.Equal(Tuple.Create(VPNProfileContext.Machine, 1), provider.GetVPNProfileFromStringId("Machine:1"));
            Assert.Null(provider.GetVPNProfileFromStringId("Machine:2"));
            Assert.Null(provider.GetVPNProfileFromStringId("5:1"));
            Assert.Null(provider.GetVPNProfileFromStringId("1"));
            Assert.Null(new VPNProfileProvider(VPNProfileSearchFilter.Machine).GetVPNProfileFromStringId("user:1"));
        }

        [Fact]
        public void UserContextProfiles_FollowTheVPNSetting()
        {
            var settingsProvider = new VPNSettingsProvider();
            Assert.False(new VPNProfileProvider().IsUserContextProfilesEnabled());
            VPNSettingsModel settings = settingsProvider.GetSettings();
            settings.AllowUserContextProfiles = true;
            Assert.True(settingsProvider.SaveSettings(settings));
            Assert.True(new VPNProfileProvider().IsUserContextProfilesEnabled());
        }

        [Fact]
        public void ExternalMonitoring_CallsBackOnAProfileSavedElsewhere()
        {
            using (var changed = new ManualResetEventSlim())
            {
                var provider = new VPNProfileProvider(VPNProfileSearchFilter.All, changed.Set);
                provider.StartExternalMonitoring();
                try
                {
                    new VPNProfiles().SaveProfile(new VPNProfile { ID = 4, Context = VPNProfileContext.User, Name = "elsewhere" });
                    Assert.True(changed.Wait(TimeSpan.FromSeconds(10)));
                }
                finally
                {
                    provider.StopExternalMonitoring();
                }
            }
        }
    }
}
