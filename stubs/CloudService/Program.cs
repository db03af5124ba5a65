// Console host of the cloud service stand-in (see CloudService.cs).
using System;
using System.IO;
using System.Threading;

namespace CloudService
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the port (default 8480) and the data file (default cloudservice.json beside the exe).
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8480;
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cloudservice.json");

            new CloudService(port, dataFile).Start();
            Console.WriteLine($"Cloud service stand-in listening on http://127.0.0.1:{port}/ with {dataFile}.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
