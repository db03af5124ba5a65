using System;
using System.Security;

namespace VPNConnector.Source
{
    public enum PasswordChangeResult
    {
        Success,
        Failed,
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

        public PasswordChangeResult ChangePassword(int profileId, SecureString oldPassword, SecureString newPassword, SecureString confirmPassword)
        {
            throw new NotImplementedException();
        }
    }
}
