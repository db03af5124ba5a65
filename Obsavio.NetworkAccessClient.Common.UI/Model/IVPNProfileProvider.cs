/*
 * Declares the profile store the UI works through: listing profiles or their descriptions for both
 * contexts or one, looking profiles up, checking for duplicates, and creating, saving and removing
 * them. It also reports the current default profile, parses a profile from a string id, and starts
 * or stops external monitoring. A profile is addressed by its context together with its int id,
 * since the same id can appear in each context.
 */
using System;
using System.Collections.Generic;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public interface IVPNProfileProvider
    {
        IEnumerable<VPNProfileModel> GetAllProfiles();

        IEnumerable<VPNProfileModel> GetAllProfiles(VPNProfileContext context);

        IEnumerable<Tuple<VPNProfileContext, int, string>> GetAllProfileDescriptions();

        IEnumerable<Tuple<VPNProfileContext, int, string>> GetAllProfileDescriptions(VPNProfileContext context);

        VPNProfileModel GetProfileById(VPNProfileContext context, int id);

        bool ProfileExists(VPNProfileContext context, int id);

        bool IsDuplicate(VPNProfileContext context, int id, string description);

        int SaveProfile(VPNProfileModel profile);

        bool RemoveProfile(VPNProfileModel profile, VPNProfileDeleteMode deleteMode);

        /// <summary>
        /// Does the same as removing by model; deleteMode chooses whether remembered credentials
        /// are removed too.
        /// </summary>
        bool RemoveProfile(VPNProfileContext context, int id, VPNProfileDeleteMode deleteMode);

        int CreateProfile(VPNProfileModel profile);

        bool IsUserContextProfilesEnabled();

        Tuple<VPNProfileContext, int> GetCurrentDefaultVPNProfile();

        Tuple<VPNProfileContext, int> GetVPNProfileFromStringId(string stringId);

        void StartExternalMonitoring();

        void StopExternalMonitoring();
    }
}
