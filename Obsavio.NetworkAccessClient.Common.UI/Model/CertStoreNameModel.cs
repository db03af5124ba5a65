/*
 * Names three certificate store names; My is zero, the default of unset fields.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum CertStoreNameModel
    {
        My,
        Root,
        CertificateAuthority
    }
}
