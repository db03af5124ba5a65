namespace Obsavio.NetworkAccessClient.Common.Config
{
    /// <summary>
    /// Defines how the VPN client should call SetNetworkAddresses()
    /// on the VPN adapter during an connection setup.
    /// </summary>
    public enum VPNAdapterAddressAssignmentV4 : int
    {
        /// <summary>
        /// VPN Client won't set any network addresses sing SetNetworkAddresses()
        /// </summary>
        NoManual = 0,

        /// <summary>
        /// VPN Client will set an IPv4 address of 0.0.0.0 with
        /// DHCP server enabled via SetNetworkAddresses().
        /// </summary>
        InternalDHCP = 1,

        /// <summary>
        /// VPN Client will directly set the network address for the Virtual Adapter
        /// via WMI. Use this if for any reason the internal DHCP server is insufficient.
        /// </summary>
        DirectWMI = 2
    }
}
