/*
 * Names the profile auth types the UI offers; UsernamePassword is zero, the default.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum VPNProfileAuthTypeModel
    {
        UsernamePassword,
        Certificate,
        CertificateAndUserNamePassword,
        ObsavioAuthentication,
        SAML
    }
}
