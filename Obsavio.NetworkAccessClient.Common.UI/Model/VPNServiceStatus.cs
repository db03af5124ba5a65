using Obsavio.NetworkAccessClient.Common.IPC;

namespace Obsavio.NetworkAccessClient.Common.UI.Model {
    /// <summary>
    /// One snapshot of the system service's status, as its SHMVPNData block holds it.
    /// </summary>
    public class VPNServiceStatus : IVPNServiceStatus {
        /// <summary>
        /// The status while the service cannot be reached.
        /// </summary>
        public static readonly VPNServiceStatus Unavailable = new VPNServiceStatus();

        private VPNServiceStatus() {
        }

        public VPNServiceStatus(SHMVPNData data, VPNServiceStatusProfileAuthType profileAuthType) {
            IsServiceAvailable = true;
            ConnectState = (VPNServiceStatusConnectState)data.ConnectState;
            ProfileContext = (VPNServiceStatusProfileContext)data.ProfileContext;
            ProfileId = data.ProfileId;
            ProfileName = NullIfEmpty(data.ProfileName);
            ClientId = NullIfEmpty(data.ClientId);
            VPNServerAddress = NullIfEmpty(data.VPNServerAddress);
            ProfileAuthType = profileAuthType;
            IsVPNAlwaysOn = data.VPNAlwaysOn != 0;
            IsFirewallActive = data.FirewallActive != 0;
            IsTerminated = data.Terminated != 0;
            IsError = data.IsError;
            StatusMessage = data.StatusMessage;
        }

        public bool IsServiceAvailable { get; }
        public VPNServiceStatusConnectState ConnectState { get; }
        public VPNServiceStatusProfileContext ProfileContext { get; }
        public int ProfileId { get; }
        public string ProfileName { get; }
        public string ClientId { get; }
        public string VPNServerAddress { get; }
        public VPNServiceStatusProfileAuthType ProfileAuthType { get; }
        public bool IsVPNAlwaysOn { get; }
        public bool IsFirewallActive { get; }
        public bool IsTerminated { get; }
        public int IsError { get; }
        public string StatusMessage { get; }

        public bool Equals(IVPNServiceStatus other) {
            return other != null && IsServiceAvailable == other.IsServiceAvailable && ConnectState == other.ConnectState
                && ProfileContext == other.ProfileContext && ProfileId == other.ProfileId && ProfileName == other.ProfileName
                && ClientId == other.ClientId && VPNServerAddress == other.VPNServerAddress && ProfileAuthType == other.ProfileAuthType
                && IsVPNAlwaysOn == other.IsVPNAlwaysOn && IsFirewallActive == other.IsFirewallActive && IsTerminated == other.IsTerminated
                && IsError == other.IsError && StatusMessage == other.StatusMessage;
        }

        /// <summary>
        /// The block holds an empty string where the service has no value; the status gives null.
        /// </summary>
        private static string NullIfEmpty(string value) {
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
