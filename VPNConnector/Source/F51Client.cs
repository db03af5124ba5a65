using System.Linq;
using System.Security;
using GalaSoft.MvvmLight.Ioc;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using VPNConnector.ViewModel;

namespace VPNConnector.Source
{
    public enum PasswordChangeResult
    {
        Success,
        Failed,
        PasswordsDoNotMatch,
    }

    /// <summary>
    /// Changes the password of a profile's user at the VPN server, through the system service.
    /// </summary>
    public class F51Client
    {
        private VPNProfileStore profileStore;

        public void LoadConfigFile(VPNProfileStore profileStore)
        {
            this.profileStore = profileStore;
        }

        /// <summary>
        /// The new password must be given twice alike; the service checks the old one. The
        /// profile is the store's active one when it has this id, else the first listed of it.
        /// </summary>
        public PasswordChangeResult ChangePassword(int profileId, SecureString oldPassword, SecureString newPassword, SecureString confirmPassword)
        {
            newPassword = newPassword ?? new SecureString();
            if (!newPassword.IsEqualTo(confirmPassword ?? new SecureString()))
                return PasswordChangeResult.PasswordsDoNotMatch;

            VPNProfileModel profile = profileStore.GetCurrentProfile();
            if (profile == null || profile.Id != profileId)
                profile = profileStore.Profiles?.FirstOrDefault(p => p.Id == profileId);
            if (profile == null)
                return PasswordChangeResult.Failed;

            VPNConnectionHelper connectionHelper = SimpleIoc.Default.GetInstance<VPNConnectionHelper>();
            return connectionHelper.ChangePassword(profile.VPNProfileConfig, oldPassword ?? new SecureString(), newPassword)
                ? PasswordChangeResult.Success : PasswordChangeResult.Failed;
        }
    }
}
