using System.Collections.Generic;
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
        
        public string CertificateName { get => null; }
        
        public string IssuerName { get => null; }

        public X509Certificate2 Certificate { get => null; set => value = null; }

        public AppCertificateAuthority() { 
        }

        public AppCertificateAuthority(string data)
        {
        }
        
        public void ParseFromFile(int id, string path, System.Security.SecureString securePassword)
        {
        }

        public void Parse(int id, string data)
        {
        }

        public static List<AppCertificateAuthority> ReadAllElements()
        {
            return null;
        }
        
        /// <summary>
        /// The password is optional and defaults to null.
        /// </summary>
        public static bool AddElement(string data, System.Security.SecureString securePassword = null)
        {
            return true;
        }
        
        /// <summary>
        /// Removal is by ID, not by certificate data.
        /// </summary>
        public static bool RemoveElement(int id)
        {
            return true;
        }
    }
}
