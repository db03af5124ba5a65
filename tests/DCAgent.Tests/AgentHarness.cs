using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Obsavio.DCAgent;
using Xunit;

namespace DCAgent.Tests
{
  /// <summary>
  /// Tests that start the agent share its settings file, ports and static state.
  /// </summary>
  [CollectionDefinition("Agent", DisableParallelization = true)]
  public class AgentCollection
  {
  }

  /// <summary>
  /// Runs the agent's own Service through OnStart and OnStop, as mono-service does.
  /// </summary>
  public class TestService : Service
  {
    public void Begin() { OnStart(new string[0]); }
    public void End() { OnStop(); }

    public static TestService Run(Settings settings)
    {
      settings.Save();
      var service = new TestService();
      service.Begin();
      return service;
    }
  }

  public static class LogFile
  {
    /// <summary>
    /// Appends as a log's writer does, sharing the file: Mono keeps the share mode of the first
    /// open handle until all are closed, so a writer that shares only reading would lock out the
    /// next write while the listener's reader is open.
    /// </summary>
    public static void Append(string path, string text)
    {
      using (var writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete)))
      {
        writer.Write(text);
      }
    }
  }

  /// <summary>
  /// An appliance speaking the agent's protocol.
  /// </summary>
  public class Appliance : IDisposable
  {
    readonly TcpClient _client;
    readonly NetworkStream _stream;

    public Appliance(int port, string localAddress = "127.0.0.1")
    {
      _client = new TcpClient(new IPEndPoint(IPAddress.Parse(localAddress), 0));
      _client.Connect(IPAddress.Loopback, port);
      _stream = _client.GetStream();
      _stream.ReadTimeout = 5000;
    }

    public string ReadText()
    {
      var buffer = new byte[4096];
      int count = _stream.Read(buffer, 0, buffer.Length);
      return Encoding.UTF8.GetString(buffer, 0, count);
    }

    public void Send(byte request) { _stream.WriteByte(request); }
    public void Ok() { Send(Encoding.UTF8.GetBytes("OK")); }
    void Send(byte[] data) { _stream.Write(data, 0, data.Length); }

    public byte[] Read(int count)
    {
      var data = new byte[count];
      for (int read = 0; read < count;)
      {
        int n = _stream.Read(data, read, count - read);
        if (n == 0) throw new EndOfStreamException();
        read += n;
      }
      return data;
    }

    public byte[] ReadPacket() { return Read(BitConverter.ToUInt16(Read(2), 0)); }
    public byte[] ReadPacketV2() { return Read((int)BitConverter.ToUInt32(Read(4), 0)); }

    public void Dispose() { _client.Close(); }
  }
}
