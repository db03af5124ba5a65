/*
 * Holds a user name and password in static, process-wide state; StoreUserPassword and
 * FetchUserPassword share one SecureString, while the UserPassword property is a separate value.
 */
using System;

namespace Credentials
{
    internal static class CredentialStore
    {
        #region Global Constants

        private static System.Security.SecureString storedPassword = new System.Security.SecureString();

        internal static String UserName
        {
            get;
            set;
        } = "";

        internal static System.Security.SecureString UserPassword
        {
            get;
            set;
        } = new System.Security.SecureString();

        #endregion Global Constants

        internal static System.Security.SecureString FetchUserPassword()
        {
            return storedPassword;
        }

        internal static void StoreUserPassword(System.Security.SecureString password)
        {
            // Keeps the caller's object by reference, so disposing it afterwards also affects what
            // FetchUserPassword returns.
            storedPassword = password;
        }

        internal static void ResetCredentials()
        {
        }
    }
}
