using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using Newtonsoft.Json;
using NLog;

namespace Obsavio.DCAgent
{
  /// <summary>
  /// Listen on a configurable port for client requests.
  /// </summary>
  class APListener
  {
    #region Class data
    /// <summary>
    /// Created by Start; Stop and OnNewConnection use it, so Start must run before either.
    /// </summary>
    TcpListener _tcpListener;
    /// <summary>
    /// Profile used for loopback clients that have no configured profile. One instance is shared,
    /// so its LastConnection carries over between loopback sessions.
    /// </summary>
    APProfile _localhost = new APProfile();
    /// <summary>
    /// Text replies end in a NUL byte so the client can find the end of the string.
    /// </summary>
    const string AP_WELCOME = "Obsavio DCAgent is ready\0";
    const string AP_INVALID_IP = "Invalid Client IP\0";
    /// <summary>
    /// Convert.ToByte(null) returns 0. This byte ends strings and pads the response header.
    /// </summary>
    byte NULL_BYTE = Convert.ToByte(null);
    /// <summary>
    /// With no preamble, the StreamWriter sends no byte order mark before the welcome text.
    /// </summary>
    UTF8Encoding _encoding = new UTF8Encoding(false);
    /// <summary>
    /// A buffered legacy packet is sent once it passes this many bytes. A packet can go past it by
    /// up to one user's data, but never past 65535.
    /// </summary>
    const int CHUNK_SIZE = 5000;
    static Logger _log = LogManager.GetCurrentClassLogger();
    #endregion

    /// <summary>
    /// Only this exception's message is written back to the client. Any other exception ends the
    /// session without a reply.
    /// </summary>
    class APException : Exception
    {
      public APException(string message)
        : base(message)
      {
      }
    }

    enum LogonFormat
    {
      Legacy,
      LegacyWithTimestamp,
      Json
    };

    enum PacketFormat
    {
      Legacy,
      V2
    };

    /// <summary>
    /// The first byte of a request selects the command. Values not listed here get "Request not
    /// understood".
    /// </summary>
    enum ApCommand
    {
      AllLogons                = 0x00,
      IncrementalLogons        = 0x01,
      DiagnosticInfo           = 0x04,
      AllLogonsWithTimestamps  = 0x05,
      IncrementalLogonsWithTimestamps = 0x06,
      VersionInfo              = 0x07,
      AllJsonLogons            = 0x08,
      IncrementalJsonLogons    = 0x09
    }

    /// <summary>
    /// Start listening for new connections.
    /// </summary>
    /// <param name="listeningPort">Port to listen on.</param>
    public void Start(int listeningPort)
    {
      _log.Info("Starting listener on port {0}", listeningPort);

      // This only warns. If the port is taken, TcpListener.Start throws.
      if (!Global.IsPortAvailable(listeningPort))
      {
        _log.Warn("Port {0} in use", listeningPort);
      }

      _tcpListener = new TcpListener(IPAddress.Any, listeningPort);
      _tcpListener.Start();
      // OnNewConnection arms the next accept, so one call here keeps the accept loop running.
      _tcpListener.BeginAcceptTcpClient(OnNewConnection, this);
    }

    /// <summary>
    /// Stop listening.
    /// </summary>
    public void Stop()
    {
      _log.Info("Stopping listener");
      try
      {
        // After Stop, the pending accept ends with ObjectDisposedException, and OnNewConnection
        // then stops rearming.
        _tcpListener.Stop();
      }
      catch
      {
      }

      _log.Info("Listener exited successfully");
    }

    /// <summary>
    /// Service requests.
    /// </summary>
    public static void OnNewConnection(IAsyncResult iar)
    {
      Logging.SetCurrentThreadLogPrefix("AP");

      APListener listener = (APListener)iar.AsyncState;

      try
      {
        TcpClient tcpClient = listener._tcpListener.EndAcceptTcpClient(iar);
        // The session runs on a pool thread so the next accept is not held up by a slow client.
        ThreadPool.QueueUserWorkItem(listener.OnNewAPSession, tcpClient);
      }
      catch (ObjectDisposedException)
      {
        // The listener was stopped, so return without rearming the accept.
        return;
      }
      catch (Exception ex)
      {
        _log.Error("Listener error: " + ex.ToString());
      }

      // Reached after other accept errors too, so one failed accept does not end listening.
      listener._tcpListener.BeginAcceptTcpClient(OnNewConnection, listener);
    }

