/*
 * Names the kinds of file a selection can be limited to; All is zero.
 */
namespace Obsavio.NetworkAccessClient.Common.UI
{
    public enum FileSelectionType
    {
        All,
        ObsavioLicense,
        PKCS12,
        X509Certificate,
        ZIP,
        VPN,
        XML,
        VPNAndXML
    }
}
