using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Obsavio.DCAgent;
using Xunit;

namespace DCAgent.Tests
{
  /// <summary>
  /// Groups from the directory stand-in (stubs/ldap, slapd on 127.0.0.1:LDAP_PORT or 3890) for
  /// logons from the WMI stand-in, through Controller.
  /// </summary>
  [Collection("Agent")]
  public class DirectoryServicesTests : IDisposable
  {
    static readonly string Directory = "127.0.0.1:" + (Environment.GetEnvironmentVariable("LDAP_PORT") ?? "3890");
    readonly string _hosts = Path.Combine(Path.GetTempPath(), "wmi-" + Guid.NewGuid().ToString("N"));
    readonly Controller _controller = new Controller();

    public DirectoryServicesTests()
    {
      Environment.SetEnvironmentVariable("WMI_STANDIN_HOSTS", _hosts);
      System.IO.Directory.CreateDirectory(_hosts);
    }

    public void Dispose()
    {
      _controller.Stop();
      System.IO.Directory.Delete(_hosts, true);
    }

    static ADProfile Profile(string host, string password = "secret")
    {
      return new ADProfile { Host = host, Domain = "example.com", AuthName = "cn=agent,ou=Users,dc=example,dc=com", AuthPassword = password };
    }

    string Start(GroupOption option, ADProfile profile, params string[] groupFilters)
    {
      string folder = Path.Combine(_hosts, profile.Host);
      System.IO.Directory.CreateDirectory(folder);
      File.WriteAllText(Path.Combine(folder, "Security.log"), "");
      Settings settings = AgentTests.NewSettings();
      settings.GroupOptions = option;
      settings.ADProfiles.Add(profile);
      foreach (string group in groupFilters) settings.GroupFilters.Add(new GroupFilter { Group = group });
      WMIListenerTests.Start(_controller, settings);
      return folder;
    }

    static List<string> Request(byte request)
    {
      using (var appliance = new Appliance(AgentTests.NewSettings().APListeningPort))
      {
        appliance.ReadText();
        return AgentTests.ReadLegacyUsers(appliance, request, false);
      }
    }

    static string RequestJson()
    {
      using (var appliance = new Appliance(AgentTests.NewSettings().APListeningPort))
      {
        appliance.ReadText();
        appliance.Send(0x08);
        appliance.ReadPacket();
        string json = Encoding.UTF8.GetString(appliance.ReadPacketV2());
        appliance.Ok();
        return json;
      }
    }

    static void LogonAndWait(string folder, string user, string ip)
    {
      WMIListenerTests.Logon(folder, user, ip);
      WMIListenerTests.WaitFor(() => GlobalService.LogonsGroups.GetLogons().Exists(l => l.UserName == user));
    }

    [Fact]
    public void GroupsAreSentAsNamesOrDistinguishedNames()
    {
      string folder = Start(GroupOption.GroupName, Profile(Directory));
      LogonAndWait(folder, "alice", "10.0.0.5");
      Assert.Equal(new[] { "alice@10.0.0.5:Sales;Admins" }, Request(0x00));
      Assert.Contains("\"Groups\":[{\"GroupName\":\"Sales\"},{\"GroupName\":\"Admins\"}]", RequestJson());

      Settings settings = GlobalService.Settings;
      settings.GroupOptions = GroupOption.DistinguishedName;
      settings.Save();
      _controller.SettingsChanged();
      WMIListenerTests.WaitFor(() => GlobalService.Settings.ADProfiles[0].CurrentStatus == ADProfile.Status.CONNECTED);
      System.Threading.Thread.Sleep(1000);
      LogonAndWait(folder, "bob", "10.0.0.6");
      Assert.Equal(new[] { "bob@10.0.0.6:cn=Sales,ou=Groups,dc=example,dc=com" }, Request(0x00));
      Assert.Contains("\"Groups\":[{\"GroupDistinguishedName\":\"cn=Sales,ou=Groups,dc=example,dc=com\"}]", RequestJson());
    }

    [Fact]
    public void DoNotSendAsksNoDirectory()
    {
      // A wrong password would show in the log if the directory were asked.
      File.Delete(Logging.LogFilePath);
      string folder = Start(GroupOption.DoNotSend, Profile(Directory, "wrong"));
      LogonAndWait(folder, "alice", "10.0.0.5");
      Assert.Equal(new[] { "alice@10.0.0.5" }, Request(0x00));
      Assert.DoesNotContain("Invalid Credentials", File.ReadAllText(Logging.LogFilePath));
    }

    [Fact]
    public void GroupFilterDropsItsMembers()
    {
      string folder = Start(GroupOption.GroupName, Profile(Directory), "Admins");
      WMIListenerTests.Logon(folder, "alice", "10.0.0.5");
      LogonAndWait(folder, "bob", "10.0.0.6");
      Assert.Equal(new[] { "bob@10.0.0.6:Sales" }, Request(0x00));
    }

    [Fact]
    public void DirectoryErrorsAreLoggedAndLogonsSentWithoutGroups()
    {
      File.Delete(Logging.LogFilePath);
      string folder = Start(GroupOption.GroupName, Profile(Directory, "wrong"));
      LogonAndWait(folder, "alice", "10.0.0.5");
      Assert.Equal(new[] { "alice@10.0.0.5" }, Request(0x00));
      Assert.Contains("Invalid Credentials", File.ReadAllText(Logging.LogFilePath));

      // A directory that is not there at all.
      _controller.Stop();
      folder = Start(GroupOption.GroupName, Profile("127.0.0.1:1"));
      LogonAndWait(folder, "bob", "10.0.0.6");
      Assert.Equal(new[] { "bob@10.0.0.6" }, Request(0x00));
      Assert.Contains("Connect Error", File.ReadAllText(Logging.LogFilePath));
    }

    [Fact]
    public void FreshGroupsAreNotAskedForAgain()
    {
      var table = new LogonsGroups();
      var logon = new Logon { UserName = "alice", Domain = "example.com" };
      Assert.Equal(2, table.GetUserGroups(logon, new DirectoryServices(Profile(Directory))).Count);
      // No directory to ask: the groups come from the cache.
      Assert.Equal(2, table.GetUserGroups(logon, new List<DirectoryServices>()).Count);
    }
  }
}