    /// <summary>
    /// Service the client; Append Client protocol.
    /// </summary>
    void OnNewAPSession(object threadContext)
    {
      Logging.SetCurrentThreadLogPrefix("AP");

      // Taken before any data is gathered. The saved timestamp is therefore the connection start,
      // and the next incremental request covers anything logged during this send.
      DateTime newConnectionTimestamp = System.DateTime.Now;

      Global.GroupOption = GlobalService.Settings.GroupOptions;

      using (TcpClient tcpClient = (TcpClient)threadContext)
      {
        string clientIp = Global.GetRemoteIPAddress(tcpClient);

        _log.Debug("Received connection from " + clientIp);

        using (NetworkStream clientStream = tcpClient.GetStream())
        {
          // A read that waits longer than 30 seconds throws IOException, which is caught below and
          // closes the session.
          clientStream.ReadTimeout = 30000;
          // This writes text to the same socket as the binary packets. AutoFlush makes each write
          // go out at once, so text and packets keep their order.
          StreamWriter clientStreamWriter = new StreamWriter(tcpClient.GetStream(), _encoding);
          clientStreamWriter.AutoFlush = true;

          try
          {
            APProfile ap = GlobalService.Settings.GetAPProfileByIP(clientIp);
            if (ap == null)
            {
              if (clientIp != IPAddress.Loopback.ToString())
              {
                clientStreamWriter.Write(AP_INVALID_IP);
                // A plain Exception, so only AP_INVALID_IP reaches the client, not this message.
                throw new Exception("Connection not allowed from " + clientIp);
              }
              else
              {
                ap = _localhost;
              }
            }

            // Send header
            _log.Debug("Send welcome");
            clientStreamWriter.Write(AP_WELCOME);

            bool readNextRequest = false;
            
            do
            { 
              // Only a version request is followed by another request
              readNextRequest = false;

              // Read request
              byte[] requestBytes = new byte[1024];
              // Read returns 0 when the client has closed. Only the first byte is used; anything
              // else in the buffer is ignored.
              if (clientStream.Read(requestBytes, 0, requestBytes.Length) == 0)
              {
                throw new Exception("Unable to read request");
              }

              byte requestByte = requestBytes[0];
              switch (requestByte)
              {
                case (byte)ApCommand.AllLogons:
                  _log.Debug("All logons requested");
                  SendLogons(GlobalService.LogonsGroups.GetLogons(), LogonFormat.Legacy, clientStream, clientIp, requestByte);
                  // Reached only after the client answers "OK". If sending fails, the timestamp is
                  // not moved, so the next incremental request resends the same logons.
                  GlobalService.Settings.UpdateAPProfileLastConnectionTimestamp(ap, newConnectionTimestamp);
                  break;

                case (byte)ApCommand.IncrementalLogons:
                  _log.Debug("Incremental logons requested");
                  SendLogons(GlobalService.LogonsGroups.GetLogonsSince(ap.LastConnection), LogonFormat.Legacy, clientStream, clientIp, requestByte);
                  GlobalService.Settings.UpdateAPProfileLastConnectionTimestamp(ap, newConnectionTimestamp);
                  break;

                case (byte)ApCommand.DiagnosticInfo:
                  _log.Debug("Diagnostic info requested");
                  // Diagnostic requests leave the profile's last connection time unchanged.
                  SendDiagnosticInfo(clientStream);
                  break;

                case (byte)ApCommand.AllLogonsWithTimestamps:
                  _log.Debug("All logons (with timestamps) requested");
                  SendLogons(GlobalService.LogonsGroups.GetLogons(), LogonFormat.LegacyWithTimestamp, clientStream, clientIp, requestByte);
                  GlobalService.Settings.UpdateAPProfileLastConnectionTimestamp(ap, newConnectionTimestamp);
                  break;

                case (byte)ApCommand.IncrementalLogonsWithTimestamps:
                  _log.Debug("Incremental logons (with timestamps) requested");
                  SendLogons(GlobalService.LogonsGroups.GetLogonsSince(ap.LastConnection), LogonFormat.LegacyWithTimestamp, clientStream, clientIp, requestByte);
                  GlobalService.Settings.UpdateAPProfileLastConnectionTimestamp(ap, newConnectionTimestamp);
                  break;

                case (byte)ApCommand.VersionInfo:
                  // Version info is asked for first; another request follows
                  _log.Debug("Version info requested");
                  SendVersionInfo(clientStream);
                  // Loop to read the real request on the same connection.
                  readNextRequest = true;
                  break;

                case (byte)ApCommand.AllJsonLogons:
                  _log.Debug("All JSON logons requested");
                  SendLogons(GlobalService.LogonsGroups.GetLogons(), LogonFormat.Json, clientStream, clientIp, requestByte);
                  GlobalService.Settings.UpdateAPProfileLastConnectionTimestamp(ap, newConnectionTimestamp);
                  break;

                case (byte)ApCommand.IncrementalJsonLogons:
                  _log.Debug("Incremental JSON logons requested");
                  SendLogons(GlobalService.LogonsGroups.GetLogonsSince(ap.LastConnection), LogonFormat.Json, clientStream, clientIp, requestByte);
                  GlobalService.Settings.UpdateAPProfileLastConnectionTimestamp(ap, newConnectionTimestamp);
                  break;

                default:
                  _log.Error("Request not understood: " + requestByte);
                  // The catch below writes this message back to the client.
                  throw new APException("Request not understood");
              }
            } while (readNextRequest);
          }
          catch (APException ex)
          {
            _log.Error("Failed to negotiate with {0}: {1}", clientIp, ex.Message);
            try
            {
              // The client may already be gone. A failed write is ignored.
              clientStreamWriter.Write(ex.Message);
            }
            catch
            {
            }
          }
          catch (Exception ex)
          {
            _log.Error("Unable to communicate with {0}: {1}", clientIp, ex.Message);
          }
        }
      }
      _log.Debug("Communications complete");
    }

