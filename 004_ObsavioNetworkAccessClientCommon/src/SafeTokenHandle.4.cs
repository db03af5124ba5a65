using Microsoft.Win32.SafeHandles;
using NLog;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.IPC;
using System.Runtime.CompilerServices;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
    public class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Interop marshaling can create instances through this private parameterless constructor;
        /// true marks the handle as owned.
        /// </summary>
        private SafeTokenHandle()
            : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return true;
        }
    }
}
