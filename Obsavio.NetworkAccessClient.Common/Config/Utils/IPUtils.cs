/*
 * Takes a CIDR string, parses its address and prefix length, and returns the text of the network
 * address built by the netmask and network-address helpers.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Obsavio.NetworkAccessClient.Common.Config.Utils
{
	public partial class IPUtils
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ParseCIDRNetworkAddress(string cidr)
		{
			string[] parts = cidr.Split('/');
			// If the input has no slash, parts[1] throws IndexOutOfRangeException. A non-numeric
			// prefix makes int.Parse throw FormatException.
			int prefixLength = int.Parse(parts[1]);
			IPAddress address = IPAddress.Parse(parts[0]);
			IPAddress netmask = IPUtils.GenerateNetmask(prefixLength);
			return IPUtils.GenerateNetworkAddress(address, netmask).ToString();
		}
	}
}
