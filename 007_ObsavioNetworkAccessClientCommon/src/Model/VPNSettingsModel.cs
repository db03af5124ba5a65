namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum VPNSettingsAdapterHandlingModel
    {
        /// <summary>
        /// EnableDisable is the zero default for adapter handling.
        /// </summary>
        EnableDisable,
        AlwaysOn,
        ConnectDisconnect
    }

    public enum VPNSettingsAdapterAddressAssignmentModel
    {
        /// <summary>
        /// NoManual is the zero default, so no manual assignment applies unless chosen.
        /// </summary>
        NoManual,
        InternalDHCP,
        DirectWMI
    }
}
