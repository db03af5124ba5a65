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
        /// Update APP state from SVC: the service's unsolicited messages (a status change, a
        /// notification) go to the app's parts through the Messenger. Replies reach their senders
        /// and keepalives the connection, so neither is handled here.
        /// </summary>
        public static void OnDataReceived(VPNIPCMessage e)
        {
            // Only channel 0 carries the service's unsolicited messages; other channels and
            // keepalives stop here, so Messenger recipients never see them.
            if (e.Channel != 0 || e.Command == VPNCommands.CmdKeepalive)
                return;
            logger.Debug("Message from the system service: {0} {1}", e.Command, e.Int32Val);
            // Recipients run synchronously on this thread.
            Messenger.Default.Send(e);
        }
    }
}
