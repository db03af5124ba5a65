using System.Collections.Generic;
using System.Linq;
using Obsavio.NetworkAccessClient.Common.Config;

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    /// <summary>
    /// The app CAs stored in the registry.
    /// </summary>
    public class AppCertificateAuthorityProvider : IAppCertificateAuthorityProvider
    {
        public IEnumerable<AppCertificateAuthorityModel> GetAllCertificateAuthorities()
        {
            return AppCertificateAuthority.ReadAllElements().Select(ca => new AppCertificateAuthorityModel(ca)).ToList();
        }

        public bool AddCertificateAuthority(AppCertificateAuthorityModel ca)
        {
            return AppCertificateAuthority.AddElement(ca.Data, ca.Password);
        }

        public bool RemoveCertificateAuthority(AppCertificateAuthorityModel ca)
        {
            return AppCertificateAuthority.RemoveElement(ca.ID);
        }
    }
}
