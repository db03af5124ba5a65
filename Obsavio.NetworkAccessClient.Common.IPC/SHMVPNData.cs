using System.Runtime.InteropServices;

namespace Obsavio.NetworkAccessClient.Common.IPC
{
    #region Shared SHM Structs

    /// <summary>
    /// This layout is shared with other processes, so every offset and the size must match theirs
    /// exactly. Each string field holds 100 UTF-16 characters, which is 200 bytes, and one of those
    /// characters is the null terminator, so at most 99 characters are stored. For example, 12 +
    /// 200 = 212, 212 + 200 = 412, and 628 + 200 = 828, which is the total size. The fields are
    /// sequential with Pack 1, which gives the marshaller those offsets; an explicit layout would
    /// put the strings' references at offsets that a 64-bit runtime refuses to load.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 828, CharSet = CharSet.Unicode)]
    public struct SHMVPNData
    {
        /// <summary>
        /// The named shared memory in which the system service publishes this block.
        /// </summary>
        public const string SharedMemoryName = @"Global\ObsavioVPNData";

        /// <summary>
        /// This field holds an EVPNConnectState value stored as a plain int.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int ConnectState;

        [MarshalAs(UnmanagedType.I4)]
        public int ProfileContext;

        [MarshalAs(UnmanagedType.I4)]
        public int ProfileId;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string ClientId;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string VPNServerAddress;

        [MarshalAs(UnmanagedType.I4)]
        public int VPNAlwaysOn;

        [MarshalAs(UnmanagedType.I4)]
        public int FirewallActive;

        [MarshalAs(UnmanagedType.I4)]
        public int Terminated;

        [MarshalAs(UnmanagedType.I4)]
        public int IsError;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string StatusMessage;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string ProfileName;
    }
    #endregion

}
