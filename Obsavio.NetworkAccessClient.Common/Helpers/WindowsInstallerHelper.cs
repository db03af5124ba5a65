using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Obsavio.NetworkAccessClient.Common.Config.Generic;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
    public class WindowsInstallerHelper
    {
        /// <summary>
        /// ERROR_INSTALL_SERVICE_FAILURE: the Windows Installer could not be reached.
        /// </summary>
        public const int ERROR_INSTALL_SERVICE_FAILURE = 1601;

        // Files of equal or older version are laid again and the machine's registry data rewritten.
        private const uint REINSTALLMODE_FILEEQUALVERSION = 0x8;
        private const uint REINSTALLMODE_MACHINEDATA = 0x80;

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern uint MsiReinstallProduct(string szProduct, uint dwReinstallMode);

        /// <summary>
        /// The product code of the installed client, which the installer writes beside the
        /// client's settings.
        /// </summary>
        private class InstalledProduct
        {
            [RegMap(RegKeyName.VPNSettings, "ProductCode", RegValueType.String, "")]
            public string ProductCode { get; set; }
        }

        /// <summary>
        /// Repairs the installed client, and with it the VPN adapter that it installs. Returns the
        /// installer's result: 0 on success, else a Windows Installer error code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int RepairVPNAdapter()
        {
            var product = new InstalledProduct();
            RegistryMapping.Load(product);
            try
            {
                return (int)MsiReinstallProduct(product.ProductCode, REINSTALLMODE_FILEEQUALVERSION | REINSTALLMODE_MACHINEDATA);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return ERROR_INSTALL_SERVICE_FAILURE;
            }
        }
    }
}
