using System.Security.Cryptography.X509Certificates;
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
            IssuerName = ca.IssuerName;
            Certificate = ca.Certificate;
        }

        public int ID { get; set; }
        public string CertificateName { get; set; }
        public string IssuerName { get; set; }
        public X509Certificate2 Certificate { get; set; }
        public string Data { get; set; }
        public System.Security.SecureString Password { get; set; }
    }
}
