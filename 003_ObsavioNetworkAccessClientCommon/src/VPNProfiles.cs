using Microsoft.Win32;
using Obsavio.NetworkAccessClient.Common.Config.Generic;
using Obsavio.NetworkAccessClient.Common.Config.Utils;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    /// <summary>
    /// The profile store: one sub-key a profile, named by its ID, under the client's key in HKLM
    /// for Machine profiles and in HKCU for User profiles.
    /// </summary>
    public class VPNProfiles
    {
        private static string RegPath { get { return RegKeyName.VPNSettings.GetStrRepresentation() + @"\Profiles"; } }

        private static RegistryKey GetBaseKey(VPNProfileContext context)
        {
            return context == VPNProfileContext.Machine ? RegUtils.GetNativeLocalMachineBaseKey() : Registry.CurrentUser;
        }

        /// <summary>
        /// Null when the context holds no profile of that ID.
        /// </summary>
        public VPNProfile GetProfileById(VPNProfileContext context, int id)
        {
            using (RegistryKey key = GetBaseKey(context).OpenSubKey(RegPath + @"\" + id))
            {
                if (key == null)
                    return null;
                var profile = new VPNProfile { ID = id, Context = context };
                RegistryMapping.Load(profile, key);
                return profile;
            }
        }

        /// <summary>
        /// Writes the profile under its Context and ID, over any profile stored there.
        /// </summary>
        public void SaveProfile(VPNProfile profile)
        {
            using (RegistryKey key = GetBaseKey(profile.Context).CreateSubKey(RegPath + @"\" + profile.ID))
                RegistryMapping.Write(profile, key);
        }
    }
}
