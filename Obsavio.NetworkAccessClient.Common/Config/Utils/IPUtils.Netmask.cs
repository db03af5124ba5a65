using System;
using System.Net;

namespace Obsavio.NetworkAccessClient.Common.Config.Utils
{
	public partial class IPUtils
	{
		/// <summary>
		/// IPv4 netmask of the prefix length, 20 giving 255.255.240.0.
		/// </summary>
		public static IPAddress GenerateNetmask(int prefixLength)
		{
			if (prefixLength < 0 || prefixLength > 32)
				throw new ArgumentOutOfRangeException("prefixLength");
			uint mask = prefixLength == 0 ? 0 : uint.MaxValue << (32 - prefixLength);
			return new IPAddress(new byte[] { (byte)(mask >> 24), (byte)(mask >> 16), (byte)(mask >> 8), (byte)mask });
		}

		/// <summary>
		/// The address with every bit outside the mask cleared.
		/// </summary>
		public static IPAddress GenerateNetworkAddress(IPAddress address, IPAddress subnetMask)
		{
			byte[] addressBytes = address.GetAddressBytes();
			byte[] maskBytes = subnetMask.GetAddressBytes();
			if (addressBytes.Length != maskBytes.Length)
				throw new ArgumentException("Address and subnet mask are of different families");
			for (int i = 0; i < addressBytes.Length; i++)
				addressBytes[i] &= maskBytes[i];
			return new IPAddress(addressBytes);
		}
	}
}
