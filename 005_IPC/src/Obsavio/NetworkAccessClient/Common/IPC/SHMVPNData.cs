using System.Runtime.InteropServices;

namespace Obsavio.NetworkAccessClient.Common.IPC
{
    #region Shared SHM Structs

    /// <summary>
    /// This layout is shared with other processes, so every offset and the size must match theirs
    /// exactly. Each string field holds 100 UTF-16 characters, which is 200 bytes, and one of those
    /// characters is the null terminator, so at most 99 characters are stored. For example, 12 +
    /// 200 = 212, 212 + 200 = 412, and 628 + 200 = 828, which is the total size.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 828, CharSet = CharSet.Unicode)]
    public struct SHMVPNData
    {
        /// <summary>
        /// This field holds an EVPNConnectState value stored as a plain int.
        /// </summary>
        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.I4)]
        public int ConnectState;

        [FieldOffset(4)]
        [MarshalAs(UnmanagedType.I4)]
        public int ProfileContext;

        [FieldOffset(8)]
        [MarshalAs(UnmanagedType.I4)]
        public int ProfileId;

        [FieldOffset(12)]
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string ClientId;

        [FieldOffset(212)]
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string VPNServerAddress;

        [FieldOffset(412)]
        [MarshalAs(UnmanagedType.I4)]
        public int VPNAlwaysOn;

        [FieldOffset(416)]
        [MarshalAs(UnmanagedType.I4)]
        public int FirewallActive;

        [FieldOffset(420)]
        [MarshalAs(UnmanagedType.I4)]
        public int Terminated;

        [FieldOffset(424)]
        [MarshalAs(UnmanagedType.I4)]
        public int IsError;

        [FieldOffset(428)]
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string StatusMessage;

        [FieldOffset(628)]
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string ProfileName;
    }
    #endregion

}
