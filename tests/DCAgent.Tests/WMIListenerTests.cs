using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Obsavio.DCAgent;
using Xunit;

namespace DCAgent.Tests
{
  /// <summary>
  /// Logons from the hosts of the WMI stand-in (stubs/System.Management), through Controller.
  /// </summary>
  [Collection("Agent")]
  public class WMIListenerTests : IDisposable
  {
    const string Sid = "S-1-5-21-1004336348-1177238915-682003330-1001";
    readonly string _hosts = Path.Combine(Path.GetTempPath(), "wmi-" + Guid.NewGuid().ToString("N"));
    readonly Controller _controller = new Controller();

    public WMIListenerTests()
    {
      Environment.SetEnvironmentVariable("WMI_STANDIN_HOSTS", _hosts);
      Directory.CreateDirectory(_hosts);
    }

    public void Dispose()
    {
      _controller.Stop();
      Directory.Delete(_hosts, true);
    }

    internal static void WaitFor(Func<bool> condition, int seconds = 10)
    {
      for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition() && DateTime.Now < end;) Thread.Sleep(100);
      Assert.True(condition());
    }

    internal static Settings WithHost(Settings settings, string host)
    {
      settings.ADProfiles.Add(new ADProfile { Host = host, Domain = host.Split('.')[0].ToUpper(), AuthName = "agent", AuthPassword = "secret" });
      return settings;
    }

    string AddHost(string host)
    {
      string folder = Path.Combine(_hosts, host);
      Directory.CreateDirectory(folder);
      File.WriteAllText(Path.Combine(folder, "Security.log"), "");
      return folder;
    }

    internal static void Start(Controller controller, Settings settings)
    {
      settings.Save();
      controller.Start();
      foreach (ADProfile profile in GlobalService.Settings.ADProfiles)
      {
        // A directory that refuses the group searcher turns CONNECTED into Error.
        WaitFor(() => profile.CurrentStatus == ADProfile.Status.CONNECTED || profile.CurrentStatus == ADProfile.Status.Error);
      }
      // The event watcher starts at the end of the log right after connecting.
      Thread.Sleep(1000);
    }

    /// <summary>
    /// A Security event line: the code, then insertion strings 4 (SID), 5 (user), 8 (logon
    /// type), 11 (workstation) and 18 (source address).
    /// </summary>
    internal static void Logon(string hostFolder, string user, string ip, string type = "2", string sid = Sid, string code = "4624")
    {
      string[] strings = Enumerable.Repeat("-", 19).ToArray();
      strings[4] = sid;
      strings[5] = user;
      strings[8] = type;
      strings[11] = "PC01";
      strings[18] = ip;
      LogFile.Append(Path.Combine(hostFolder, "Security.log"), code + "\t" + string.Join("\t", strings) + "\n");
    }

    static Logon Find(string user)
    {
      return GlobalService.LogonsGroups.GetLogons().Find(l => l.UserName == user);
    }

    [Fact]
    public void LogonEventReachesAppliances()
    {
      string host = AddHost("dc1.example.com");
      Start(_controller, WithHost(AgentTests.NewSettings(), "dc1.example.com"));

      Logon(host, "alice", "10.0.0.5");
      WaitFor(() => Find("alice") != null);
      using (var appliance = new Appliance(AgentTests.NewSettings().APListeningPort))
      {
        appliance.ReadText();
        appliance.Send(0x08);
        appliance.ReadPacket();
        string json = System.Text.Encoding.UTF8.GetString(appliance.ReadPacketV2());
        appliance.Ok();
        Assert.Contains("\"UserName\":\"alice\",\"IPAddress\":\"10.0.0.5\",\"ComputerName\":\"PC01\",\"Domain\":\"DC1\"", json);
      }
    }

    [Fact]
    public void ListenerSkipsWhatIsNoUserLogonOrFiltered()
    {
      string host = AddHost("dc1.example.com");
      Settings settings = WithHost(AgentTests.NewSettings(), "dc1.example.com");
      settings.IPFilters.Add(new IPFilter { UserEnteredAddress = "10.9.0.0/16" });
      settings.UserFilters.Add(new UserFilter { User = "svc" });
      Start(_controller, settings);

      Logon(host, "batch", "10.0.0.1", type: "4");
      Logon(host, "system", "10.0.0.2", sid: "S-1-5-18");
      Logon(host, "noaddress", "-");
      Logon(host, "PC01$", "10.0.0.3");
      Logon(host, "ipv6", "fe80::1");
      Logon(host, "filtered", "10.9.1.1");
      Logon(host, "svc", "10.0.0.4");
      Logon(host, "appliance", "127.0.0.3");
      Logon(host, "other", "10.0.0.6", code: "4625");
      Logon(host, "embedded", "::ffff:10.0.0.7", type: "3");
      Logon(host, "rdp", "10.0.0.8", type: "10");
      WaitFor(() => Find("rdp") != null);

      Assert.Equal(new[] { "embedded@10.0.0.7", "rdp@10.0.0.8" },
        GlobalService.LogonsGroups.GetLogons().Select(l => l.UserName + "@" + l.IPAddress).OrderBy(s => s));
    }

    [Fact]
    public void UnreachableHostIsReportedAndRetried()
    {
      new Settings { APListeningPort = 15001, ADProfiles = WithHost(new Settings(), "dc9.example.com").ADProfiles }.Save();
      _controller.Start();
      var binding = new NetTcpBinding();
      binding.Security.Mode = SecurityMode.Transport;
      var factory = new ChannelFactory<ServiceCommand>(binding, "net.tcp://127.0.0.1:32388/GetADProfiles");
      ServiceCommand channel = factory.CreateChannel();
      WaitFor(() => channel.GetADProfiles()[0].CurrentStatus == ADProfile.Status.Error);
      Assert.Contains("dc9.example.com", channel.GetADProfiles()[0].LastErrorMessage);

      // The listener tries again after a minute.
      AddHost("dc9.example.com");
      WaitFor(() => channel.GetADProfiles()[0].CurrentStatus == ADProfile.Status.CONNECTED, 75);
      factory.Close();
    }

    [Fact]
    public void SettingsChangedAndStopEndEveryListener()
    {
      string first = AddHost("dc1.example.com");
      string second = AddHost("dc2.example.com");
      Start(_controller, WithHost(WithHost(AgentTests.NewSettings(), "dc1.example.com"), "dc2.example.com"));

      WithHost(AgentTests.NewSettings(), "dc2.example.com").Save();
      _controller.SettingsChanged();
      WaitFor(() => GlobalService.Settings.ADProfiles[0].CurrentStatus == ADProfile.Status.CONNECTED);
      Thread.Sleep(1000);
      Logon(first, "gone", "10.0.0.1");
      Logon(second, "kept", "10.0.0.2");
      WaitFor(() => Find("kept") != null);
      Assert.Null(Find("gone"));

      _controller.Stop();
      Logon(second, "stopped", "10.0.0.3");
      Thread.Sleep(1000);
      Assert.Null(Find("stopped"));
    }
  }
}
