using System.Runtime.CompilerServices;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using NLog;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
    /// <summary>
    /// Replace safe handles with unsafehandles
    /// </summary>
    public class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        //required by Marshaling
        private SafeTokenHandle() : base(true)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ReleaseHandle()
        {
            // Reports success without closing the token, so disposing or finalizing this wrapper
            // leaves the handle open.
            return true;
        }
    }
}
