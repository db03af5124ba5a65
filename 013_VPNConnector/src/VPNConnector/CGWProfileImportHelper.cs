using System.Collections.Generic;

namespace VPNConnector
{
    public class CGWProfileImportHelper
    {
        private static NLog.Logger dbLogger = NLog.LogManager.GetLogger("CGWProfileImportHelper");
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Dictionary<string, string> OpenWindow()
        {
            // Always returns null, never an empty table, so callers must check for null.
            return null;
        }
    }
}
