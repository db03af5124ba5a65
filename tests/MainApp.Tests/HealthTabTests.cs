using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Tests;
using MainApp.Constants.Health;
using MainApp.Models;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.UI.Commands;
using VPNService;
using Xunit;

namespace MainApp.Tests
{
    /// <summary>
    /// The Health tab's jobs through HealthDataProvider, as TabHealthViewModel calls it (its
    /// class holds WPF types, so it is not loaded here).
    /// </summary>
    [Collection("MainApp")]
    public class HealthTabTests : IDisposable
    {
        private readonly ServiceFixture f;
        private readonly HealthDataProvider provider;
        private readonly string healthFile = Path.GetTempFileName();

        public HealthTabTests(ServiceFixture fixture)
        {
            f = fixture;
            provider = new HealthDataProvider(f.Connection);
        }

        public void Dispose()
        {
            File.Delete(healthFile);
        }

        private void GiveHealth(params string[] lines)
        {
            File.WriteAllLines(healthFile, lines);
            f.Service.Health.Load(healthFile);
        }

        [Fact]
        public async Task Refresh_ShowsBoxesFromServiceHealthStateAndVpnState()
        {
            ulong actions = MonitorState.WscActions.HEALTH_ACTION_WSC_FW_ENABLE_MANUAL | MonitorState.HealthActions.HEALTH_ACTION_HEALTH_REGISTRY_REPAIR;
            GiveHealth("state=HealthstateFail", "actions=" + actions);
            f.Service.ConnectState = EVPNConnectState.ConnectstateConnected;

            HealthModel model = await provider.UpdatePostureInformationFromDSProxy();

            Assert.Equal(PostureResult.Fail, model.OverallResult);
            Assert.Equal("Unhealthy", model.StatusText);
            Assert.Equal(MonitorState.FAIL, model.StatusIndicator);
            Assert.Equal("Disabled", model.FirewallText);
            Assert.Equal("Turn on the Windows firewall", model.FirewallActionText);
            Assert.Equal("Not Secure", model.RegistryCheckText);
            Assert.Equal("Enabled", model.UACText);
            Assert.Equal("", model.UACActionText);
            Assert.Equal("Enabled", model.OverVPNText);
            // each box is a source; each box's action, the security center's own included, is a
            // firewall action and so enforced (critical)
            Assert.Equal(2, model.SourceResults.Count(s => s.Source.Result == Result.Fail));
            Assert.All(model.SourceResults, s => Assert.Equal(ResultMode.Critical, s.Source.RequiredMode));

            f.Service.ConnectState = EVPNConnectState.ConnectstateConnecting;
            Assert.Equal("Disabled", (await provider.UpdatePostureInformationFromDSProxy()).OverVPNText);
            f.Service.ConnectState = EVPNConnectState.ConnectstateDisconnected;
        }

        [Fact]
        public async Task ValidateNow_ServiceEvaluatesAgain_BoxesFollow_ButtonEnabledAgain()
        {
            GiveHealth("state=HealthstateOk", "actions=0");
            File.WriteAllLines(healthFile, new[] { "state=HealthstateUntrusted", "actions=" + MonitorState.WscActions.HEALTH_ACTION_WSC_AV_ENABLE_MANUAL });
            Assert.Equal("Healthy", (await provider.UpdatePostureInformationFromDSProxy()).StatusText);

            HealthModel model = null;
            TaskCompletionSource<bool> release = new TaskCompletionSource<bool>();
            AsyncCommand validate = new AsyncCommand(async () =>
            {
                await release.Task;
                model = await provider.GetPostureInformationFromDSProxyAsync();
            });
            Task running = validate.ExecuteAsync(null);
            Assert.False(validate.CanExecute(null));
            release.SetResult(true);
            await running;

            Assert.True(validate.CanExecute(null));
            Assert.Equal("Untrusted", model.StatusText);
            Assert.Equal(MonitorState.WARNING, model.StatusIndicator);
            Assert.Equal("Turn on virus protection", model.VirusProtectionActionText);
        }

        [Fact]
        public async Task Dialogs_ShowAccessControlInformationAndRulesetsFromService()
        {
            GiveHealth("state=HealthstateOk", "isolation=IsolationstateInprobation", "origin=ClientoriginVpn",
                "hostname=PC01", "username=EXAMPLE\\alice", "sid=S-1-5-21-1-2-3-1001", "rule=Probation for VPN");
            f.Service.Health.SetRuleset(VPNCommands.CmdFwGetRulesetPolsrv, "allow tcp any 443");
            f.Service.Health.SetRuleset(VPNCommands.CmdFwGetRulesetPolsrvQuarantine, "block any");

            HealthModel model = await provider.UpdatePostureInformationFromDSProxy();

            Assert.Equal(AccControlResult.Probation, model.AccControlResult);
            Assert.Equal("In probation", model.AccessControlText);
            Assert.Equal("VPN", model.ClientOrigin);
            Assert.Equal("PC01", model.Hostname);
            Assert.Equal("EXAMPLE\\alice", model.Username);
            Assert.Equal("S-1-5-21-1-2-3-1001", model.Sid);
            Assert.Equal("Probation for VPN", model.Rulename);
            Assert.Equal("allow tcp any 443", model.RulesetText);
            Assert.NotEmpty(model.RulesetHashValueText);
            Assert.NotEmpty(model.QuarRulesetHashValueText);
            Assert.NotEqual(model.RulesetHashValueText, model.QuarRulesetHashValueText);
        }

        [Fact]
        public async Task NoHealthStateYet_BoxesUnknown_SourcesStillEvaluating()
        {
            GiveHealth("actions=" + MonitorState.WscActions.HEALTH_ACTION_WSC_UAC_ENABLE_MANUAL);

            HealthModel model = await provider.UpdatePostureInformationFromDSProxy();

            Assert.Equal(PostureResult.Unknown, model.OverallResult);
            Assert.Equal(AccControlResult.Unknown, model.AccControlResult);
            Assert.Equal("Unknown", model.StatusText);
            Assert.Equal("-", model.UACText);
            Assert.Equal("", model.UACActionText);
            Assert.All(model.SourceResults, s => Assert.Equal(Result.Evaluating, s.Source.Result));
        }

        [Fact]
        public async Task ServiceGone_ValidationGivesNull_RefreshShowsUnknown()
        {
            GiveHealth("state=HealthstateOk");
            f.Service.Stop();
            try
            {
                Assert.Null(await provider.GetPostureInformationFromDSProxyAsync());
                HealthModel model = provider.GetHealthData();
                Assert.Equal("Unknown", model.StatusText);
                Assert.Equal("-", model.FirewallText);
            }
            finally
            {
                f.Service.Start();
                Wait.For(() => f.Service.HasClient(VPNIdentities.IdMainApp), 20);
            }
            Assert.True(f.Service.HasClient(VPNIdentities.IdMainApp));
        }

    }
}
