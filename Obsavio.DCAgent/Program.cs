using Obsavio.DCAgent;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;

namespace Obsavio.DCAgent
{
    internal static class Program
    {
        // http://www.pinvoke.net/default.aspx/kernel32.SetConsoleCtrlHandler
        [DllImport("Kernel32")]
        public static extern bool SetConsoleCtrlHandler(HandlerRoutine Handler, bool Add);
        public delegate bool HandlerRoutine(int CtrlType);

        /// <summary>
        /// Kept in a static field so the delegate is not garbage-collected while the native console
        /// still holds a pointer to it.
        /// </summary>
        private static HandlerRoutine consoleCtrlHandler;

        /// <summary>
        /// Interactive runs use the console, and the Controller is stopped on a console control
        /// event such as Ctrl+C. Otherwise the process runs as a Windows service.
        /// </summary>
        private static void Main(params string[] args)
        {
            if (Environment.UserInteractive)
            {
                // Run in interactive mode (i.e. from console, not started as a service)
                var dca = new Controller();
                // Returning false hands the event on to the default handler, which ends the
                // process once the Controller has stopped.
                consoleCtrlHandler = (int CtrlType) =>
                {
                    dca.Stop();
                    return false;
                };
                SetConsoleCtrlHandler(consoleCtrlHandler, true);
                dca.Start();
                // Blocks the main thread. Work continues on the listener threads until a console
                // control event ends the process.
                Thread.Sleep(-1);
                return;
            }
            ServiceBase.Run(new Service());
        }
    }

    internal class VersionInfo
    {
        public String version
        {
            get
            {
                return Global.ApplicationVersion;
            }
        }
    }
}
