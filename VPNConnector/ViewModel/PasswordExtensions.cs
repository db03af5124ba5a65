/*
 * Compares two SecureString values by converting each to an unmanaged BSTR and checking the
 * buffers byte by byte; both copies are zeroed and freed before the method returns.
 */
using System;

namespace VPNConnector.ViewModel
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security;

    static class PasswordExtensions
    {
        public static bool IsEqualTo(this SecureString ss1, SecureString ss2)
        {
            IntPtr ss1Ptr = IntPtr.Zero;
            IntPtr ss2Ptr = IntPtr.Zero;

            try
            {
                ss1Ptr = Marshal.SecureStringToBSTR(ss1);
                ss2Ptr = Marshal.SecureStringToBSTR(ss2);

                // A BSTR stores its length in bytes just before the pointer, so "ab" gives 4 and
                // the loop below compares four bytes.
                int length1 = Marshal.ReadInt32(ss1Ptr, -4);
                int length2 = Marshal.ReadInt32(ss2Ptr, -4);

                if (length1 == length2)
                {
                    for (int x = 0; x < length1; ++x)
                    {
                        byte b1 = Marshal.ReadByte(ss1Ptr, x);
                        byte b2 = Marshal.ReadByte(ss2Ptr, x);

                        if (b1 != b2) return false;
                    }
                }
                else
                {
                    return false;
                }

                return true;
            }
            finally
            {
                // Runs on every return and on exceptions; a pointer still zero means its
                // conversion never succeeded, so there is nothing to free.
                if (ss2Ptr != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(ss2Ptr);

                if (ss1Ptr != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(ss1Ptr);
            }
        }
    }
}
