/*
 * Names the two certificate store locations; CurrentUser is zero, the default.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum CertStoreLocationModel
    {
        CurrentUser,
        LocalMachine
    }
}
