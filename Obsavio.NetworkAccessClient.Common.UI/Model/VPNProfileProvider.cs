using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using NLog;

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    /// <summary>
    /// The profiles of the store (VPNProfiles) in the contexts that the filter names. The callback
    /// given at construction is called when the profiles change outside the UI while monitoring.
    /// </summary>
    public class VPNProfileProvider : IVPNProfileProvider
    {
        private static Logger logger = LogManager.GetLogger("VPNProfileProvider");

        private readonly VPNProfiles profiles = new VPNProfiles();
        private readonly VPNProfileSearchFilter filter;
        private readonly Action callback;
        private RegistryChangeMonitor machineMonitor;
        private RegistryChangeMonitor userMonitor;

        public VPNProfileProvider(VPNProfileSearchFilter filter = VPNProfileSearchFilter.All, Action callback = null)
        {
            this.filter = filter;
            this.callback = callback;
        }

        private IEnumerable<VPNProfileContext> Contexts
        {
            get
            {
                if (filter != VPNProfileSearchFilter.User)
                    yield return VPNProfileContext.Machine;
                if (filter != VPNProfileSearchFilter.Machine)
                    yield return VPNProfileContext.User;
            }
        }

        public IEnumerable<VPNProfileModel> GetAllProfiles()
        {
            return Contexts.SelectMany(GetAllProfiles).ToList();
        }

        public IEnumerable<VPNProfileModel> GetAllProfiles(VPNProfileContext context)
        {
            return profiles.GetAllProfiles(context).Select(p => new VPNProfileModel(p)).ToList();
        }

        public IEnumerable<Tuple<VPNProfileContext, int, string>> GetAllProfileDescriptions()
        {
            return Contexts.SelectMany(GetAllProfileDescriptions).ToList();
        }

        public IEnumerable<Tuple<VPNProfileContext, int, string>> GetAllProfileDescriptions(VPNProfileContext context)
        {
            return profiles.GetAllProfiles(context).Select(p => Tuple.Create(context, p.ID, p.Name)).ToList();
        }

        public VPNProfileModel GetProfileById(VPNProfileContext context, int id)
        {
            VPNProfile profile = profiles.GetProfileById(context, id);
            return profile == null ? null : new VPNProfileModel(profile);
        }

        public bool ProfileExists(VPNProfileContext context, int id)
        {
            return profiles.GetProfileById(context, id) != null;
        }

        public bool IsDuplicate(VPNProfileContext context, int id, string description)
        {
            return profiles.GetAllProfiles(context).Any(p => p.ID != id && string.Equals(p.Name, description, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A profile without an ID (0) is created with the next free one.
        /// </summary>
        public int SaveProfile(VPNProfileModel profile)
        {
            if (profile.Id == 0)
                return CreateProfile(profile);
            profile.VPNProfileConfig.IsDefault = profile.IsDefault;
            profiles.SaveProfile(profile.VPNProfileConfig);
            return profile.Id;
        }

        public bool RemoveProfile(VPNProfileModel profile, VPNProfileDeleteMode deleteMode)
        {
            return RemoveProfile(profile.Context, profile.Id, deleteMode);
        }

        public bool RemoveProfile(VPNProfileContext context, int id, VPNProfileDeleteMode deleteMode)
        {
            if (deleteMode == VPNProfileDeleteMode.DeleteCredentials)
                CredentialsUtil.Instance.DeletePasswordFromWindowsCredentialsEntry();
            bool removed = profiles.RemoveProfile(context, id);
            logger.Info("Profile {0} {1} removed: {2}", context, id, removed);
            return removed;
        }

        public int CreateProfile(VPNProfileModel profile)
        {
            profile.VPNProfileConfig.ID = profiles.GetNextID(profile.Context);
            return SaveProfile(profile);
        }

        public bool IsUserContextProfilesEnabled()
        {
            var settings = new VPNClientSettings();
            settings.Read();
            return settings.AllowUserContextProfiles;
        }

        /// <summary>
        /// The first listed profile marked as default, Machine profiles first; null when none is.
        /// </summary>
        public Tuple<VPNProfileContext, int> GetCurrentDefaultVPNProfile()
        {
            VPNProfileModel profile = GetAllProfiles().FirstOrDefault(p => p.isDefaultProfile);
            return profile == null ? null : Tuple.Create(profile.Context, profile.Id);
        }

        /// <summary>
        /// The string form is the context's name and the ID, as in "Machine:4" or "user:2"; null
        /// when the string is not of that form or no such profile is listed.
        /// </summary>
        public Tuple<VPNProfileContext, int> GetVPNProfileFromStringId(string stringId)
        {
            string[] parts = (stringId ?? "").Split(':');
            if (parts.Length != 2
                || !Enum.TryParse(parts[0].Trim(), true, out VPNProfileContext context) || !Enum.IsDefined(typeof(VPNProfileContext), context)
                || !int.TryParse(parts[1].Trim(), out int id)
                || !Contexts.Contains(context) || !ProfileExists(context, id))
                return null;
            return Tuple.Create(context, id);
        }

        public void StartExternalMonitoring()
        {
            StopExternalMonitoring();
            machineMonitor = StartMonitor(RegUtils.GetNativeLocalMachineBaseKey());
            userMonitor = StartMonitor(Registry.CurrentUser);
        }

        public void StopExternalMonitoring()
        {
            machineMonitor?.Dispose();
            userMonitor?.Dispose();
            machineMonitor = userMonitor = null;
        }

        private RegistryChangeMonitor StartMonitor(RegistryKey baseKey)
        {
            var monitor = new RegistryChangeMonitor(baseKey, VPNProfiles.RegPath);
            monitor.Changed += (sender, e) => callback?.Invoke();
            monitor.Start();
            return monitor;
        }
    }
}
