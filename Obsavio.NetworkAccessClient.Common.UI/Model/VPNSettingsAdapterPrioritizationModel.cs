/*
 * Names the adapter prioritization choices None, First and Last; None is the default.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum VPNSettingsAdapterPrioritizationModel
    {
        None,
        First,
        Last
    }
}
