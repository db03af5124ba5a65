using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Obsavio.DCAgent
{
  /// <summary>
  /// Paths, version and address helpers shared by the agent and its config tools.
  /// </summary>
  public static class Global
  {
    /// <summary>
    /// How groups are sent to the appliance being served (JSON carries names or DNs).
    /// </summary>
    public static GroupOption GroupOption;

    public static string ApplicationPath
    {
      get { return typeof(Global).Assembly.Location; }
    }

    public static string ApplicationVersion
    {
      get { return typeof(Global).Assembly.GetName().Version.ToString(); }
    }

    /// <summary>
    /// One settings file for the agent and both config tools, in the machine's common data folder.
    /// </summary>
    public static string SettingsPath
    {
      get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obsavio", "DCAgent", "Settings.xml"); }
    }

    public static UInt32 DateTimeToUnixTimestamp(DateTime dateTime)
    {
      return (UInt32)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    public static string GetLocalIPAddress()
    {
      try
      {
        IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
        return address == null ? "Unknown" : address.ToString();
      }
      catch (SocketException)
      {
        // A host name that no resolver knows.
        return "Unknown";
      }
    }

    public static string GetRemoteIPAddress(TcpClient tcpClient)
    {
      IPAddress address = ((IPEndPoint)tcpClient.Client.RemoteEndPoint).Address;
      return (address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString();
    }

    public static bool IsIPV4Address(string address)
    {
      IPAddress parsed;
      return IPAddress.TryParse(address, out parsed) && parsed.AddressFamily == AddressFamily.InterNetwork
        && address.Split('.').Length == 4;
    }

    /// <summary>
    /// The IPv4 address at the end of an IPv6 address (::ffff:10.0.0.5), or null.
    /// </summary>
    public static string ParseEmbeddedIPv4Address(string address)
    {
      IPAddress parsed;
      if (!IPAddress.TryParse(address, out parsed) || parsed.AddressFamily != AddressFamily.InterNetworkV6)
      {
        return null;
      }
      string tail = address.Substring(address.LastIndexOf(':') + 1);
      return IsIPV4Address(tail) ? tail : null;
    }

    public static bool IsPortAvailable(int port)
    {
      return !IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == port);
    }
  }
}
