using System;
using System.Linq;
using System.Net;
using System.Xml.Serialization;

namespace Obsavio.DCAgent
{
  /// <summary>
  /// Logons from this address, or from this network in CIDR form (10.0.0.0/8), are not sent.
  /// </summary>
  public class IPFilter
  {
    [XmlAttribute]
    public string UserEnteredAddress { get; set; }

    [XmlAttribute]
    public string Description { get; set; }

    public bool Matches(string ipAddress)
    {
      string[] parts = (UserEnteredAddress ?? string.Empty).Trim().Split('/');
      IPAddress network, address;
      if (!System.Net.IPAddress.TryParse(parts[0], out network) || !System.Net.IPAddress.TryParse(ipAddress, out address))
      {
        return false;
      }
      if (parts.Length == 1)
      {
        return network.Equals(address);
      }
      int prefix = int.Parse(parts[1]);
      uint mask = prefix == 0 ? 0 : uint.MaxValue << (32 - prefix);
      return (ToUInt32(network) & mask) == (ToUInt32(address) & mask);
    }

    static uint ToUInt32(IPAddress address)
    {
      return address.GetAddressBytes().Aggregate(0u, (value, b) => (value << 8) | b);
    }
  }

  /// <summary>
  /// Logons of this user (a name, or DOMAIN\name) are not sent.
  /// </summary>
  public class UserFilter
  {
    [XmlAttribute]
    public string User { get; set; }

    [XmlAttribute]
    public string Description { get; set; }

    public bool Matches(Logon logon)
    {
      return string.Equals(User, logon.UserName, StringComparison.OrdinalIgnoreCase)
        || string.Equals(User, logon.Domain + "\\" + logon.UserName, StringComparison.OrdinalIgnoreCase);
    }
  }

  /// <summary>
  /// Logons of members of this group (its name or distinguished name) are not sent.
  /// </summary>
  public class GroupFilter
  {
    [XmlAttribute]
    public string Group { get; set; }

    [XmlAttribute]
    public string Description { get; set; }

    public bool Matches(Logon logon)
    {
      return logon.Groups != null && logon.Groups.Any(g =>
        string.Equals(Group, g.GroupName, StringComparison.OrdinalIgnoreCase)
        || string.Equals(Group, g.GroupDistinguishedName, StringComparison.OrdinalIgnoreCase));
    }
  }
}
