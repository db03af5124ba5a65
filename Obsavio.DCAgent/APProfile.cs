using System;
using System.Xml.Serialization;

namespace Obsavio.DCAgent
{
  /// <summary>
  /// An appliance allowed to fetch logons, and when it last did.
  /// </summary>
  public class APProfile
  {
    [XmlAttribute]
    public string IPAddress { get; set; }

    [XmlAttribute]
    public string Description { get; set; }

    [XmlIgnore]
    public DateTime LastConnection { get; set; }
  }
}
