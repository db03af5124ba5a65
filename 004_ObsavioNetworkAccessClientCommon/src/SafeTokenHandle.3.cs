using Microsoft.Win32.SafeHandles;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
    /// <summary>
    /// IsInvalid is true when the handle is zero or minus one.
    /// </summary>
    public class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true marks the handle as owned, so ReleaseHandle runs on dispose or
        /// finalization.
        /// </summary>
        private SafeTokenHandle()
            : base(true)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ReleaseHandle()
        {
            return true;
        }
    }
}
