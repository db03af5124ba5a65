using System;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Threading;
using NLog;
using Agents;
using Obsavio.DCAgent;

namespace Startup
{
    static class Program
    {
        //
        // Special Console (only if not running as a service)
        //

        //Declares the managed version of a SetConsoleCtrlHandler function.
        [DllImport("Kernel32")]
        public static extern bool SetConsoleCtrlHandler(ConsoleCtrlDelegate HandlerRoutine, Boolean Add);

        // An application-defined function that handles CTRL+C, CTRL+BREAK, CTRL+CLOSE, CTRL+LOGOFF, or CTRL+SHUTDOWN signals.

        // Type for the callback that handles console events.
        public delegate bool ConsoleCtrlDelegate (int CtrlType);

        /// <summary>
        /// Kept in a static field so the delegate is not garbage-collected while the native console
        /// still holds a pointer to it.
        /// </summary>
        private static ConsoleCtrlDelegate consoleCtrlHandler;

        static void Main(params string[] args)
        {
            if (Environment.UserInteractive)
            {
                DirectoryAgent agent = new DirectoryAgent();
                // A console control signal such as Ctrl+C stops the agent, and returning false
                // hands the signal on to the default handler, which ends the process.
                consoleCtrlHandler = CtrlType => { agent.Stop(); return false; };
                SetConsoleCtrlHandler(consoleCtrlHandler, true);
                agent.Start();
                // A timeout of -1 blocks the main thread, so the interactive process stays up
                // after Start returns, until a console control signal ends it.
                Thread.Sleep(-1);
                return;
            }
            // Reached only when not user-interactive, i.e. when launched by the Service Control
            // Manager.
            ServiceBase.Run(new ServiceBase[] { new Service() });
        } // main
    } // class
} // namespace
