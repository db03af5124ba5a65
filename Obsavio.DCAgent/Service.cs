/*
 * Installs and runs the agent as a Windows service. ProjectInstaller registers a service named
 * Agent under LocalSystem. OnStart creates a Controller and starts it. If that fails, OnStart sets
 * an exit code from any Win32 error and then rethrows. OnStop stops the Controller and clears it.
 * A FileSystemWatcher on the settings file passes each change to the running Controller's
 * SettingsChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using NLog;
using Newtonsoft.Json;

namespace Obsavio.DCAgent
{
    /// <summary>
    /// Lets installer tools such as InstallUtil find this Installer in the assembly and run it.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {

        private System.ComponentModel.IContainer components = null;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstallerObsavioDCAgent;
        private System.ServiceProcess.ServiceInstaller serviceInstaller;
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// LocalSystem needs no credentials, which is why Username and Password are null.
        /// ServiceName must stay equal to the name that Service sets in its own
        /// InitializeComponent.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstallerObsavioDCAgent = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller = new System.ServiceProcess.ServiceInstaller();
            this.serviceProcessInstallerObsavioDCAgent.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstallerObsavioDCAgent.Password = null;
            this.serviceProcessInstallerObsavioDCAgent.Username = null;
            this.serviceInstaller.Description = "Agent service";
            this.serviceInstaller.DisplayName = "Agent";
            this.serviceInstaller.ServiceName = "Agent";
            this.Installers.AddRange(new Installer[] {
                this.serviceProcessInstallerObsavioDCAgent,
                this.serviceInstaller});
        }

    } // class ProjectInstaller

    /// <summary>
    /// Core Service Class - is derived from from ServiceBase and performs the actions when the service starts and stops, plus additional methods if required.
    /// </summary>
    public class Service : ServiceBase
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private Controller logonMonitor = null;
        private System.ComponentModel.IContainer components = null;
        private FileSystemWatcher fileSystemWatcher;

        public Service()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                logger.Info("OnStart: begin");
                // Asks the Service Control Manager for 60000 ms more before it treats startup as
                // hung. Mono's service runner has no Service Control Manager to ask.
                try { RequestAdditionalTime(60000); } catch (NotImplementedException) { }
                // Kept in a local until Start returns, so a throwing Start leaves logonMonitor
                // null and OnStop then has nothing to stop.
                Controller agent = new Controller();
                agent.Start();
                logonMonitor = agent;
                logger.Info("OnStart: done");
            }
            catch (Exception e)
            {
                logger.Error("OnStart failed: " + e.ToString());
                // Set before rethrowing, so the Service Control Manager records this code for the
                // failed start.
                this.ExitCode = GetExitCodeFromException(e);
                throw;
            }
        }

        /// <summary>
        /// Looks at the exception and one level of InnerException only. A Win32Exception gives its
        /// native error code, unless that is 0. Anything else yields -1.
        /// </summary>
        static public int GetExitCodeFromException(Exception e)
        {
            Win32Exception win32Exception = e as Win32Exception;
            if (win32Exception != null && win32Exception.NativeErrorCode != 0)
            {
                return win32Exception.NativeErrorCode;
            }
            // Example: an exception whose InnerException is a Win32Exception with code 5 gives 5.
            // If that wrapper is wrapped once more, the result is -1.
            if (e.InnerException != null)
            {
                win32Exception = e.InnerException as Win32Exception;
                if (win32Exception != null && win32Exception.NativeErrorCode != 0)
                {
                    return win32Exception.NativeErrorCode;
                }
            }
            return -1;
        }

        protected override void OnStop()
        {
            try
            {
                logger.Info("OnStop: begin");
                // Null when OnStart failed or never ran. If Stop throws, the catch logs it,
                // logonMonitor keeps its old value, and ExitCode is still set to 0.
                if (logonMonitor != null)
                {
                    logonMonitor.Stop();
                    logonMonitor = null;
                }
                logger.Info("OnStop: done");
            }
            catch (Exception e)
            {
                logger.Error("OnStop failed: " + e.ToString());
            }
            this.ExitCode = 0;
        }

        /// <summary>
        /// Unlike OnStart, this assigns logonMonitor before Start, so OnStop stops the Controller
        /// even if Start threw. Only a thread abort is caught here, and other exceptions reach the
        /// caller.
        /// </summary>
        public void ServiceWorkerMethod()
        {
            try
            {
                logonMonitor = new Controller();
                logonMonitor.Start();
                logger.Info("Worker: started");
            }
            catch (ThreadAbortException)
            {
                logger.Info("Worker: aborted");
            }
        }

        private void fileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Copied to a local because watcher events run on pool threads, and OnStop may
                // clear the field between the check and the call.
                Controller agent = logonMonitor;
                if (agent != null)
                {
                    agent.SettingsChanged();
                }
            }
            catch (Exception ex)
            {
                logger.Error("Reloading settings failed: " + ex.ToString());
            }
        }

        protected override void Dispose (bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Path is set only after CreateDirectory, because FileSystemWatcher rejects a directory
        /// that does not exist. EnableRaisingEvents takes effect only at EndInit. Renamed also
        /// reaches the handler, which covers saves that write a temporary file and rename it over
        /// the settings file.
        /// </summary>
        private void InitializeComponent()
        {
            this.fileSystemWatcher = new FileSystemWatcher();
            ((ISupportInitialize)(this.fileSystemWatcher)).BeginInit();
            // Watches the settings file, so that a running agent loads what the config tools save.
            Directory.CreateDirectory(Path.GetDirectoryName(Global.SettingsPath));
            this.fileSystemWatcher.Path = Path.GetDirectoryName(Global.SettingsPath);
            this.fileSystemWatcher.Filter = Path.GetFileName(Global.SettingsPath);
            this.fileSystemWatcher.Changed += new FileSystemEventHandler(this.fileSystemWatcher_Changed);
            this.fileSystemWatcher.Created += new FileSystemEventHandler(this.fileSystemWatcher_Changed);
            this.fileSystemWatcher.Renamed += new RenamedEventHandler(this.fileSystemWatcher_Changed);
            this.fileSystemWatcher.EnableRaisingEvents = true;
            this.ServiceName = "Agent";
            ((ISupportInitialize)(this.fileSystemWatcher)).EndInit();
        }
    } // class Service

} // namespace Obsavio.DCAgent
