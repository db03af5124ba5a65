using System.Runtime.CompilerServices;
using Microsoft.Win32.SafeHandles;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
/// <summary>
/// Zero and minus one both count as invalid token handles.
/// </summary>
public class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
{
  /// <summary>
  /// Passing true makes this wrapper own the handle and release it.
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
  [MethodImpl(MethodImplOptions.NoInlining)]
    static SafeTokenHandle()
    {
        ModuleInitializer.Start();
        ModuleInitializer.Load();
        RuntimeSupport.Initialize();
    }
}
}
