using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.IPC;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using System.Windows;
using System.Windows.Threading;

namespace MainApp
{
    public static class IPCCommandHandler
    {
        private static Logger logger = LogManager.GetLogger("aclapp");

        /// <summary>
        /// Update APP state from SVC
        /// </summary>
        public static void OnDataReceived(VPNIPCMessage e)
        {

        }
    }
}
