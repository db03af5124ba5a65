using System;

namespace Obsavio.NetworkAccessClient.Common.Config.Utils
{
    /// <summary>
    /// Platform type enum.
    /// </summary>
    public enum OSPlatform : int
    {
        /// <summary>
        /// Auto detect platform
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Setup for target platform
        /// </summary>
        TargetHost = 1,

        /// <summary>
        /// Intel x86
        /// </summary>
        Intel = 2,

        /// <summary>
        /// AMD 64 bit (incl Intel compatible)
        /// </summary>
        AMD64 = 3,
        /// <summary>
        /// ARM 64 bit
        /// </summary>
        ARM64 = 4,

        /// <summary>
        /// This version of Windows is unsupported
        /// </summary>
        Unsupported = 5,

        /// <summary>
        /// x86 (32-bit)
        /// </summary>
        x86 = 6
    }

    /// <summary>
    /// OS Version
    /// </summary>
    public enum OSVersion : int
    {
        /// <summary>
        /// Windows 10 Family
        /// </summary>
        Windows10 = 0,

        /// <summary>
        /// Windows 11 Family
        /// </summary>
        Windows11 = 1,

        /// <summary>
        /// Not a supported Windows version, or not detected
        /// </summary>
        Unknown = 2
    }

    /// <summary>
    /// OS Type
    /// </summary>
    public enum OSType : int
    {
        /// <summary>
        /// Desktop - Win10 supported
        /// </summary>
        Workstation = 0,

        /// <summary>
        /// Server - Win 2012R2/2016 supported
        /// </summary>
        Server = 1,

        /// <summary>
        /// Not detected
        /// </summary>
        Unknown = 2
    }
}
