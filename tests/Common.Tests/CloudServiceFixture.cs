using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Common.Tests
{
    /// <summary>
    /// The cloud service stand-in on a free port, with the data file it ships with.
    /// </summary>
    public class CloudServiceFixture : IDisposable
    {
        private readonly CloudService.CloudService service;

        public CloudServiceFixture()
        {
            Port = FreePort();
            service = new CloudService.CloudService(Port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cloudservice.json"));
            service.Start();
        }

        public int Port { get; }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose() => service.Stop();
    }
}
