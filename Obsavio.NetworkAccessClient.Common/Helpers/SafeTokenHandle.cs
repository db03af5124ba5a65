using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32.SafeHandles;
using NLog;
using Obsavio.NetworkAccessClient.Common.Config;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
    /// <summary>
    /// Replace safe handles with unsafehandles
    /// SafeTokenHandle helper.
    /// IsInvalid is true when the handle is zero or minus one.
    /// Zero and minus one both count as invalid token handles.
    /// </summary>
    public class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle([In] IntPtr handle);

        //required by Marshaling
        /// <summary>
        /// Only interop marshaling creates instances; passing true makes this wrapper close the
        /// handle.
        /// Interop marshaling creates instances here; true means this wrapper owns the handle.
        /// Interop marshaling can create instances through this private parameterless constructor;
        /// true marks the handle as owned.
        /// Passing true marks the handle as owned, so ReleaseHandle runs on dispose or
        /// finalization.
        /// Passing true makes this wrapper own the handle and release it.
        /// The base treats 0 and -1 as invalid, and passing true makes the runtime call
        /// ReleaseHandle for valid handles.
        /// </summary>
        private SafeTokenHandle()
            : base(true)
        {
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ReleaseHandle()
        {
            // Returning false reports a failed release to the runtime.
            return CloseHandle(handle);
        }
    }
}
