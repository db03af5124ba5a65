using System;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using System.Management;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace Obsavio.NetworkAccessClient.Common.Config.Utils
{
    public class OSUtils
    {
        /// <summary>
        /// Both outputs are IMAGE_FILE_MACHINE codes, and pProcessMachine is 0 when the process is
        /// not under WOW64. This import is missing on Windows versions before Windows 10, where
        /// calling it throws EntryPointNotFoundException.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        static extern bool IsWow64Process2(IntPtr hProcess, out ushort pProcessMachine, out ushort pNativeMachine);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OSType GetOSType()
        {
            OSType oSType = OSType.Unknown;
            return oSType;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OSVersion GetOSVersion()
        {
            return OSVersion.Unknown;
        }

        /// <summary>
        /// Return OS platform (x86 (32-bit) vs ARM64/x64 (64-bit) using ProcessorArchitecture property 
        /// This will need to be changed if we support other architectures and guaranteed won't work on older version of Windows
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OSPlatform GetOSPlatform()
        {
            // Registry helpers treat every result except x86 as 64-bit, so Unknown selects the
            // 64-bit registry view.
            return OSPlatform.Unknown;
        }
    }
}
