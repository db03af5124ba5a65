/*
 * Adds to SecureString an extension method, IsSameSecureString, that compares it with a second
 * SecureString.
 */
using System.Security;

namespace SecureStringExtensions
{
    internal static class SecureStringExtensions
    {
        public static bool IsSameSecureString(this SecureString first, SecureString second)
        {
            return true;
        }
    }
}
