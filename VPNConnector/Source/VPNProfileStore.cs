using System.Collections.Generic;
using System.Linq;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.UI.Model;

namespace VPNConnector.Source
{
    /// <summary>
    /// The profiles that the connect and password change pages choose from, read through the
    /// profile provider, and the active one among them: the one chosen on the connect page, else
    /// the default profile, else the first.
    /// </summary>
    public class VPNProfileStore
    {
        private readonly IVPNProfileProvider profileProvider;
        private VPNProfileModel activeProfile;

        public VPNProfileStore(IVPNProfileProvider profileProvider)
        {
            this.profileProvider = profileProvider;
        }

        /// <summary>
        /// The current user's profiles; null until InitActiveProfile has read them.
        /// </summary>
        public IList<VPNProfileModel> LocalProfiles { get; private set; }

        /// <summary>
        /// The machine's profiles; null until InitActiveProfile has read them.
        /// </summary>
        public IList<VPNProfileModel> NonLocalProfileList { get; private set; }

        /// <summary>
        /// All listed profiles, Machine first; null until InitActiveProfile has read them.
        /// </summary>
        public IList<VPNProfileModel> Profiles { get; private set; }

        public void InitActiveProfile()
        {
            NonLocalProfileList = profileProvider.GetAllProfiles(VPNProfileContext.Machine).ToList();
            LocalProfiles = profileProvider.GetAllProfiles(VPNProfileContext.User).ToList();
            Profiles = NonLocalProfileList.Concat(LocalProfiles).ToList();
            activeProfile = Profiles.FirstOrDefault(p => activeProfile != null && p.Context == activeProfile.Context && p.Id == activeProfile.Id)
                ?? Profiles.FirstOrDefault(p => p.isDefaultProfile) ?? Profiles.FirstOrDefault();
        }

        /// <summary>
        /// The profile chosen on the connect page, which the password change applies to.
        /// </summary>
        public void SetActiveProfile(VPNProfileModel profile)
        {
            activeProfile = profile;
        }

        /// <summary>
        /// -1 when there is no active profile.
        /// </summary>
        public int GetActiveProfileId()
        {
            return activeProfile == null ? -1 : activeProfile.Id;
        }

        public VPNProfileModel GetCurrentProfile()
        {
            return activeProfile;
        }

        public void SaveConfig(VPNProfileModel profile)
        {
            profileProvider.SaveProfile(profile);
        }
    }
}
