/*
 * Declares an importer for logon records from CSV files. It holds a worker thread, an input
 * directory with a FileSystemWatcher, a stream reader, a list of directory services and a table of
 * recently seen logons, and it exposes the LogonImported event. Every method body here is either
 * empty or returns a fixed value.
 */
using System;
using System.Threading;
using System.IO;
using Newtonsoft.Json;
using NLog;
using System.Collections.Generic;
using CsvHelper;
using Obsavio.DCAgent;

namespace Import
{
    partial class CsvLogonImporter
    {
        private Thread runThread;
        private String inputDir;
        private FileSystemWatcher watcher;
        private StreamReader streamReader;
        private List<DirectoryServices> directoryServices = null;
        private static Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Recently seen logons keyed by string, each holding the user name and the time it was
        /// last seen.
        /// </summary>
        private Dictionary<string, ProfileEntry> recentLogons;

        /// <summary>
        /// The constructor assigns nothing from its Logon, so a new entry has a null UserName and a
        /// LastSeen of DateTime.MinValue.
        /// </summary>
        private class ProfileEntry {
            public string UserName;
            public DateTime LastSeen;

            public ProfileEntry(Logon logon) { }
        } // class

        /// <summary>
        /// Raised for logons produced by the import.
        /// </summary>
        public event LogonImportedArgs LogonImported;

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Seek()
        {
        }

        public void ReadUntilEOF()
        {
        }

        private void ImportFile(string fileName)
        {
        }

        /// <summary>
        /// Returns true for any name, null included, without reading the argument.
        /// </summary>
        public static bool IsImportableFile(string fileName)
        {
            return true;
        }

        private void ProcessPending()
        {
        }

        private void ReadLdapLogonEvents(CsvReader csvReader)
        {
        }

        void OmitMachineLogoffEvents(object sender, FileSystemEventArgs e)
        {
        }

        /// <summary>
        /// Returns true for every path, so every input file passes this check.
        /// </summary>
        bool IsInputFileNewEnough(string InputFile)
        {
            return true;
        }

        void ResetWatcher()
        {
        }

        /// <summary>
        /// Returns null on every call, so a caller that reads from the result without a null check
        /// throws.
        /// </summary>
        CsvReader GetLogonsCSVReader()
        {
            return null;
        }

        bool TryReadHeader(CsvReader csvReader)
        {
            return true;
        }

        /// <summary>
        /// Returns true for any user and domain, so every logon counts as new.
        /// </summary>
        bool IsLogonNew (string userName, string domain)
        {
            return true;
        }

        string GetLogonEventDataFromFiles ()
        {
            return null;
        }

        /// <summary>
        /// Returns null for every line.
        /// </summary>
        Logon ParseLogon(string line)
        {
            return null;
        }
    } // class

} // namespace