    /// <summary>
    /// Send a list of logons in the specified format over a specific NetworkStream to a specific Client IP.
    /// </summary>
    /// <param name="logons">Logons to send.</param>
    /// <param name="logonFormat">Which format to send logons in (legacy or JSON).</param>
    /// <param name="clientStream">Stream to send logons over.</param>
    /// <param name="clientIp">IP address of client.</param>
    /// <param name="commandByte">Original command byte from client.</param>
    void SendLogons(List<Logon> logons, LogonFormat logonFormat, NetworkStream clientStream, string clientIp, byte commandByte)
    {
      // Both formats end by requiring the client to reply "OK".
      switch (logonFormat)
      {
        case LogonFormat.Legacy:
        case LogonFormat.LegacyWithTimestamp:
          SendLegacyLogons(logons, logonFormat, clientStream, clientIp, commandByte);
          break;

        case LogonFormat.Json:
          SendJsonLogons(logons, clientStream, clientIp, commandByte);
          break;
      }

      // Before returning, wait for confirmation from client that we're done
      ReadAPResponse(clientStream);
    }

    /// <summary>
    /// Send a list of logons to a specific Client IP using the legacy format.
    /// </summary>
    /// <param name="logons">Logons to send.</param>
    /// <param name="logonFormat">Format to send logons in the legacy format.</param>
    /// <param name="clientStream">Stream to send logons over.</param>
    /// <param name="clientIp">IP address of client.</param>
    /// <param name="commandByte">Original command byte from client.</param>
    void SendLegacyLogons(List<Logon> logons, LogonFormat logonFormat, NetworkStream clientStream, string clientIp, byte commandByte)
    {
      if (logons.Count > 0)
      {
        // The legacy count field is 16 bits, so at most 65535 users are sent.
        if (logons.Count <= UInt16.MaxValue)
        {
          _log.Info("Sending {0} users to {1}", logons.Count, clientIp);
        }
        else
        {
          _log.Warn("Sending {0} users to {1} ({2} truncated)", UInt16.MaxValue, clientIp, logons.Count - UInt16.MaxValue);
        }
      }
      else
      {
        _log.Debug("No users to send to {0}", clientIp);
      }

      List<byte> packet = new List<byte>();

      // Send response header; the count field holds at most UInt16.MaxValue, and only that many are sent
      UInt16 numberOfUsers = (UInt16)Math.Min(logons.Count, UInt16.MaxValue);
      // Header: command byte, a 0 byte, then the user count in BitConverter byte order. On
      // little-endian hardware 300 users gives 2C 01.
      packet.Add(commandByte);
      packet.Add(NULL_BYTE);
      packet.AddRange(BitConverter.GetBytes(numberOfUsers));

      // The header goes out as its own packet, and SendAPPacket clears the list for the user data.
      SendAPPacket(packet, PacketFormat.Legacy, clientStream);

      for (int i = 0; i < numberOfUsers; i++)
      {
        Logon logon = logons[i];

        _log.Debug("Processing user " + logon.UserName);

        List<byte> userData = new List<byte>();

        if (logonFormat == LogonFormat.LegacyWithTimestamp)
        {
          userData.AddRange(BitConverter.GetBytes(Global.DateTimeToUnixTimestamp(logon.LogonDate)));
        }

        // IP Address
        userData.AddRange(IPAddress.Parse(logon.IPAddress).GetAddressBytes());

        // UTF-8 Encoded Username
        userData.AddRange(_encoding.GetBytes(logon.UserName));
        // The user name is NUL-terminated. The group count and names follow.
        userData.Add(NULL_BYTE);

        // Build list of group names
        if (logon.Groups.Count > UInt16.MaxValue)
        {
          _log.Warn("Number of groups for user {0} exceeds maximum; truncating {1} groups", logon.UserName, logon.Groups.Count - UInt16.MaxValue);
        }

        UInt16 totalNumberOfGroups = (UInt16)logon.Groups.Count;
        UInt16 numberOfGroups = 0;
        List<byte> groupsData = new List<byte>();

        foreach (Group group in logon.Groups)
        {
          string name;

          if (GlobalService.Settings.GroupOptions == GroupOption.DistinguishedName)
          {
            name = group.GroupDistinguishedName;
          }
          else
          {
            name = group.GroupName;
          }

          // A null name is sent as an empty string, still NUL-terminated. The check below keeps a
          // whole user within 65535 bytes: with 40 bytes of user data, 65000 of groups and a
          // 500-byte name, 40+2+65000+500+1 = 65543, so that group and the rest are dropped.
          byte[] nameBytes = _encoding.GetBytes(name ?? string.Empty);

          // Ensure next group doesn't exceed 64k allowable packet size
          if (userData.Count + 2 + groupsData.Count + nameBytes.Length + 1 > UInt16.MaxValue)
          {
            _log.Error("User has too many groups to send in one packet; truncating {0} groups", (totalNumberOfGroups - numberOfGroups));
            break;
          }

          _log.Debug("Adding group: " + name);

          groupsData.AddRange(nameBytes);
          groupsData.Add(NULL_BYTE);

          numberOfGroups++;
          if (numberOfGroups == totalNumberOfGroups)
          {
            break;
          }
        }

        // The count comes before the names, so names are buffered in groupsData until the count is
        // known.
        userData.AddRange(BitConverter.GetBytes(numberOfGroups));
        userData.AddRange(groupsData);

        // Write user to response if size will fit
        if (packet.Count + userData.Count > UInt16.MaxValue)
        {
          // Send what is buffered before this user would push the packet past 65535. One user
          // always fits in an empty packet, so the next append stays within the limit.
          SendAPPacket(packet, PacketFormat.Legacy, clientStream);
        }

        packet.AddRange(userData);

        if (packet.Count > CHUNK_SIZE)
        {
          SendAPPacket(packet, PacketFormat.Legacy, clientStream);
        }
      }

      // Sends the remainder. If nothing is left, SendAPPacket sends nothing at all.
      SendAPPacket(packet, PacketFormat.Legacy, clientStream);
    }

