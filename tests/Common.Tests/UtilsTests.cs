using System;
using System.Net;
using System.Runtime.InteropServices;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using Xunit;
using OSPlatform = Obsavio.NetworkAccessClient.Common.Config.Utils.OSPlatform;

namespace Common.Tests
{
    public class UtilsTests
    {
        [Theory]
        [InlineData("192.168.10.77/20", "192.168.0.0")]
        [InlineData("10.1.2.3/8", "10.0.0.0")]
        [InlineData("172.16.5.9/32", "172.16.5.9")]
        [InlineData("172.16.5.9/0", "0.0.0.0")]
        public void ParseCIDRNetworkAddress_ClearsHostBits(string cidr, string network)
        {
            Assert.Equal(network, IPUtils.ParseCIDRNetworkAddress(cidr));
        }

        [Fact]
        public void ParseCIDRNetworkAddress_RefusesBadPrefixAndMixedFamilies()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => IPUtils.ParseCIDRNetworkAddress("10.0.0.1/33"));
            Assert.Throws<ArgumentException>(() => IPUtils.GenerateNetworkAddress(IPAddress.Parse("fe80::1"), IPUtils.GenerateNetmask(24)));
        }

        [Fact]
        public void SecureString_RoundTripsAndIsEmpty()
        {
            Assert.Equal("pa$$ wörd", "pa$$ wörd".FromUnsecureString().ToUnsecureString());
            Assert.True(((System.Security.SecureString)null).IsEmpty());
            Assert.True("".FromUnsecureString().IsEmpty());
            Assert.False("x".FromUnsecureString().IsEmpty());
        }

        [Fact]
        public void GetOSPlatform_FollowsTheMachineArchitecture()
        {
            OSPlatform expected = RuntimeInformation.OSArchitecture == Architecture.X64 ? OSPlatform.AMD64
                : RuntimeInformation.OSArchitecture == Architecture.Arm64 ? OSPlatform.ARM64 : OSPlatform.x86;
            Assert.Equal(expected, OSUtils.GetOSPlatform());
            // Not Windows here: no version or type can be read.
            Assert.Equal(OSVersion.Unknown, OSUtils.GetOSVersion());
            Assert.Equal(OSType.Unknown, OSUtils.GetOSType());
        }

        [Fact]
        public void Resources_ReturnTheUsedStrings()
        {
            Assert.Equal("Obsavio Network Access Client", Resources.ProgramTitle);
            Assert.Equal("Obsavio Network Access Client - Administrator", Resources.ProgramTitleAdministrator);
            Assert.Equal("The application is already running.", Resources.InstanceAlreadyRunningErrorMessage);
            Assert.Equal("Obsavio VPN Connector", Resources.VPNConnectorWindowTitle);
        }
    }

    [Collection("Registry")]
    public class NACUtilsTests : RegistryTest
    {
        private const string NacKey = @"Software\Obsavio\ObsavioNAC";

        [Fact]
        public void InstallationDirectory_ComesFromTheRegistryOrFails()
        {
            Assert.Null(NACUtils.GetInstallationDirectory());
            Assert.Throws<MissingFieldException>(() => NACUtils.GetInstallationDirectory(true));
            Assert.False(NACUtils.IsSPACComponentInstalled());

            SetValue(NacKey, "InstallationDirectory", "/opt/nac/");
            Assert.Equal("/opt/nac/", NACUtils.GetInstallationDirectory(true));
            Assert.True(NACUtils.IsSPACComponentInstalled());
        }

        [Fact]
        public void HealthAgentService_IsEnabledOnlyByItsDword()
        {
            Assert.False(NACUtils.IsHealthAgentServiceEnabled());
            SetValue(NacKey, "ServiceEnabled", 1);
            Assert.True(NACUtils.IsHealthAgentServiceEnabled());
            SetValue(NacKey, "ServiceEnabled", 0);
            Assert.False(NACUtils.IsHealthAgentServiceEnabled());
        }
    }
}
