// Stand-in for the client's system service, the host that the apps reach through
// ServiceConnection: it is not in this code base. It listens on 127.0.0.1:8132 and speaks the
// same framing as PlbClient (base64 protobuf VPNIPCMessage, "\r\n", then a "." line).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.IPC;

namespace VPNService
{
    public partial class SystemService
    {
        private class Client
        {
            public TcpClient Tcp;
            public VPNIdentities Identity;
        }

        public readonly object SendLock = new object();
        private readonly List<Client> m_clients = new List<Client>();
        private TcpListener m_listener;

        private const int ConnectingMs = 1500;
        private readonly object m_stateLock = new object();
        private MemoryMappedFile m_map;
        private int m_stateSerial;
        private SHMVPNData m_data;

        public EVPNConnectState ConnectState { get; set; }

        public HealthState Health { get; } = new HealthState();

        /// <summary>
        /// The master password that the apps ask for before they open; none when null or empty.
        /// </summary>
        public string MasterPassword { get; set; }

        /// <summary>
        /// The access-control service addresses that DHCP gave, as they are handed out.
        /// </summary>
        public string PolicyServersFromDHCP { get; set; } = "";

        public void Start()
        {
            m_listener = new TcpListener(IPAddress.Loopback, 8132);
            m_listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            m_listener.Start();
            m_map = MemoryMappedFile.CreateNew(SHMVPNData.SharedMemoryName, Marshal.SizeOf(typeof(SHMVPNData)));
            SetState(ConnectState, new SHMVPNData());
            new Thread(Accept) { IsBackground = true }.Start(m_listener);
        }

        public void Stop()
        {
            m_listener.Stop();
            lock (m_stateLock)
            {
                m_map.Dispose();
                m_map = null;
            }
            lock (m_clients)
            {
                m_clients.ForEach(c => c.Tcp.Close());
                m_clients.Clear();
            }
        }

        public bool HasClient(VPNIdentities identity)
        {
            lock (m_clients)
                return m_clients.Any(c => c.Identity == identity);
        }

        public static string Frame(VPNIPCMessage msg)
        {
            return Convert.ToBase64String(msg.ToByteArray()) + "\r\n.\r\n";
        }

        /// <summary>Writes framed text to every client.</summary>
        public void Broadcast(string text)
        {
            lock (SendLock)
                lock (m_clients)
                    m_clients.ForEach(c => Write(c, text));
        }

        private void Write(Client client, string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            lock (SendLock)
            {
                try
                {
                    client.Tcp.GetStream().Write(data, 0, data.Length);
                }
                catch (Exception e) when (e is IOException || e is InvalidOperationException)
                {
                }
            }
        }

