using System;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    public class VPNMisc
    {
        /// <summary>
        /// Static, so one value is shared process-wide; it starts enabled until set false.
        /// </summary>
        public static bool WebView2DeleteAllCookiesEnabled { get; set; } = true;

        public static void SetVPNProfileSorting(VPNProfileSortType e, VPNProfileSortOrder o){}

        public static Tuple<VPNProfileSortType, VPNProfileSortOrder> GetVPNProfileSorting()
        {
            return null;
        }
    }
}
