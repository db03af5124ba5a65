using System.Security.Principal;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
    public static class ElevationHelper
    {
        /// <summary>
        /// True when the process runs with the administrators' rights (elevated).
        /// </summary>
        public static bool IsProcessElevated()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
