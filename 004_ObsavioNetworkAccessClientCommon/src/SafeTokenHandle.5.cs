using System.Runtime.CompilerServices;
using Microsoft.Win32.SafeHandles;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
	public class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Interop marshaling creates instances here; true means this wrapper owns the handle.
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
