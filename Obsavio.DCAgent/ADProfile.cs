using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Obsavio.DCAgent
{
  /// <summary>
  /// A directory host whose logons are watched, and the account used to reach it.
  /// </summary>
  public class ADProfile
  {
    public enum Status
    {
      DISCONNECTED,
      CONNECTING,
      CONNECTED,
      Error
    }

    public enum ServerLocation
    {
      LOCAL,
      REMOTE
    }

    [XmlAttribute]
    public string Host { get; set; }

    [XmlAttribute]
    public string Domain { get; set; }

    [XmlAttribute]
    public string AuthName { get; set; }

    [XmlAttribute, JsonIgnore]
    public string AuthPassword { get; set; }

    [XmlAttribute]
    public ServerLocation Location { get; set; } = ServerLocation.REMOTE;

    [XmlIgnore]
    public Status CurrentStatus { get; set; }

    [XmlIgnore]
    public string LastErrorMessage { get; set; }
  }
}
