/*
 * A partial class that holds a TcpListener, a static logger, a one-byte secretKey and a text
 * Encoding. It declares connection handlers split by client protocol version: the unversioned one,
 * 2, 3–4, 5 and 6. Every method body here is empty, and ReceiveClientResponse returns null.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Net.NetworkInformation;
using NLog;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obsavio.DCAgent;

namespace Listening
{
    partial class ClientListener
    {
        /// <summary>
        /// One listener per ClientListener instance, whereas the logger is static and shared.
        /// </summary>
        TcpListener tcpListener;

        static Logger logger = NLog.LogManager.GetCurrentClassLogger();

        byte secretKey;

        Encoding encoding;


        #region methods

        public void OnRetry(int numSockets)
        {
        }

        public void Listen()
        {
        }

        /// <summary>
        /// Because this method is static it cannot reach instance fields, so any listener it needs
        /// must come through the IAsyncResult.
        /// </summary>
        public static void EndAccept(IAsyncResult ar)
        {
        }

        private void ClientConnected(object socket)
        {
        }

        private void HandleClientConnection(List<Logon> logonsToSend, LoginSession sendData, NetworkStream networkStream, string ClientAddr, byte SecretKey)
        {
        }

        private void HandleClientConnection_Ver2(List<Logon> logonsToSend, LoginSession sendData, NetworkStream networkStream, string ClientAddr, byte SecretKey)
        {
        }

        private void HandleClientConnection_Ver3_4(List<Logon> LogonsToSend, NetworkStream networkStream, string ClientAddr, byte SecretKey)
        {
        }

        private void HandleClientConnection_Ver5(NetworkStream networkStream)
        {
        }

        private void HandleClientConnection_Ver6(NetworkStream networkStream)
        {
        }

        private void SendPollRequest(List<Byte> buffer, ReplyBuffer sendData, NetworkStream networkStream)
        {
        }

        private string ReceiveClientResponse (NetworkStream networkStream)
        {
            return null;
        }

        private void EndConnection(NetworkStream networkStream)
        {
        }

        /// <summary>
        /// Private and nested, so it can be thrown and caught by type only inside ClientListener.
        /// </summary>
        private class ListenerException : Exception
        {
        }


        #endregion methods


    }
}
