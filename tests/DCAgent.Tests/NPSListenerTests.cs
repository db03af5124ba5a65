using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NLog;
using NLog.Targets;
using Obsavio.DCAgent;
using Xunit;

namespace DCAgent.Tests
{
  /// <summary>
  /// NPSListener as Controller creates it, on logs the tests write. Mono (without MONO_IOMAP) takes
  /// its folder, C:\Windows\System32\LogFiles, as one folder name in the working directory, which
  /// Directory.CreateDirectory makes and the listener, its watcher included, then uses.
  /// </summary>
  [Collection("Agent")]
  public class NPSListenerTests : IDisposable
  {
    const string Folder = @"C:\Windows\System32\LogFiles";
    readonly BlockingCollection<Logon> _logons = new BlockingCollection<Logon>();
    readonly ConcurrentQueue<string> _log = new ConcurrentQueue<string>();
    readonly NPSListener _listener = new NPSListener();

    public NPSListenerTests()
    {
      Directory.CreateDirectory(Folder);
      var target = new MethodCallTarget("nps", (e, parameters) => _log.Enqueue(e.FormattedMessage));
      LogManager.Setup().LoadConfiguration(c => c.ForLogger(NLog.LogLevel.Debug).WriteTo(target));
      GlobalService.Settings = new Settings();
      _listener.NPSListenerLogonEvent += _logons.Add;
    }

    public void Dispose()
    {
      _listener.Stop();
      Directory.Delete(Folder, true);
    }

    /// <summary>
    /// A row of NPS's 66-field database-compatible format, up to its line end.
    /// </summary>
    static string Row(int packetType, string user, string ip)
    {
      var fields = Enumerable.Repeat("", 66).ToArray();
      fields[0] = "\"NPS1\"";
      fields[1] = "\"IAS\"";
      fields[4] = packetType.ToString();
      fields[5] = "\"" + user + "\"";
      fields[10] = ip;
      return string.Join(",", fields) + "\r\n";
    }

    static void Append(string log, params string[] rows)
    {
      LogFile.Append(Path.Combine(Folder, log), string.Concat(rows));
    }

    /// <summary>
    /// Starts on an existing log and waits until the listener has it open at its end.
    /// </summary>
    void Start(string log)
    {
      Append(log);
      _listener.Start();
      WaitUntilWatching(log);
    }

    /// <summary>
    /// Waits for the listener's log line on opening this log (a full path at the start, the
    /// watcher's relative one on rotation), and a little longer for its seek to the end.
    /// </summary>
    void WaitUntilWatching(string log)
    {
      Func<string, bool> opened = l => l.StartsWith("Watching current NPS log: ") && l.EndsWith(Path.Combine(Folder, log));
      for (int i = 0; i < 100 && !_log.Any(opened); i++) Thread.Sleep(100);
      Thread.Sleep(200);
    }

    /// <summary>
    /// The next reported logons as user@address (a poll comes every 5 s).
    /// </summary>
    List<string> Take(int count)
    {
      var taken = new List<string>();
      Logon logon;
      while (taken.Count < count && _logons.TryTake(out logon, 12000)) taken.Add(logon.UserName + "@" + logon.IPAddress);
      return taken;
    }

    [Fact]
    public void AccountingRowsBecomeLogons()
    {
      Start("IN2401.log");
      Append("IN2401.log", Row(4, @"EXAMPLE\alice", "10.0.0.5"), Row(4, "bob@example.com", "10.0.0.6"));

      Logon alice;
      Assert.True(_logons.TryTake(out alice, 12000));
      Assert.Equal(new[] { "alice", "10.0.0.5", "Unknown" }, new[] { alice.UserName, alice.IPAddress, alice.Domain });
      Assert.Equal(new[] { "bob@10.0.0.6" }, Take(1));
    }

    [Fact]
    public void OnlyNewCompleteAccountingRowsAreReported()
    {
      Start("IN2401.log");
      string half = Row(4, @"EXAMPLE\hal", "10.0.0.8");
      Append("IN2401.log",
        Row(2, @"EXAMPLE\carl", "10.0.0.9"),
        Row(4, "", "10.0.0.9"),
        Row(4, @"EXAMPLE\dave", ""),
        Row(4, @"EXAMPLE\erin", "fe80::1"),
        Row(4, @"EXAMPLE\fay", "::ffff:10.0.0.7"),
        Row(4, @"EXAMPLE\alice", "10.0.0.5"),
        Row(4, @"EXAMPLE\alice", "10.0.0.5"),
        Row(4, @"EXAMPLE\bob", "10.0.0.5"),
        half.Substring(0, 25)); // a half-written last row
      Assert.Equal(new[] { "fay@10.0.0.7", "alice@10.0.0.5", "bob@10.0.0.5" }, Take(3));

      // The rest of the row, once written, gives the whole row, and reading goes on after it.
      Append("IN2401.log", half.Substring(25), Row(4, @"EXAMPLE\ivy", "10.0.0.10"));
      Assert.Equal(new[] { "hal@10.0.0.8", "ivy@10.0.0.10" }, Take(2));
    }

    [Fact]
    public void NewerLogTakesOverAfterTheOldOne()
    {
      Start("IN2401.log");
      Append("IN2401.log", Row(4, @"EXAMPLE\alice", "10.0.0.5"));
      Append("notes.log");
      // Read only once the rest of IN2401.log is, from its first row on.
      Append("IN2402.log", Row(4, @"EXAMPLE\erin", "10.0.0.7"));
      WaitUntilWatching("IN2402.log");
      Append("notes.log", Row(4, @"EXAMPLE\carl", "10.0.0.9"));
      Append("IN2401.log", Row(4, @"EXAMPLE\dave", "10.0.0.9"));
      Append("IN2402.log", Row(4, @"EXAMPLE\bob", "10.0.0.6"));

      Assert.Equal(new[] { "alice@10.0.0.5", "erin@10.0.0.7", "bob@10.0.0.6" }, Take(3));
    }

    [Fact]
    public void LogonAndGroupFiltersApply()
    {
      GlobalService.Settings.IPFilters.Add(new IPFilter { UserEnteredAddress = "10.9.0.0/16" });
      GlobalService.Settings.UserFilters.Add(new UserFilter { User = "svc" });
      GlobalService.Settings.APProfiles.Add(new APProfile { IPAddress = "10.0.0.3" });
      // Group filters ask the directory stand-in (stubs/ldap): alice is in Admins, bob is not.
      GlobalService.Settings.GroupFilters.Add(new GroupFilter { Group = "Admins" });
      GlobalService.Settings.ADProfiles.Add(new ADProfile { Host = "127.0.0.1:" + (Environment.GetEnvironmentVariable("LDAP_PORT") ?? "3890"),
        Domain = "example.com", AuthName = "cn=agent,ou=Users,dc=example,dc=com", AuthPassword = "secret" });
      Start("IN2401.log");
      Append("IN2401.log",
        Row(4, @"EXAMPLE\bob", "10.9.1.1"),
        Row(4, @"EXAMPLE\svc", "10.0.0.8"),
        Row(4, @"EXAMPLE\bob", "10.0.0.3"),
        Row(4, @"EXAMPLE\alice", "10.0.0.5"),
        Row(4, @"EXAMPLE\bob", "10.0.0.6"));

      Assert.Equal(new[] { "bob@10.0.0.6" }, Take(1));
    }
  }
}
