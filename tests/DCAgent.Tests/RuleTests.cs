using System;
using Obsavio.DCAgent;
using Xunit;

namespace DCAgent.Tests
{
  [Collection("Agent")]
  public class RuleTests
  {
    static Logon NewLogon(string user, string ip, DateTime date)
    {
      return new Logon { UserName = user, IPAddress = ip, Domain = "EXAMPLE", LogonDate = date };
    }

    [Fact]
    public void LogonFiltersMatchAddressesUsersAndAppliances()
    {
      var settings = new Settings();
      settings.IPFilters.Add(new IPFilter { UserEnteredAddress = "10.1.0.0/16" });
      settings.IPFilters.Add(new IPFilter { UserEnteredAddress = "192.168.1.9" });
      settings.UserFilters.Add(new UserFilter { User = "EXAMPLE\\svc" });
      settings.UserFilters.Add(new UserFilter { User = "backup" });
      settings.APProfiles.Add(new APProfile { IPAddress = "172.16.0.1" });
      GlobalService.Settings = settings;

      Assert.True(GlobalService.MatchesLogonFilter(NewLogon("alice", "10.1.200.3", DateTime.Now)));
      Assert.False(GlobalService.MatchesLogonFilter(NewLogon("alice", "10.2.0.3", DateTime.Now)));
      Assert.True(GlobalService.MatchesLogonFilter(NewLogon("alice", "192.168.1.9", DateTime.Now)));
      Assert.False(GlobalService.MatchesLogonFilter(NewLogon("alice", "192.168.1.10", DateTime.Now)));
      Assert.True(GlobalService.MatchesLogonFilter(NewLogon("SVC", "10.2.0.3", DateTime.Now)));
      Assert.True(GlobalService.MatchesLogonFilter(NewLogon("backup", "10.2.0.3", DateTime.Now)));
      Assert.True(GlobalService.MatchesLogonFilter(NewLogon("alice", "172.16.0.1", DateTime.Now)));
    }

    [Fact]
    public void LogonTableKeepsOneLogonPerAddressAndAnswersSince()
    {
      var table = new LogonsGroups();
      DateTime start = DateTime.Now;
      table.AddNewLogon(NewLogon("alice", "10.0.0.1", start.AddMinutes(-5)));
      table.AddNewLogon(NewLogon("bob", "10.0.0.2", start.AddMinutes(-5)));
      table.AddNewLogon(NewLogon("carol", "10.0.0.1", start.AddMinutes(1)));

      Assert.Equal(2, table.GetLogons().Count);
      var since = table.GetLogonsSince(start);
      Assert.Equal("carol", Assert.Single(since).UserName);
    }

    [Fact]
    public void AddressRulesTellIPv4AndEmbeddedIPv4()
    {
      Assert.True(Global.IsIPV4Address("10.0.0.5"));
      Assert.False(Global.IsIPV4Address("10.5"));
      Assert.False(Global.IsIPV4Address("fe80::1"));
      Assert.False(Global.IsIPV4Address("-"));
      Assert.Equal("10.0.0.7", Global.ParseEmbeddedIPv4Address("::ffff:10.0.0.7"));
      Assert.Equal("192.168.1.2", Global.ParseEmbeddedIPv4Address("2002::192.168.1.2"));
      Assert.Null(Global.ParseEmbeddedIPv4Address("fe80::1"));
      Assert.Null(Global.ParseEmbeddedIPv4Address("10.0.0.7"));
    }
  }
}
