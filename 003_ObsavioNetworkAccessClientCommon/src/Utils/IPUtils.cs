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
		public static string ParseCIDRNetworkAddress(string e)
		{
			char[] separator = new char[] {
				'/'
			};
			string[] array = e.Split(separator);
			// Input without a '/' throws IndexOutOfRangeException here, and anything after a
			// second '/' is ignored.
			int prefixLength = int.Parse(array[1]);
			IPAddress address = IPAddress.Parse(array[0]);
			IPAddress ipaddress = IPUtils.GenerateNetmask(prefixLength);
			return IPUtils.GenerateNetworkAddress(address, ipaddress).ToString();
		}
	}
}
