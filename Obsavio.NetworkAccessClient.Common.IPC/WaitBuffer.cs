using System.Threading;

namespace Obsavio.NetworkAccessClient.Common.IPC
{
    /// <summary>
    /// Holds the reply to one request: the dispatch thread sets the response and notifies,
    /// the sending thread waits for it on the request's channel.
    /// </summary>
    internal sealed class WaitBuffer
    {
        private readonly ManualResetEventSlim m_signal = new ManualResetEventSlim(false);

        internal WaitBuffer(int channel)
        {
            Channel = channel;
        }

        internal int Channel { get; }

        internal VPNIPCMessage Response { get; private set; }

        internal void SetResponse(VPNIPCMessage response)
        {
            Response = response;
        }

        internal void Notify()
        {
            m_signal.Set();
        }

        internal bool Wait(int millisecondsTimeout)
        {
            return m_signal.Wait(millisecondsTimeout);
        }
    }
}
