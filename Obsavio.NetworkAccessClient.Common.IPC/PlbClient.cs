using Google.Protobuf;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Obsavio.NetworkAccessClient.Common.IPC
{
    internal sealed class PlbClient
    {
        private static Logger logger = LogManager.GetLogger("PlbClient");

        /// <summary>
        /// Set by Disconnect and by Reset, checked by Dispatch on each pass, and both cleared by
        /// Connect; either one ends the loop.
        /// </summary>
        private bool m_doTerminate = false;
        private bool m_doReset = false;

        /// <summary>
        /// Pending replies by channel: SendMessage adds and removes entries, and the Dispatch
        /// thread looks them up to hand replies over.
        /// </summary>
        private ConcurrentDictionary<int, WaitBuffer> m_queue = new ConcurrentDictionary<int, WaitBuffer>();
        private TcpClient m_tcpClient;
        private static volatile PlbClient instance = null;
        private static readonly object syncLock = new object();
        /// <summary>
        /// Static, so every write goes through one lock; WriteToSocket holds it across both the
        /// payload and the terminator so two senders cannot interleave their bytes.
        /// </summary>
        private static readonly object sendLock = new object();
        /// <summary>
        /// Shared source for both channel numbers and keepalive values.
        /// </summary>
        private static readonly Random random = new Random();

        private VPNIdentities m_identity;
        private Action<VPNIPCMessage> m_dataReceivedMethod;

        internal static PlbClient Instance
        {
            get
            {
                // Double-checked locking: the volatile field lets the unlocked read skip the lock
                // once an instance has been published.
                if (instance == null)
                {
                    lock (syncLock)
                    {
                        if (instance == null)
                        {
                            instance = new PlbClient();
                        }
                    }
                }
                return instance;
            }
        }

        private PlbClient()
        {
            // This client is never connected; Connect closes it and creates the one actually used,
            // so Dispatch before Connect only keeps retrying GetStream.
            m_tcpClient = new TcpClient(AddressFamily.InterNetwork);
        }

        internal void SetIdentity(VPNIdentities identity)
        {
            m_identity = identity;
        }

        internal void SetPlbDataReceivedMethod(Action<VPNIPCMessage> dataReceivedMethod)
        {
            m_dataReceivedMethod = dataReceivedMethod;
        }

        private void ShutdownSocket()
        {
            try
            {
                // Errors are logged, not rethrown, so Connect and Dispatch carry on after a failed
                // shutdown.
                if (m_tcpClient != null && m_tcpClient.Client != null && m_tcpClient.Connected)
                {
                    m_tcpClient.Client.Disconnect(true);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        internal bool Connect()
        {
            bool connected = false;
            try
            {
                // make sure that from a previous connect instance the
                // socket is closed so that a new socket can be connected
                ShutdownSocket();
                m_tcpClient?.Close();

                // After Disconnect or Reset, Connect must run before a new Dispatch loop will keep
                // running.
                m_doTerminate = false;
                m_doReset = false;

                m_tcpClient = new TcpClient(AddressFamily.InterNetwork);
                m_tcpClient.Connect("127.0.0.1", 8132);
                // The first message on every new connection carries the identity, sent without
                // waiting for a reply.
                VPNIPCMessage request = new VPNIPCMessage { Ident = m_identity };
                SendMessageNoWait(request);
                connected = true;
            }
            catch (SocketException e)
            {
                // Only socket errors are caught here; the method then returns false.
                logger.Error(e);
            }

            return connected;
        }

        internal void Disconnect()
        {
            // Only asks the loop to stop; Dispatch shuts the socket down when it sees the flag on
            // its next pass, about 100 ms later at most.
            m_doTerminate = true;
        }
        
        internal void Reset()
        {
            m_doReset = true;
        }

        internal void Dispatch()
        {
            Byte[] data = new Byte[1024];

            NetworkStream stream = null;
            List<string> recvPBList = new List<string>();
            string partial = "";

            while (m_doTerminate == false && m_doReset == false)
            {
                try
                {
                    // GetStream throws while the client is not connected, so the loop retries
                    // every 100 ms.
                    stream = m_tcpClient.GetStream();
                }
                catch (Exception)
                {
                    Thread.Sleep(100);
                    continue;
                }

                if (stream != null && stream.DataAvailable == true)
                {
                    // read data from input stream
                    using (MemoryStream streamLine = new MemoryStream())
                    {
                        try
                        {
                            int length;
                            // Drains what is currently available in 1024-byte chunks; a message
                            // can still be split across passes, which the partial handling below
                            // covers.
                            while (stream.DataAvailable == true && (length = stream.Read(data, 0, data.Length)) > 0)
                            {
                                streamLine.Write(data, 0, length);
                                streamLine.Flush();
                            }

                            // retrieve the line
                            string line = Encoding.ASCII.GetString(streamLine.ToArray(), 0, (int)streamLine.Length);
                            // With every CRLF removed the stream is Base64 texts each ended by
                            // '.'; '.' is not in the Base64 alphabet, so it can only be a
                            // terminator.
                            line = line.Replace("\r\n", "");

                            // Example: a pass reading "AAAA.BB" yields "AAAA" and keeps "BB" as
                            // partial; a later pass reading "CC.DD." completes "BBCC", then
                            // handles "DD." below.
                            if (partial.Length > 0)
                            {
                                int index = 0;
                                if ((index = line.IndexOf('.')) == -1)
                                {
                                    partial += line;
                                    // This continue skips both the message handling and the sleep,
                                    // so the next read happens at once.
                                    continue;
                                }

                                partial += line.Substring(0, index);
                                recvPBList.Add(partial);
                                partial = "";

                                line = line.Substring(index + 1);
                            }

                            // test for an endless protocol (no terminator detected)
                            if (!String.IsNullOrEmpty(line))
                            {
                                // RemoveEmptyEntries drops the empty pieces that consecutive dots
                                // would produce.
                                string[] parts = line.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                                if (parts != null && parts.Length > 0)
                                {
                                    if (line.EndsWith("."))
                                    {
                                        // no partial protobuf (protobuf message is terminated by a '.')
                                        foreach (var item in parts)
                                        {
                                            recvPBList.Add(item);
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < parts.Length - 1; i++)
                                        {
                                            recvPBList.Add(parts[i]);
                                        }
                                        // The last piece has no terminator yet, so it waits to be
                                        // completed by a later read.
                                        partial = parts[parts.Length - 1];
                                    }
                                }
                            }
 
                            foreach (string pbString in recvPBList)
                            {
                                // A message that fails to decode, parse or be handled is reported
                                // and skipped; the messages after it are still delivered.
                                try
                                {
                                    byte[] pbBytes = Convert.FromBase64String(pbString.Replace("\r\n", ""));

                                    VPNIPCMessage msg = VPNIPCMessage.Parser.ParseFrom(pbBytes);
                                    // Channel 0 marks a message nobody waits for; a reply whose
                                    // waiter already timed out finds no entry and is only passed
                                    // to the callback.
                                    if (msg.Channel > 0)
                                    {
                                        // The waiter may time out and remove its entry at any moment.
                                        WaitBuffer waitBuffer;
                                        if (m_queue.TryGetValue(msg.Channel, out waitBuffer) && waitBuffer != null)
                                        {
                                            waitBuffer.SetResponse(msg);
                                            waitBuffer.Notify();
                                        }
                                    }

                                    // Every decoded message, replies included, reaches the
                                    // callback.
                                    m_dataReceivedMethod?.Invoke(msg);
                                }
                                catch (Exception e)
                                {
                                    logger.Error(e, "Dispatch: a received message was dropped");
                                }
                            }

                            recvPBList.Clear();
                        }
                        catch (Exception e)
                        {
                            // A failed read: what was collected of it is dropped, and the
                            // connection's keepalive connects again if the connection is gone.
                            logger.Error(e, "Dispatch: reading from the service failed");
                            recvPBList.Clear();
                        }
                    }
                }

                // Fixed delay between polls, which bounds how quickly new data is noticed.
                Thread.Sleep(100);
            }

            logger.Info($"Dispatch: Processing Loop exited (Terminate={m_doTerminate}, Reset={m_doReset})");
            
            // Only shuts the socket down; the client itself is closed by the next Connect.
            ShutdownSocket();
            logger.Info($"Dispatch: Socket closed");
        }

        internal bool IsConnectionAlive()
        {
            // the keepalive check does not contain any sensitive information
            // therefore we implement an own test with a return code (VPNIPCMessage->Int32Val); 
            // this requires to call SendMessage manually

            int val;
            // Random is not thread-safe: every caller takes its numbers under its lock.
            lock (random)
                val = random.Next(0, Int32.MaxValue);
            // val is at most Int32.MaxValue - 1, so val + 1 cannot overflow; for val 41 the
            // service must answer 42.
            VPNIPCMessage request = new VPNIPCMessage { Command = VPNCommands.CmdKeepalive, Int32Val = val };
            // A null response from a timeout or a failed send makes the check fail.
            VPNIPCMessage response = SendMessage(request, 5000);
            if (response != null && response.Int32Val == (val + 1))
                return true;
            return false;
        }

        internal VPNIPCMessage SendMessage(VPNIPCMessage msg, Int32 millisecondsTimeout)
        {
            VPNIPCMessage retVal = null;
            try
            {
                // A timeout of 0 means send and return at once with no reply.
                if (millisecondsTimeout != 0)
                {
                    // the channel is chosen on a random step instead of
                    // incrementing it on every message request
                    lock (random)
                        msg.Channel = 1 + random.Next();

                    // Registered before writing so that a fast reply already finds its waiter.
                    WaitBuffer wb = new WaitBuffer(msg.Channel);
                    m_queue.TryAdd(msg.Channel, wb);
                }
                else
                    msg.Channel = 0;

                string pbStringEncoded = Convert.ToBase64String(msg.ToByteArray());
                WriteToSocket(pbStringEncoded);

                if (msg.Channel > 0)
                {
                    // Blocks until Dispatch calls Notify for this channel or the timeout elapses.
                    m_queue[msg.Channel].Wait(millisecondsTimeout);

                    if (m_queue[msg.Channel] != null)
                    {
                        if (m_queue[msg.Channel].Response != null)
                            retVal = m_queue[msg.Channel].Response.Clone();

                        WaitBuffer wbTmp;
                        m_queue.TryRemove(msg.Channel, out wbTmp);
                    }
                }
            }
            catch (Exception)
            {
                // A failed write leaves no wait buffer behind.
                WaitBuffer wbTmp;
                m_queue.TryRemove(msg.Channel, out wbTmp);
            }


            // Null after a timeout, an error or a send without waiting.
            return retVal;
        }

        internal void SendMessageNoWait(VPNIPCMessage msg)
        {
            SendMessage(msg, 0);
        }

        private void WriteToSocket(string pbStringEncoded)
        {
            lock (sendLock)
            {
                NetworkStream stream = m_tcpClient.GetStream();

                // Each message goes out as two lines: the Base64 payload, then a lone '.' that
                // Dispatch treats as the end of the message.
                string message = pbStringEncoded + "\r\n";
                Byte[] data = System.Text.Encoding.ASCII.GetBytes(message);
                
                stream.Write(data, 0, data.Length);
                stream.Flush();

                // in here we send a single '.' to signal the end of the message
                string term = ".\r\n";
                Byte[] termData = System.Text.Encoding.ASCII.GetBytes(term);

                stream.Write(termData, 0, termData.Length);
                stream.Flush();
            }
        }
    }
}   
