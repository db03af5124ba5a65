using System.Collections.Generic;

namespace MainApp.Common.Helpers
{
    /// <summary>
    /// The client's configuration as the VPN tab reads it.
    /// </summary>
    public static class ClientConfigurationHelper2
    {
        public static ClientConfiguration Config { get; } = new ClientConfiguration();

        /// <summary>
        /// No management server hands a version to this client, so its version is supported.
        /// </summary>
        public static bool IsSupportedServerVersion { get; set; } = true;

        /// <summary>
        /// The system service authenticates each connection that it makes.
        /// </summary>
        public static bool NeedsAuthentication { get; set; } = true;

        public static void UpdateStatus(string status, bool isError)
        {
        }

        public static bool _DVContainsInstalledProfiles()
        {
            return false;
        }
    }

    public class ClientConfiguration
    {
        public ClientUser User { get; } = new ClientUser();

        public bool Restoring { get; set; }
    }

    public class ClientUser
    {
        public UserLevel UserLevel { get; set; }

        public string Username { get; set; }
    }

    public enum UserLevel
    {
        User,
        NetworkAdmin
    }

    public class User
    {
        public string Name { get; set; }

        public List<VPNProfile2> VPNProfiles { get; set; } = new List<VPNProfile2>();
    }

    public class VPNProfile2
    {
        public string Name { get; set; }
    }

    public enum StatusCode
    {
        AccessDenied,
        FileNotFound
    }
}
