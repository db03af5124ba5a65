using System.Runtime.CompilerServices;
using Obsavio.NetworkAccessClient.Common.IPC;
using Microsoft.Win32.SafeHandles;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
    /// <summary>
    /// SafeTokenHandle helper.
    /// </summary>
    public class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// The base treats 0 and -1 as invalid, and passing true makes the runtime call
        /// ReleaseHandle for valid handles.
        /// </summary>
        public SafeTokenHandle()
            : base(true)
        {
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ReleaseHandle()
        {
            return true;
        }
    }
}
