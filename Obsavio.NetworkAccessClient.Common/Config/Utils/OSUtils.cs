using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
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
            OSType osType = OSType.Unknown;
            try
            {
                // ProductType 1 is a workstation; 2 (domain controller) and 3 are servers.
                using (var searcher = new ManagementObjectSearcher("SELECT ProductType FROM Win32_OperatingSystem"))
                    foreach (ManagementBaseObject os in searcher.Get())
                        osType = Convert.ToUInt32(os["ProductType"]) == 1 ? OSType.Workstation : OSType.Server;
            }
            catch (Exception)
            {
                // No WMI on this host.
            }
            return osType;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OSVersion GetOSVersion()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return OSVersion.Unknown;

            // Environment.OSVersion reports 6.2 to applications without a manifest, so the
            // version is read from the registry. Windows 11 keeps major version 10 and starts at
            // build 22000.
            using (RegistryKey key = RegUtils.GetNativeLocalMachineBaseKey().OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                int build;
                if (key == null || !(key.GetValue("CurrentMajorVersionNumber") is int major) || major != 10
                    || !int.TryParse(key.GetValue("CurrentBuildNumber") as string, out build))
                    return OSVersion.Unknown;
                return build >= 22000 ? OSVersion.Windows11 : OSVersion.Windows10;
            }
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
            try
            {
                ushort processMachine, nativeMachine;
                if (IsWow64Process2(Process.GetCurrentProcess().Handle, out processMachine, out nativeMachine))
                {
                    switch (nativeMachine)
                    {
                        case 0x014c: return OSPlatform.x86;
                        case 0x8664: return OSPlatform.AMD64;
                        case 0xAA64: return OSPlatform.ARM64;
                        default: return OSPlatform.Unsupported;
                    }
                }
            }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
                // Before Windows 10, or not on Windows: fall back to the processor architecture.
            }

            switch (RuntimeInformation.OSArchitecture)
            {
                case Architecture.X86: return OSPlatform.x86;
                case Architecture.X64: return OSPlatform.AMD64;
                case Architecture.Arm64: return OSPlatform.ARM64;
                default: return OSPlatform.Unsupported;
            }
        }
    }
}
