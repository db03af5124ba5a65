namespace Obsavio.NetworkAccessClient.Common.UI
{
    /// <summary>
    /// The various status (connect) states available. Needs to be in sync with <see cref="VPNServiceConnectionStatus"/>.
    /// </summary>
    public enum VPNServiceStatusConnectState
    {
        /// <summary>
        /// Members carry implicit values from zero in declaration order, so Disconnected is the
        /// default and reordering changes every stored or compared value.
        /// </summary>
        Disconnected,
        Connecting,
        Connected,
        Disconnecting,
        Reconnecting,
        TerminatePending,
    }

    /// <summary>
    /// The <see cref="VPNProfileContext"/> an available VPN service profile can be from. Needs to be in sync with <see cref="VPNProfileContext"/>.
    /// </summary>
    public enum VPNServiceStatusProfileContext
    {
        /// <summary>
        /// Kept in the same order as VPNProfileContext so values can be cast across; Machine is the
        /// zero default.
        /// </summary>
        Machine,
        User,
    }

    /// <summary>
    /// The various auth types supported. Needs to be in sync with <see cref="VPNProfileAuthType"/>.
    /// </summary>
    public enum VPNServiceStatusProfileAuthType
    {
        /// <summary>
        /// Order matters when mapped by value to VPNProfileAuthType; Obsavio is the default for an
        /// unset field.
        /// </summary>
        Obsavio,
        X509,
        UserPassword,
        SAML,
    }

    /// <summary>
    /// A public interface for the relevant status fields from a <see cref="VPNService.VPNServiceUI"/> instance.
    /// </summary>
    public interface IVPNServiceStatus : System.IEquatable<IVPNServiceStatus>
    {
        /// <summary>
        /// Flag whether the VPN service is available - telemetry for this will be required
        /// for more specific tracking, as we can't delineate between 'app couldn't talk to
        /// service' and 'service was unavailable before getting a request from the client app.'
        /// </summary>
        bool IsServiceAvailable { get; }

        /// <summary>
        /// The current connect state of the VPN service.
        /// </summary>
        VPNServiceStatusConnectState ConnectState { get; }

        /// <summary>
        /// Only meaningful while a profile is active; Machine is reported when the field was never
        /// set.
        /// </summary>
        VPNServiceStatusProfileContext ProfileContext { get; }

        /// <summary>
        /// Id set by user - not a MongoDB ObjectId.
        /// </summary>
        int ProfileId { get; }

        /// <summary>
        /// Description set by user.
        /// If null it means we're disconnected!
        /// </summary>
        string ProfileName { get; }

        /// <summary>
        /// Client ID set by user
        /// If null it means we're disconnected.
        /// </summary>
        string ClientId { get; }

        /// <summary>
        /// Merged (wanted + real) result for configured VPN server address.
        /// If null it means we're disconnected!
        /// </summary>
        string VPNServerAddress { get; }

        /// <summary>
        /// Read together with ProfileContext and ProfileId; a zero default reads as Obsavio even
        /// when disconnected.
        /// </summary>
        VPNServiceStatusProfileAuthType ProfileAuthType { get; }

        /// <summary>
        /// True if current profile is set to 'VPN always on.'
        /// </summary>
        bool IsVPNAlwaysOn { get; }

        /// <summary>
        /// True if current profile is configured to use a strict Windows firewall.
        /// </summary>
        bool IsFirewallActive { get; }

        /// <summary>
        /// True if the service is terminated and cannot be recalled before an operating system restart.
        /// </summary>
        bool IsTerminated { get; }

        /// <summary>
        /// Any error state recorded.
        /// </summary>
        int IsError { get; }

        /// <summary>
        /// Any status message (like token renewal in progress, for example.)
        /// </summary>
        string StatusMessage { get; }
    }

    /// <summary>
    /// A public interface for a provider of a <see cref="VPNServiceBusinessLogic.VPNClient"/>'s status information.
    /// </summary>
    public interface IVPNServiceStatusProvider
    {
        /// <summary>
        /// Start the status polling between the UI and the service.
        /// </summary>
        void Start();

        /// <summary>
        /// Stop the status polling.
        /// </summary>
        void Stop();

        /// <summary>
        /// Replaces the cached Status so the UI can push a result it already holds without waiting
        /// for the next poll.
        /// </summary>
        void UpdateFromStatus(IVPNServiceStatus status);

        /// <summary>
        /// Callers should expect the last polled or pushed snapshot, compared through IEquatable to
        /// detect changes.
        /// </summary>
        IVPNServiceStatus Status { get; }

        /// <summary>
        /// Raised with the new Status each time it changes.
        /// </summary>
        event System.Action<IVPNServiceStatus> StatusChanged;
    }
}
