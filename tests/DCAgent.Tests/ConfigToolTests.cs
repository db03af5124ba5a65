using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Obsavio.DCAgent;
using Xunit;

namespace DCAgent.Tests
{
  [Collection("Agent")]
  public class ConfigToolTests
  {
    static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>
    /// Runs a tool as its user does, under Mono; gives its exit code and output.
    /// </summary>
    static Tuple<int, string> Run(string tool, params string[] args)
    {
      var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, tool + ".exe") + "\" " + string.Join(" ", args))
      {
        UseShellExecute = false,
        RedirectStandardOutput = true, RedirectStandardError = true
      };
      using (var process = Process.Start(info))
      {
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return Tuple.Create(process.ExitCode, output);
      }
    }

    static string PlainFile(string authPassword, int port = 15011)
    {
      var settings = AgentTests.NewSettings(port);
      settings.GroupOptions = GroupOption.GroupName;
      settings.ADProfiles.Add(new ADProfile { Host = "dc1.example.com", Domain = "EXAMPLE", AuthName = "agent", AuthPassword = authPassword });
      settings.ADProfiles.Add(new ADProfile { Host = "dc2.example.com", Domain = "EXAMPLE", AuthName = "agent", AuthPassword = "other", Location = ADProfile.ServerLocation.LOCAL });
      settings.UserFilters.Add(new UserFilter { User = "svc", Description = "service" });
      string path = Path.GetTempFileName();
      var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Settings));
      using (var stream = File.Create(path)) serializer.Serialize(stream, settings);
      return path;
    }

    [Fact]
    public void ImportSavesThePlainFileEncrypted()
    {
      var result = Run("ConfigImport", PlainFile("secret"));

      Assert.Equal(0, result.Item1);
      Assert.Contains("New configuration imported", result.Item2);
      Assert.DoesNotContain("secret", File.ReadAllText(Global.SettingsPath));
      Assert.Equal("secret", Settings.Load().ADProfiles[0].AuthPassword);
    }

    [Fact]
    public void ExportThenImportKeepsEveryProfile()
    {
      Assert.Equal(0, Run("ConfigImport", PlainFile("secret")).Item1);
      string exported = Path.GetTempFileName();
      Assert.Equal(0, Run("ConfigExport", exported).Item1);
      Assert.Equal(0, Run("ConfigImport", exported).Item1);

      Settings settings = Settings.Load();
      Assert.Equal(new[] { "dc1.example.com", "dc2.example.com" }, settings.ADProfiles.ConvertAll(p => p.Host));
      Assert.Equal(ADProfile.ServerLocation.LOCAL, settings.ADProfiles[1].Location);
      Assert.Equal("other", settings.ADProfiles[1].AuthPassword);
      Assert.Equal("127.0.0.3", settings.APProfiles[0].IPAddress);
      Assert.Equal("svc", settings.UserFilters[0].User);
      Assert.Equal(GroupOption.GroupName, settings.GroupOptions);
    }

    [Fact]
    public void ToolsRefuseWrongArgumentsWith81()
    {
      string plain = PlainFile("secret");
      Assert.Equal(81, Run("ConfigImport").Item1);
      Assert.Equal(81, Run("ConfigImport", plain, plain).Item1);
      Assert.Contains("does not exist", Run("ConfigImport", plain + ".missing").Item2);
      var noPassword = Run("ConfigImport", PlainFile(""));
      Assert.Equal(81, noPassword.Item1);
      Assert.Contains("missing or empty AuthPassword", noPassword.Item2);
      Assert.Equal(81, Run("ConfigExport").Item1);
      Assert.Equal(81, Run("ConfigExport", Path.GetTempPath()).Item1);
    }

    [Fact]
    public void RunningAgentLoadsImportedSettings()
    {
      var service = TestService.Run(AgentTests.NewSettings(15011));
      try
      {
        Assert.Equal(0, Run("ConfigImport", PlainFile("secret", 15012)).Item1);
        for (int i = 0; i < 100 && !AgentTests.Listens(15012); i++) Thread.Sleep(100);
        Assert.True(AgentTests.Listens(15012));
        Assert.False(AgentTests.Listens(15011));
      }
      finally
      {
        service.End();
      }
    }
  }
}