        private void Accept(object listener)
        {
            try
            {
                while (true)
                {
                    Client client = new Client { Tcp = ((TcpListener)listener).AcceptTcpClient() };
                    lock (m_clients)
                        m_clients.Add(client);
                    new Thread(Serve) { IsBackground = true }.Start(client);
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // the listener was stopped
            }
        }

        private void Serve(object state)
        {
            Client client = (Client)state;
            try
            {
                StreamReader reader = new StreamReader(client.Tcp.GetStream(), Encoding.ASCII);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line == "." || line.Length == 0)
                        continue;
                    Handle(client, VPNIPCMessage.Parser.ParseFrom(Convert.FromBase64String(line)));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
            lock (m_clients)
                m_clients.Remove(client);
            client.Tcp.Close();
            Console.WriteLine($"Client {client.Identity} disconnected");
        }

        private void Handle(Client client, VPNIPCMessage request)
        {
            if (request.Ident != VPNIdentities.IdUnknown)
            {
                client.Identity = request.Ident;
                Console.WriteLine($"Client identified as {request.Ident}");
            }

            VPNIPCMessage reply = new VPNIPCMessage { Ident = VPNIdentities.IdSystemService, Command = request.Command, Channel = request.Channel };
            switch (request.Command)
            {
                case VPNCommands.CmdKeepalive:
                    reply.Int32Val = request.Int32Val + 1;
                    break;
                case VPNCommands.CmdStatus:
                    reply.Int32Val = (int)ConnectState;
                    break;
                case VPNCommands.CmdGetHealthstateFromFile:
                case VPNCommands.CmdGetHealthstateFromDownloadFile:
                case VPNCommands.CmdGetHealthstateParseClientInfo:
                case VPNCommands.CmdFwGetRulesetPolsrv:
                case VPNCommands.CmdFwGetRulesetPolsrvQuarantine:
                    Health.Answer(request, reply);
                    break;
                case VPNCommands.CmdVpnConnect:
                    Connect((VPNProfileContext)request.ProfileContext, request.Int32Val);
                    return;
                case VPNCommands.CmdVpnDisconnect:
                    SetState(EVPNConnectState.ConnectstateDisconnected, new SHMVPNData());
                    return;
                case VPNCommands.CmdVpnChangePwd:
                    reply.Int32Val = ChangePassword((VPNProfileContext)request.ProfileContext, request.Int32Val, request.StringVal, request.StringVal2) ? 1 : 0;
                    break;
                case VPNCommands.CmdVpnStatconnection:
                    reply.StringVal = GetConnectionDetails();
                    break;
                case VPNCommands.CmdIsMasterPasswordConfigured:
                    reply.Int32Val = string.IsNullOrEmpty(MasterPassword) ? 0 : 1;
                    break;
                case VPNCommands.CmdValidateClientPassword:
                    reply.Int32Val = !string.IsNullOrEmpty(MasterPassword) && request.StringVal == MasterPassword ? 1 : 0;
                    break;
                case VPNCommands.CmdPolsrvGetiplist:
                    reply.StringVal = PolicyServersFromDHCP;
                    break;
                case VPNCommands.CmdPolsrvCleariplist:
                    PolicyServersFromDHCP = "";
                    break;
                default:
                    return;
            }
            Write(client, Frame(reply));
        }

        /// <summary>
        /// A profile of the store goes Connecting, then Connected; one that the store does not
        /// hold is refused with the error state.
        /// </summary>
        private void Connect(VPNProfileContext context, int id)
        {
            VPNProfile profile = new VPNProfiles().GetProfileById(context, id);
            if (profile == null)
            {
                SetState(EVPNConnectState.ConnectstateDisconnected, new SHMVPNData { IsError = 1, StatusMessage = $"No {context} profile {id}" });
                return;
            }

            SHMVPNData data = new SHMVPNData { ProfileContext = (int)context, ProfileId = id, ProfileName = profile.Name, VPNServerAddress = profile.ServerAddress };
            int serial = SetState(EVPNConnectState.ConnectstateConnecting, data);
            Task.Delay(ConnectingMs).ContinueWith(t =>
            {
                lock (m_stateLock)
                    if (serial == m_stateSerial)
                        SetState(EVPNConnectState.ConnectstateConnected, data);
            });
        }

        /// <summary>
        /// A connect state typed at the console, for the profile of the last change.
        /// </summary>
        public void SetState(EVPNConnectState state)
        {
            lock (m_stateLock)
                SetState(state, m_data);
        }

        /// <summary>
        /// Publishes the state in the shared memory and announces it to the clients; returns the
        /// change's number.
        /// </summary>
        private int SetState(EVPNConnectState state, SHMVPNData data)
        {
            lock (m_stateLock)
            {
                if (m_map == null)
                    return m_stateSerial;
                ConnectState = state;
                data.ConnectState = (int)state;
                m_data = data;
                byte[] block = new byte[Marshal.SizeOf(typeof(SHMVPNData))];
                GCHandle handle = GCHandle.Alloc(block, GCHandleType.Pinned);
                try
                {
                    Marshal.StructureToPtr(data, handle.AddrOfPinnedObject(), false);
                }
                finally
                {
                    handle.Free();
                }
                using (MemoryMappedViewAccessor view = m_map.CreateViewAccessor())
                    view.WriteArray(0, block, 0, block.Length);
                Broadcast(Frame(new VPNIPCMessage { Ident = VPNIdentities.IdSystemService, Command = VPNCommands.CmdStatus, Int32Val = (int)state }));
                Console.WriteLine($"Connect state is {state}");
                OnStateSet(state);
                return ++m_stateSerial;
            }
        }
    }
}
