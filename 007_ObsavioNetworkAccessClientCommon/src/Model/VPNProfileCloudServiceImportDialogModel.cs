using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.WebApi;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    /// <summary>
    /// Backs the import dialog: lists Virtual WANs with their gateways and sites, and turns a
    /// chosen gateway UUid into a VPN profile.
    /// </summary>
    public class VPNProfileCloudServiceImportDialogModel
    {
        private static NLog.Logger _Logger = NLog.LogManager.GetLogger("VPNProfileCloudServiceImportDialogModel");

        private CloudServiceSession _CloudServiceSession;
        private VPNProfiles _VPNProfiles;

        public VPNProfileCloudServiceImportDialogModel(CloudServiceSession _CloudServiceSession)
        {
        }

        public IEnumerable<VirtualWANEntryModel> GetVirtualWANList()
        {
            return null;
        }

        public IEnumerable<GatewayEntryModel> GetGatewayList(VirtualWANEntryModel entry)
        {
            return null;
        }

        public IEnumerable<SiteEntryModel> GetSiteList(VirtualWANEntryModel entry)
        {
            return null;
        }

        public Tuple<int, string> GetProfileFromCGWUUid(CGWProfileType type, string cgwuuid, VPNProfileContext context)
        {
            return null;
        }

        /// <summary>
        /// subProfileIndex selects one entry of the config named by cgwuuid; type says whether that
        /// config is a gateway or a site.
        /// </summary>
        public VPNProfile ImportProfileFromConfig(CGWProfileType type, string cgwuuid, int subProfileIndex, VPNProfileContext context)
        {
            return null;
        }
    }
}
