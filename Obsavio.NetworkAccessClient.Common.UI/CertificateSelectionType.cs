/*
 * Names two certificate selection modes; All is zero, the default value.
 */
namespace Obsavio.NetworkAccessClient.Common.UI
{
    public enum CertificateSelectionType
    {
        All,
        EKU_ClientAuthentication
    }
}
