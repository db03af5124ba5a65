using NLog;
using System;
using System.Threading;

namespace Obsavio.NetworkAccessClient.Common.IPC
{
    /// <summary>
    /// The apps' connection to the system service. It wraps PlbClient, runs its Dispatch loop
    /// on an own thread and, once connected, checks the service by keepalive and connects
    /// again when it was lost.
    /// </summary>
    public class ServiceConnection
    {
        private static Logger logger = LogManager.GetLogger("ServiceConnection");

        private const int KeepaliveIntervalMs = 3000;

        private readonly PlbClient m_client = PlbClient.Instance;
        private Thread m_dispatchThread;
        private Thread m_watchThread;

        public ServiceConnection(VPNIdentities id, Action<VPNIPCMessage> onData)
        {
            m_client.SetIdentity(id);
            m_client.SetPlbDataReceivedMethod(onData);
        }

        public void Connect()
        {
            if (!m_client.Connect())
                throw new ServiceConnectionException("The system service cannot be reached");

            StartDispatch();
            if (m_watchThread == null)
            {
                m_watchThread = new Thread(Watch) { IsBackground = true, Name = "ServiceConnection.Watch" };
                m_watchThread.Start();
            }
        }

        public VPNIPCMessage SendMessage(VPNIPCMessage msg, int millisecondsTimeout)
        {
            return m_client.SendMessage(msg, millisecondsTimeout);
        }

        private void StartDispatch()
        {
            m_dispatchThread = new Thread(m_client.Dispatch) { IsBackground = true, Name = "ServiceConnection.Dispatch" };
            m_dispatchThread.Start();
        }

        private void Watch()
        {
            bool connected = true;
            while (true)
            {
                Thread.Sleep(KeepaliveIntervalMs);
                if (connected && m_client.IsConnectionAlive())
                    continue;

                if (connected)
                {
                    logger.Warn("Connection to the system service lost, connecting again");
                    m_client.Reset();
                    m_dispatchThread.Join();
                }

                connected = m_client.Connect();
                if (connected)
                {
                    logger.Info("Connected to the system service again");
                    StartDispatch();
                }
            }
        }
    }
}
