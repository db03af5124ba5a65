/*
 * A ServiceCommand with static slots for a logger, ServiceHost, DirectoryMonitor list,
 * CsvLogonImporter and ClientListener. Every method returns at once: the string and profile
 * getters return null, and CheckState returns true.
 */
using Obsavio.DCAgent;
using App.DirectoryWatch;
using Import;
using Listening;
using Newtonsoft.Json;
using NLog;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;

namespace Agents
{
    class DirectoryAgent : ServiceCommand
    {
        /// <summary>
        /// Static, so every DirectoryAgent instance shares one logger, host, monitor list, importer
        /// and listener.
        /// </summary>
        static Logger logger = NLog.LogManager.GetCurrentClassLogger();
        static ServiceHost serviceHost;
        static List<DirectoryMonitor> directoryMonitors;
        static CsvLogonImporter logonImporter;
        static ClientListener userStateProtocol;
        #region events methods

        /// <summary>
        /// Program.Main calls this in interactive mode before blocking its thread, so once it
        /// returns the console process only waits.
        /// </summary>
        public void Start()
        {
        }

        private string GetLogonEventData()
        {
            return null;
        }

        private string GetADEventData()
        {
            return null;
        }

        void OpenDatabase()
        {
        }

        void DeleteAllLogons()
        {
        }

        void ReloadLogons()
        {
        }

        void RemoveOldLogons(Logon logon)
        {
        }

        void RemoveMatchingLogons(string ntDomain, string user)
        {
        }

        void AddNewLogon(Logon logon)
        {
        }
        public List<ADProfile> GetADProfiles()
        {
            return null;
        }

        public List<APProfile> GetAPProfiles()
        {
            return null;
        }

        public void SettingsChanged()
        {
        }
        /// <summary>
        /// The console control handler calls this on Ctrl+C and similar signals, before the default
        /// handler ends the process.
        /// </summary>
        public void Stop()
        {
        }

        static bool CheckState()
        {
            return true;
        }
        #endregion event methods
    }


}
