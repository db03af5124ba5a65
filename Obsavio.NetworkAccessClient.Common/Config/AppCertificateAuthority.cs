using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Obsavio.NetworkAccessClient.Common.Config.Generic;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using System.Security.Cryptography.X509Certificates;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    public class AppCertificateAuthority
    {
        /// <summary>
        /// The setter is private. Parse and ParseFromFile receive the ID as an argument.
        /// </summary>
        public int ID { get; private set; }

        private X509Certificate2 _Certificate;
        
        /// <summary>
        /// Both accessors are private, so the raw data is visible only inside this class.
        /// </summary>
        private string RawData { get; set; }
        
        public string CertificateName { get => _Certificate?.GetNameInfo(X509NameType.SimpleName, false); }
        
        public string IssuerName { get => _Certificate?.GetNameInfo(X509NameType.SimpleName, true); }

        public X509Certificate2 Certificate { get => _Certificate; set => _Certificate = value; }

        /// <summary>
        /// Each authority is a PEM string value named "CA" and its ID.
        /// </summary>
        private const string IDPrefix = "CA";

        private static string RegPath { get { return RegKeyName.VPNSettings.GetStrRepresentation() + @"\AppCertificateAuthorities"; } }

        public AppCertificateAuthority() { 
        }

        public AppCertificateAuthority(string data)
        {
            Parse(0, data);
        }
        
        /// <summary>
        /// A PEM or DER file, or with a password a PKCS#12 file. The certificate is kept as PEM.
        /// </summary>
        public void ParseFromFile(int id, string path, System.Security.SecureString securePassword)
        {
            X509Certificate2 cert = securePassword.IsEmpty() ? CertificateTools.GetX509CertificateFromFile(path) : CertificateTools.GetPKCS12SuiteFromFile(path, securePassword);
            Parse(id, CertificateTools.ExportCertificateToPEM(cert));
        }

        /// <summary>
        /// Certificate stays null when the PEM data does not hold a certificate.
        /// </summary>
        public void Parse(int id, string data)
        {
            ID = id;
            RawData = data;
            _Certificate = CertificateTools.GetX509CertificateFromPEMString(data);
        }

        public static List<AppCertificateAuthority> ReadAllElements()
        {
            return RegistryList.GetElements(RegPath, IDPrefix, RegistryValueKind.String).Select(e =>
            {
                var ca = new AppCertificateAuthority();
                ca.Parse(e.ID, e.Value);
                return ca;
            }).ToList();
        }

        private static bool Exists(int id)
        {
            return ReadAllElements().Any(ca => ca.ID == id);
        }
        
        /// <summary>
        /// The password is optional and defaults to null.
        /// Data is the path of a certificate file, or PEM data. Data that holds no certificate is
        /// refused with false; the new authority gets the ID after the highest one stored.
        /// </summary>
        public static bool AddElement(string data, System.Security.SecureString securePassword = null)
        {
            int id = RegistryList.GetNextID(RegPath, IDPrefix, RegistryValueKind.String);
            var authority = new AppCertificateAuthority();
            if (File.Exists(data))
                authority.ParseFromFile(id, data, securePassword);
            else
                authority.Parse(id, data);
            if (authority.Certificate == null)
                return false;
            RegistryList.AddElement(RegPath, new RegistryListElement(id, authority.RawData, IDPrefix), RegistryValueKind.String);
            return Exists(id);
        }
        
        /// <summary>
        /// Removal is by ID, not by certificate data.
        /// </summary>
        public static bool RemoveElement(int id)
        {
            if (!Exists(id))
                return false;
            RegistryList.RemoveElement(RegPath, new RegistryListElement(id, null, IDPrefix));
            return !Exists(id);
        }
    }
}
