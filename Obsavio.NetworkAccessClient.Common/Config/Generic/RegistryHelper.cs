using System;

namespace Obsavio.NetworkAccessClient.Common.Config.Generic
{
    /// <summary>
    /// Key name (Registry path) to use for RegistryUtils calls that get or set keys.
    /// </summary>
    public enum RegKeyName
    {
        /// <summary>
        /// HKLM/Software/Obsavio/ObsavioNAC
        /// </summary>
        HASettings,

        /// <summary>
        /// HKCU/Software/Obsavio/ObsavioVPN
        /// </summary>
        VPNSettings,

        /// <summary>
        /// HKLM/Software/Obsavio/PolicyServer
        /// </summary>
        PolSrv,

        /// <summary>
        /// Unspecified. Use in Policy Server only. Checks HKLM first and then HKCU.
        /// Also defaults for write operations to HKLM
        /// </summary>
        Unspecified,

        /// <summary>
        /// CU Registry
        /// </summary>
        CUSettings
    }

    public static class RegKeyNameExtensions
    {
        /// <summary>
        /// Sub-key path of the key name, below the hive that the caller opens.
        /// </summary>
        public static string GetStrRepresentation(this RegKeyName keyName)
        {
            switch (keyName)
            {
                case RegKeyName.HASettings:
                    return @"Software\Obsavio\ObsavioNAC";
                case RegKeyName.PolSrv:
                case RegKeyName.Unspecified:
                    return @"Software\Obsavio\PolicyServer";
                default:
                    return @"Software\Obsavio\ObsavioVPN";
            }
        }
    }

    /// <summary>
    /// Registry value type
    /// </summary>
    public enum RegValueType
    {
        /// <summary>
        /// DWORD
        /// </summary>
        DWORD,

        /// <summary>
        /// String Value
        /// </summary>
        String,

        /// <summary>
        /// Binary value
        /// </summary>
        Binary
    }
}
