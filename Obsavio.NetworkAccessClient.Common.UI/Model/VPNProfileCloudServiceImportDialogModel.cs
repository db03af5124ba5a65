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

        public VPNProfileCloudServiceImportDialogModel(CloudServiceSession cloudServiceSession)
        {
            _CloudServiceSession = cloudServiceSession;
            _VPNProfiles = new VPNProfiles();
        }

        /// <summary>
        /// Empty when the cloud service gave no list.
        /// </summary>
        public IEnumerable<VirtualWANEntryModel> GetVirtualWANList()
        {
            var list = new List<VirtualWANEntryModel>();
            foreach (VirtualWANEntry wan in _CloudServiceSession.DataProvider.GetAllConfigurations() ?? new List<VirtualWANEntry>())
            {
                list.Add(new VirtualWANEntryModel
                {
                    Name = wan.Name,
                    DisplayName = wan.DisplayName,
                    ResourceGroupName = wan.ResourceGroupName,
                    SubscriptionId = wan.SubscriptionId,
                    Gateways = (wan.Gateways ?? new List<GatewayEntry>()).ConvertAll(g => new GatewayEntryModel { Name = g.Name, UUid = g.UUid, HubName = g.HubName, RegionId = g.RegionId, RegionName = g.RegionName }),
                    Sites = (wan.Sites ?? new List<SiteEntry>()).ConvertAll(e => new SiteEntryModel { Name = e.Name, UUid = e.UUid, GatewayName = e.GatewayName, IPAddresses = string.Join(", ", e.IPAddresses ?? new List<string>()) })
                });
            }
            _Logger.Info("{0} virtual WANs listed", list.Count);
            return list;
        }

        public IEnumerable<GatewayEntryModel> GetGatewayList(VirtualWANEntryModel entry)
        {
            return entry?.Gateways ?? new List<GatewayEntryModel>();
        }

        public IEnumerable<SiteEntryModel> GetSiteList(VirtualWANEntryModel entry)
        {
            return entry?.Sites ?? new List<SiteEntryModel>();
        }

        /// <summary>
        /// ID and name of the stored profile of the context that the gateway's or site's
        /// configuration names; null when none is stored yet (or there is no configuration).
        /// </summary>
        public Tuple<int, string> GetProfileFromCGWUUid(CGWProfileType type, string cgwuuid, VPNProfileContext context)
        {
            VPNProfile cloudProfile = CreateProfile(type, cgwuuid, 0, context);
            VPNProfile stored = cloudProfile == null ? null : FindStoredProfile(cloudProfile);
            return stored == null ? null : Tuple.Create(stored.ID, stored.Name);
        }

        /// <summary>
        /// subProfileIndex selects one entry of the config named by cgwuuid; type says whether that
        /// config is a gateway or a site. The profile replaces the stored one of the same name, else
        /// gets the next free ID; null when the configuration could not be had.
        /// </summary>
        public VPNProfile ImportProfileFromConfig(CGWProfileType type, string cgwuuid, int subProfileIndex, VPNProfileContext context)
        {
            VPNProfile profile = CreateProfile(type, cgwuuid, subProfileIndex, context);
            if (profile == null)
            {
                return null;
            }
            VPNProfile stored = FindStoredProfile(profile);
            profile.ID = stored != null ? stored.ID : _VPNProfiles.GetNextID(context);
            _VPNProfiles.SaveProfile(profile);
            _Logger.Info("Profile {0} imported as {1} {2}", profile.Name, context, profile.ID);
            return profile;
        }

        private VPNProfile FindStoredProfile(VPNProfile cloudProfile)
        {
            return _VPNProfiles.GetAllProfiles(cloudProfile.Context).Find(p => p.Name == cloudProfile.Name);
        }

        private VPNProfile CreateProfile(CGWProfileType type, string cgwuuid, int subProfileIndex, VPNProfileContext context)
        {
            IDataProvider provider = _CloudServiceSession.DataProvider;
            string config = type == CGWProfileType.Site ? provider.GetClientConfigFromSiteUUid(cgwuuid) : provider.GetClientConfigFromGatewayUUid(cgwuuid);
            return provider.CreateVPNProfileFromConfig(config, subProfileIndex, context);
        }
    }
}
