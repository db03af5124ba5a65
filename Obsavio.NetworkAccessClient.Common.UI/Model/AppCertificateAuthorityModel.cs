using Obsavio.NetworkAccessClient.Common.Config;

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    /// <summary>
    /// An app CA as the settings list shows it. Data is what a new CA is added from: the path of
    /// a certificate file or PEM text, with the password of a PKCS#12 file.
    /// </summary>
    public class AppCertificateAuthorityModel
    {
        public AppCertificateAuthorityModel()
        {
        }

        public AppCertificateAuthorityModel(AppCertificateAuthority ca)
        {
            ID = ca.ID;
            CertificateName = ca.CertificateName;
        }

        public int ID { get; set; }
        public string CertificateName { get; set; }
        public string Data { get; set; }
        public System.Security.SecureString Password { get; set; }
    }
}