    /// <summary>
    /// Send a list of logons to a specific Client IP using the JSON format.
    /// </summary>
    /// <param name="logons">Logons to send.</param>
    /// <param name="clientStream">Stream to send logons over.</param>
    /// <param name="clientIp">IP address of client.</param>
    /// <param name="commandByte">Original command byte from client.</param>
    void SendJsonLogons(List<Logon> logons, NetworkStream clientStream, string clientIp, byte commandByte)
    {
      if (logons.Count > 0)
      {
        _log.Info("Sending {0} users to {1}", logons.Count, clientIp);
      }
      else
      {
        _log.Debug("No users to send to {0}", clientIp);
      }

      List<byte> packet = new List<byte>();

      // Send response header
      UInt32 numberOfLogons = (UInt32)logons.Count;
      // Header: command byte, a 0 byte, then a 4-byte logon count, which has no 16-bit cap here.
      packet.Add(commandByte);
      packet.Add(NULL_BYTE);
      packet.AddRange(BitConverter.GetBytes(numberOfLogons));

      // The header uses 2-byte size framing. The JSON body below uses 4-byte framing.
      SendAPPacket(packet, PacketFormat.Legacy, clientStream);

      // Send the logons
      JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
      {
        NullValueHandling = NullValueHandling.Ignore,
        DefaultValueHandling = DefaultValueHandling.Ignore
      };

      // Null and default-valued properties are left out, so the client must treat missing fields
      // as defaults. An empty list gives "[]".
      string json = JsonConvert.SerializeObject(logons, Formatting.None, jsonSerializerSettings);

      packet.AddRange(_encoding.GetBytes(json));

      SendAPPacket(packet, PacketFormat.V2, clientStream);
    }

