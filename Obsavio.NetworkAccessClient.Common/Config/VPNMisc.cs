/*
 * Stores the VPN profile list's sort column and direction through the registry-mapped
 * ProfileSorting class, and holds a process-wide WebView2 cookie-deletion flag.
 */
using System;
using Obsavio.NetworkAccessClient.Common.Config.Generic;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    public class VPNMisc
    {
        /// <summary>
        /// Static with a true initializer, so this flag is shared across the process and stays on
        /// until some caller turns it off.
        /// </summary>
        public static bool WebView2DeleteAllCookiesEnabled { get; set; } = true;

        /// <summary>
        /// The profile list's sort column and direction, stored with the VPN settings.
        /// </summary>
        private class ProfileSorting
        {
            [RegMap(RegKeyName.VPNSettings, "ProfileSortType", RegValueType.DWORD, VPNProfileSortType.Description)]
            public VPNProfileSortType SortType { get; set; }

            [RegMap(RegKeyName.VPNSettings, "ProfileSortOrder", RegValueType.DWORD, VPNProfileSortOrder.Ascending)]
            public VPNProfileSortOrder SortOrder { get; set; }
        }

        /// <summary>
        /// A throwaway ProfileSorting instance carries both values, so one Write call stores the
        /// sort column and direction together.
        /// </summary>
        public static void SetVPNProfileSorting(VPNProfileSortType sortType, VPNProfileSortOrder sortOrder)
        {
            RegistryMapping.Write(new ProfileSorting { SortType = sortType, SortOrder = sortOrder });
        }

        public static Tuple<VPNProfileSortType, VPNProfileSortOrder> GetVPNProfileSorting()
        {
            var sorting = new ProfileSorting();
            // Load fills the new instance from its RegMap-attributed properties before both values
            // are packed into the returned tuple.
            RegistryMapping.Load(sorting);
            return Tuple.Create(sorting.SortType, sorting.SortOrder);
        }
    }
}
