using System.Collections.Generic;
using System.Linq;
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
        public static string RegPath { get { return RegKeyName.VPNSettings.GetStrRepresentation() + @"\Profiles"; } }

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
        /// The profiles of the context, by rising ID.
        /// </summary>
        public List<VPNProfile> GetAllProfiles(VPNProfileContext context)
        {
            return GetIds(context).Select(id => GetProfileById(context, id)).Where(p => p != null).ToList();
        }

        /// <summary>
        /// One more than the highest ID stored in the context.
        /// </summary>
        public int GetNextID(VPNProfileContext context)
        {
            return GetIds(context).DefaultIfEmpty(0).Max() + 1;
        }

        /// <summary>
        /// False when the context holds no profile of that ID.
        /// </summary>
        public bool RemoveProfile(VPNProfileContext context, int id)
        {
            using (RegistryKey key = GetBaseKey(context).OpenSubKey(RegPath, true))
            {
                if (key == null || !key.GetSubKeyNames().Contains(id.ToString()))
                    return false;
                key.DeleteSubKeyTree(id.ToString());
                return true;
            }
        }

        private static IEnumerable<int> GetIds(VPNProfileContext context)
        {
            using (RegistryKey key = GetBaseKey(context).OpenSubKey(RegPath))
            {
                var ids = new List<int>();
                foreach (string name in key?.GetSubKeyNames() ?? new string[0])
                    if (int.TryParse(name, out int id))
                        ids.Add(id);
                ids.Sort();
                return ids;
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