    /// <summary>
    /// Send JSON formatted diagnostic info to client.
    /// </summary>
    /// <param name="clientStream">Open NetworkStream to send/receive requests.</param>
    void SendDiagnosticInfo(NetworkStream clientStream)
    {
      // Wrap with StreamWriter so it's easier to send text data
      var clientWriter = new StreamWriter(clientStream, _encoding) { AutoFlush = true };
      // A line break is sent before the JSON.
      clientWriter.WriteLine(string.Empty);

      // Prep our special serializer settings
      JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
      // Enums are written as camelCase names rather than numbers.
      jsonSerializerSettings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter() { CamelCaseText = true });

      // Send in human-readable format
      string json = JsonConvert.SerializeObject(new DiagnosticInfo(), Formatting.Indented, jsonSerializerSettings);
      clientWriter.Write(json);

      // Wait for user to read and acknowledge
      string response = ReadResponse(clientStream);
      // Any reply is accepted here, including an empty one.
      _log.Debug("Client says: " + response);
    }

    /// <summary>
    /// Send version info to appliance.
    /// </summary>
    /// <param name="clientStream">Open NetworkStream to send/receive requests.</param>
    void SendVersionInfo(NetworkStream clientStream)
    {
      // Sent with 4-byte framing. Another request is expected once the client has replied "OK".
      string json = JsonConvert.SerializeObject(new VersionInfo(), Formatting.None);

      List<byte> packet = new List<byte>();
      packet.AddRange(_encoding.GetBytes(json));

      SendAPPacket(packet, PacketFormat.V2, clientStream);

      // Wait for confirmation from client before closing
      ReadAPResponse(clientStream);
    }

    /// <summary>
    /// Send a packet to the client using the Append Protocol.
    /// </summary>
    /// <param name="packet">Raw data (header, logons, etc).</param>
    /// <param name="packetFormat">What format the packet is being sent is formatted in.</param>
    /// <param name="clientStream">Stream to send logons over.</param>
    void SendAPPacket(List<byte> packet, PacketFormat packetFormat, NetworkStream clientStream)
    {
      // An empty packet sends nothing, not even a size prefix.
      if (packet.Count == 0)
      {
        return;
      }

      List<byte> packetSize = new List<byte>();

      switch (packetFormat)
      {
        case PacketFormat.Legacy:
          // The 2-byte size field limits a legacy packet to 65535 bytes.
          Int32 bufferSizeLegacy = packet.Count;
          if (bufferSizeLegacy > UInt16.MaxValue)
          {
            // This should never happen
            throw new Exception(string.Format("Size of data to send exceeds maximum legacy packet size: {0}", bufferSizeLegacy));
          }

          // Prepend 2-byte size
          UInt16 bufferSize16 = (UInt16)bufferSizeLegacy;
          packetSize.AddRange(BitConverter.GetBytes(bufferSize16));            
          break;

        case PacketFormat.V2:
          // The 4-byte size allows JSON bodies larger than 65535 bytes.
          UInt32 bufferSize32 = (UInt32)packet.Count;

          // Prepend 4-byte size
          packetSize.AddRange(BitConverter.GetBytes(bufferSize32));
          break;
      }

      // Send the user data
      clientStream.Write(packetSize.ToArray(), 0, packetSize.Count);
      // The list is cleared after sending. Callers rely on this to reuse the same list for the
      // next packet.
      clientStream.Write(packet.ToArray(), 0, packet.Count);

      // Clear the buffer
      packet.Clear();
    }

    /// <summary>
    /// Read a response from the client.
    /// </summary>
    /// <param name="clientStream">Open NetworkStream to send/receive requests.</param>
    /// <returns>Response from client.</returns>
    string ReadResponse(NetworkStream clientStream)
    {
      byte[] responseBuffer = new byte[255];
      // One Read of at most 255 bytes. A reply split across reads is only partly seen, and 0 bytes
      // means the client closed.
      int count = clientStream.Read(responseBuffer, 0, 255);
      return _encoding.GetString(responseBuffer, 0, count);
    }

    /// <summary>
    /// Read a response from the client to AP protocol packet and validate it.
    /// </summary>
    /// <param name="clientStream">Open NetworkStream to send/receive requests.</param>
    void ReadAPResponse(NetworkStream clientStream)
    {
      string response = ReadResponse(clientStream);
      // An empty string means the client closed the connection without replying.
      if (string.IsNullOrEmpty(response))
      {
          throw new Exception("Transmission to client failed");
      }

      _log.Debug("Appliance says: " + response);

      // The match is exact and case-sensitive. Trailing bytes such as a newline or NUL fail it.
      if (response != "OK")
      {
        throw new Exception("Received unexpected response from client");
      }
    }
  }
}
