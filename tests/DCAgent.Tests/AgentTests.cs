using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Obsavio.DCAgent;
using Xunit;

namespace DCAgent.Tests
{
  [Collection("Agent")]
  public class AgentTests
  {
    const int Port = 15001;

    internal static Settings NewSettings(int port = Port)
    {
      var settings = new Settings { APListeningPort = port, LogLevel = LogLevel.Debug };
      settings.APProfiles.Add(new APProfile { IPAddress = "127.0.0.3", Description = "appliance" });
      return settings;
    }

    static string ReadLog()
    {
      using (var stream = new FileStream(Logging.LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
      using (var reader = new StreamReader(stream))
      {
        return reader.ReadToEnd();
      }
    }

    internal static bool Listens(int port)
    {
      try
      {
        using (new TcpClient("127.0.0.1", port)) return true;
      }
      catch (SocketException)
      {
        return false;
      }
    }

    static Logon NewLogon(string user, string ip)
    {
      return new Logon { UserName = user, IPAddress = ip, ComputerName = "PC", Domain = "EXAMPLE", LogonDate = DateTime.Now };
    }

    /// <summary>
    /// Users of a legacy answer (name@address:group;group), after the 4-byte stamp where asked for.
    /// </summary>
    internal static List<string> ReadLegacyUsers(Appliance appliance, byte request, bool timestamps)
    {
      appliance.Send(request);
      byte[] header = appliance.ReadPacket();
      Assert.Equal(request, header[0]);
      int count = BitConverter.ToUInt16(header, 2);
      var users = new List<string>();
      if (count > 0)
      {
        byte[] data = appliance.ReadPacket();
        int at = 0;
        for (int i = 0; i < count; i++)
        {
          if (timestamps) at += 4;
          string ip = string.Join(".", data[at], data[at + 1], data[at + 2], data[at + 3]);
          at += 4;
          int end = Array.IndexOf(data, (byte)0, at);
          string user = Encoding.UTF8.GetString(data, at, end - at) + "@" + ip;
          at = end + 1;
          int groups = BitConverter.ToUInt16(data, at);
          at += 2;
          for (int g = 0; g < groups; g++)
          {
            end = Array.IndexOf(data, (byte)0, at);
            user += (g == 0 ? ":" : ";") + Encoding.UTF8.GetString(data, at, end - at);
            at = end + 1;
          }
          users.Add(user);
        }
      }
      appliance.Ok();
      return users;
    }

    [Fact]
    public void ServiceStartsWithSettingsAndStopsOnStop()
    {
      File.Delete(Logging.LogFilePath);
      var service = TestService.Run(NewSettings());
      try
      {
        string log = ReadLog();
        Assert.StartsWith(Global.ApplicationPath, log);
        Assert.Contains(Logging.HorizontalRule, log);
        Assert.Contains("Settings loaded", log);
        Assert.True(Listens(Port));
        Assert.True(Listens(32388));
      }
      finally
      {
        service.End();
      }
      Assert.False(Listens(Port));
    }

    [Fact]
    public void ServiceStartFailsWithoutSettings()
    {
      File.Delete(Global.SettingsPath);
      var service = new TestService();
      Assert.ThrowsAny<Exception>(() => service.Begin());
      Assert.Contains("Unable to load settings", ReadLog());
    }

    [Fact]
    public void AppliancesGetLogonsInEveryFormat()
    {
      var service = TestService.Run(NewSettings());
      try
      {
        GlobalService.LogonsGroups.AddNewLogon(NewLogon("alice", "10.0.0.5"));
        using (var appliance = new Appliance(Port))
        {
          Assert.Equal("Obsavio DCAgent is ready\0", appliance.ReadText());
          Assert.Equal(new[] { "alice@10.0.0.5" }, ReadLegacyUsers(appliance, 0x00, false));
        }
        Thread.Sleep(20);
        GlobalService.LogonsGroups.AddNewLogon(NewLogon("bob", "10.0.0.6"));
        using (var appliance = new Appliance(Port))
        {
          appliance.ReadText();
          // Only what came since this appliance's last connection.
          Assert.Equal(new[] { "bob@10.0.0.6" }, ReadLegacyUsers(appliance, 0x01, false));
        }
        using (var appliance = new Appliance(Port))
        {
          appliance.ReadText();
          Assert.Equal(2, ReadLegacyUsers(appliance, 0x05, true).Count);
        }
        using (var appliance = new Appliance(Port))
        {
          appliance.ReadText();
          Assert.Empty(ReadLegacyUsers(appliance, 0x06, true));
        }
        using (var appliance = new Appliance(Port))
        {
          appliance.ReadText();
          // Version first, then another request on the same connection.
          appliance.Send(0x07);
          Assert.Equal(Global.ApplicationVersion, (string)JObject.Parse(Encoding.UTF8.GetString(appliance.ReadPacketV2()))["version"]);
          appliance.Ok();
          Thread.Sleep(200);
          appliance.Send(0x08);
          Assert.Equal(2u, BitConverter.ToUInt32(appliance.ReadPacket(), 2));
          var logons = JArray.Parse(Encoding.UTF8.GetString(appliance.ReadPacketV2()));
          Assert.Equal(2, logons.Count);
          appliance.Ok();
        }
        using (var appliance = new Appliance(Port))
        {
          appliance.ReadText();
          appliance.Send(0x09);
          Assert.Equal(0u, BitConverter.ToUInt32(appliance.ReadPacket(), 2));
          Assert.Equal("[]", Encoding.UTF8.GetString(appliance.ReadPacketV2()));
          appliance.Ok();
        }
        using (var appliance = new Appliance(Port))
        {
          appliance.ReadText();
          appliance.Send(0x04);
          string json = "";
          while (!json.Contains("\"logons\""))
          {
            string part = appliance.ReadText();
            Assert.NotEqual("", part);
            json += part;
          }
          Assert.Contains("alice", json);
          appliance.Ok();
        }
        // A legacy count holds at most 65535: that many are told and sent, then the session ends.
        for (int i = 0; i < 65536; i++) GlobalService.LogonsGroups.AddNewLogon(NewLogon("u" + i, "10.1." + (i / 256) + "." + (i % 256)));
        using (var appliance = new Appliance(Port))
        {
          appliance.ReadText();
          appliance.Send(0x00);
          Assert.Equal(65535, BitConverter.ToUInt16(appliance.ReadPacket(), 2));
          int users = 0;
          while (users < 65535)
          {
            byte[] data = appliance.ReadPacket();
            for (int at = 0; at < data.Length; users++) at = Array.IndexOf(data, (byte)0, at + 4) + 3;
          }
          Assert.Equal(65535, users);
          appliance.Ok();
          Assert.Equal("", appliance.ReadText());
        }
      }
      finally
      {
        service.End();
      }
    }

    [Fact]
    public void AppliancesAreRefusedForUnknownAddressOrRequest()
    {
      var service = TestService.Run(NewSettings());
      try
      {
        using (var appliance = new Appliance(Port, "127.0.0.2"))
        {
          Assert.Equal("Invalid Client IP\0", appliance.ReadText());
        }
        using (var appliance = new Appliance(Port, "127.0.0.3"))
        {
          Assert.Equal("Obsavio DCAgent is ready\0", appliance.ReadText());
          appliance.Send(0x33);
          Assert.Equal("Request not understood", appliance.ReadText());
        }
      }
      finally
      {
        service.End();
      }
    }

    [Fact]
    public void CommandChannelReturnsProfilesAndReloadsSettings()
    {
      // Through Controller alone: the Service's settings file watcher would reload by itself.
      NewSettings().Save();
      var controller = new Controller();
      controller.Start();
      try
      {
        var binding = new NetTcpBinding();
        binding.Security.Mode = SecurityMode.Transport;
        var factory = new ChannelFactory<ServiceCommand>(binding, "net.tcp://127.0.0.1:32388/GetADProfiles");
        ServiceCommand channel = factory.CreateChannel();
        Assert.Empty(channel.GetADProfiles());
        Assert.Equal("127.0.0.3", channel.GetAPProfiles()[0].IPAddress);

        NewSettings(Port + 1).Save();
        channel.SettingsChanged();
        Assert.True(Listens(Port + 1));
        Assert.False(Listens(Port));
        factory.Close();
      }
      finally
      {
        controller.Stop();
      }
    }
  }
}
