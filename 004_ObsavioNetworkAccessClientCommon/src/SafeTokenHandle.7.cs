using System;
using System.Runtime.CompilerServices;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
    public class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle([In] IntPtr handle);

        /// <summary>
        /// Only interop marshaling creates instances; passing true makes this wrapper close the
        /// handle.
        /// </summary>
        private SafeTokenHandle()
            : base(true)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ReleaseHandle()
        {
            // Returning false reports a failed release to the runtime.
            return CloseHandle(handle);
        }
    }
}
