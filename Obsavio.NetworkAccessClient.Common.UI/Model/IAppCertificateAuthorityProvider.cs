/*
 * Declares listing, adding and removing app certificate authorities; adding and removing report
 * their success as a bool.
 */
using System.Collections.Generic;

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public interface IAppCertificateAuthorityProvider
    {
        IEnumerable<AppCertificateAuthorityModel> GetAllCertificateAuthorities();
        bool AddCertificateAuthority(AppCertificateAuthorityModel ca);
        bool RemoveCertificateAuthority(AppCertificateAuthorityModel ca);
    }
}
