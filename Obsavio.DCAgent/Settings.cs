using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Obsavio.DCAgent
{
  /// <summary>
  /// The agent's settings: an XML file, Global.SettingsPath, kept encrypted for the machine
  /// (it holds directory passwords).
  /// </summary>
  public class Settings
  {
    static readonly XmlSerializer _serializer = new XmlSerializer(typeof(Settings));

    [XmlAttribute]
    public LogLevel LogLevel { get; set; } = LogLevel.Info;

    [XmlAttribute]
    public int APListeningPort { get; set; } = 5001;

    [XmlAttribute]
    public GroupOption GroupOptions { get; set; }

    public List<ADProfile> ADProfiles { get; set; } = new List<ADProfile>();
    public List<APProfile> APProfiles { get; set; } = new List<APProfile>();
    public List<IPFilter> IPFilters { get; set; } = new List<IPFilter>();
    public List<UserFilter> UserFilters { get; set; } = new List<UserFilter>();
    public List<GroupFilter> GroupFilters { get; set; } = new List<GroupFilter>();

    /// <summary>
    /// Load the agent's encrypted settings file.
    /// </summary>
    public static Settings Load()
    {
      return Load(Global.SettingsPath, true);
    }

    /// <summary>
    /// Load a settings file, encrypted or plain.
    /// </summary>
    public static Settings Load(string path, bool encrypted)
    {
      byte[] data = File.ReadAllBytes(path);
      if (encrypted)
      {
        data = ProtectedData.Unprotect(data, null, DataProtectionScope.LocalMachine);
      }
      using (var stream = new MemoryStream(data))
      {
        return (Settings)_serializer.Deserialize(stream);
      }
    }

    /// <summary>
    /// Save these settings, encrypted, as the agent's settings file.
    /// </summary>
    public void Save()
    {
      using (var stream = new MemoryStream())
      {
        _serializer.Serialize(stream, this);
        Directory.CreateDirectory(Path.GetDirectoryName(Global.SettingsPath));
        File.WriteAllBytes(Global.SettingsPath, ProtectedData.Protect(stream.ToArray(), null, DataProtectionScope.LocalMachine));
      }
    }

    /// <summary>
    /// Write an encrypted settings file out in plain form.
    /// </summary>
    public static void Decrypt(string encryptedPath, string plainPath)
    {
      File.WriteAllBytes(plainPath, ProtectedData.Unprotect(File.ReadAllBytes(encryptedPath), null, DataProtectionScope.LocalMachine));
    }

    public ADProfile GetADProfileByHost(string host)
    {
      return ADProfiles.Find(p => string.Equals(p.Host, host, System.StringComparison.OrdinalIgnoreCase));
    }

    public APProfile GetAPProfileByIP(string ipAddress)
    {
      return APProfiles.Find(p => p.IPAddress == ipAddress);
    }

    public void UpdateAPProfileLastConnectionTimestamp(APProfile apProfile, System.DateTime timestamp)
    {
      apProfile.LastConnection = timestamp;
    }

    public IPFilter MatchesIPFilter(Logon logon)
    {
      return IPFilters.Find(f => f.Matches(logon.IPAddress));
    }

    public UserFilter MatchesUserFilter(Logon logon)
    {
      return UserFilters.Find(f => f.Matches(logon));
    }

    public GroupFilter MatchesGroupFilter(Logon logon)
    {
      return GroupFilters.Find(f => f.Matches(logon));
    }

    /// <summary>
    /// Groups are looked up when they are sent, or when a group filter needs them.
    /// </summary>
    public bool AreGroupsRequired()
    {
      return GroupOptions != GroupOption.DoNotSend || GroupFilters.Count > 0;
    }
  }
}
