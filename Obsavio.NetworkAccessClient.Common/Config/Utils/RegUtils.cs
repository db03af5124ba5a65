using System;
using System.Runtime.CompilerServices;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Microsoft.Win32;

namespace Obsavio.NetworkAccessClient.Common.Config.Utils
{
    public class RegUtils
    {

        /// <summary>
        /// Opening registry keys x86 (32-bit) vs x64 (64-bit)
        /// Applications running as WOW64 are redirected to HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node for HKLM\SOFTWARE and HKEY_CLASSES_ROOT\WOW6432NODE for HKCR.
        /// Applications running as WOW64 are layered on a 64-bit operating system and can access both 32-bit and 64-bit registry locations.
        /// The base key differs depending on the bitness of the client application when running the registry code to open registry keys that exist on both 32-bit
        /// and 64-bit systems. Additionally, the installers require special communication between a 32-bit and 64-bit installer.
        /// 
        /// If HKLM if not specific as argument to Registry.OpenRemoteBaseKey, Registry.OpenSubKey etc (then default HKEY_LOCAL_MACHINE is used).
        /// HKEY_LOCAL_MACHINE\Software\Wow6432Node
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RegistryKey GetNativeLocalMachineBaseKey()
        {
            // Only an x86 result keeps the default LocalMachine handle. Any other result,
            // including Unknown, opens the 64-bit view, so a 32-bit process is not redirected to
            // Wow6432Node.
            if (OSUtils.GetOSPlatform().Equals(OSPlatform.x86))
                return Registry.LocalMachine;
            else

                //HKLM is redirected to the 32-bit hive in Windows/SysWOW64 folder i.e Windows/syswow64/regedit
                //Only way to check 64-bt keys - but only for x64 assemblies 
                return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        }
    }
}
