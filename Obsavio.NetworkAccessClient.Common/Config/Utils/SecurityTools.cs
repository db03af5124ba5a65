using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Obsavio.NetworkAccessClient.Common.Config.Utils
{
    /// <summary>
    /// Extension methods, called as pw.IsEmpty() or text.FromUnsecureString().
    /// </summary>
    public static class SecurityTools
    {
        /// <summary>
        /// Convert secure string to unsecure string
        /// </summary>
        /// <param name="secureString"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToUnsecureString(this System.Security.SecureString secureString)
        {
            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        /// <summary>
        /// Convert unsecure string to secure string
        /// </summary>
        /// <param name="unsecureString"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Security.SecureString FromUnsecureString(this string unsecureString)
        {
            var secureString = new System.Security.SecureString();
            foreach (char c in unsecureString)
                secureString.AppendChar(c);
            return secureString;
        }

        /// <summary>
        /// Check if securestring is null or has no characters
        /// </summary>
        /// <param name="secStr"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmpty(this System.Security.SecureString secStr)
        {
            return secStr == null || secStr.Length == 0;
        }

    }
}
