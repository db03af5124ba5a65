/*
 * Holds a user name and two passwords as static, process-wide state; any code can read or replace
 * them until ClearCredentials resets all three to empty values.
 */
using System.Security;

namespace VPNConnector
{
    static class TemporaryCredentialStore
    {
        internal static string UserName { get; set; } = "";
        internal static SecureString UserPassword { get; set; } = new SecureString();
        internal static SecureString CertificateOrLicensePassword { get; set; } = new SecureString();

        internal static void ClearCredentials()
        {
            UserName = "";
            UserPassword = new SecureString();
            CertificateOrLicensePassword = new SecureString();
        }
    }
}
