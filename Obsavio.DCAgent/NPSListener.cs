/*
 * Tails the NPS accounting log in a fixed directory and turns accounting-request rows into Logon
 * events for subscribers. Start runs a background thread that logs the netsh file-log settings,
 * opens the newest matching log at its end, and then polls it every five seconds. A
 * FileSystemWatcher callback meanwhile switches to each newly created log after draining the old
 * one, so both threads share the open StreamReader under lock(this). Each poll wraps that reader
 * in a new CsvReader, accepts only complete 66-column rows and rewinds to the last complete row,
 * so a half-written line is read again next time. A per-IP cache suppresses repeats of the same
 * user for 30 minutes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.DirectoryServices.ActiveDirectory;
using System.Text;
using NLog;
using System.Text.RegularExpressions;
using CsvHelper;
using CsvHelper.Configuration;
using Obsavio.DCAgent;

namespace Obsavio.DCAgent
{
    internal class NPSListener
    {
        /// <summary>
        /// Raised on whichever thread is reading the log while lock(this) is held: the monitor
        /// thread during a poll, or the FileSystemWatcher callback thread when it drains the
        /// previous log.
        /// </summary>
        public delegate void NPSListenerLogonEventHandler(Logon newLogon);
        public event NPSListenerLogonEventHandler NPSListenerLogonEvent;

        private Thread _logListenerThread;
        /// <summary>
        /// Set at the start of MonitorNPSLogs and copied into every parsed Logon's Domain, whatever
        /// domain part the NPS username itself carries.
        /// </summary>
        private String _myDomain;

        // Configuration from netsh nps show filelog
        // The default directory contains the log name and creation time already, so just
        // search this directory for new files periodically and tail the most recent one.
        private FileSystemWatcher _logRotationWatcher = new FileSystemWatcher();
        /// <summary>
        /// Both the startup scan and the FileSystemWatcher use only this directory, so logs written
        /// to another location are not found.
        /// </summary>
        private const String NPS_DEFAULT_LOG_DIRECTORY = @"C:\Windows\System32\LogFiles";
        private const String LOG_FILTER = "*.log";
        /// <summary>
        /// Null whenever no log is open; polling then does nothing until OnLogCreated opens a new
        /// file.
        /// </summary>
        private StreamReader _currentNPSLog = null;
        private long _pollStartPosition; // Where this poll's CsvReader started in the log
        /// <summary>
        /// In milliseconds, as Thread.Sleep expects.
        /// </summary>
        private const int NPS_LOG_POLLING_INTERVAL = 5 * 1000; // 5 seconds

        // Information about the log format can be found at
        // https://technet.microsoft.com/en-us/library/cc776886.aspx
        // Usernames appear in all three formats below:
        //  Contoso\TestUser18
        //  testuser20@contoso.com
        //  CN=testuser19,CN=Users,DC=Contoso,DC=com
        private const int NPS_LOGON_LIFETIME_MINUTES = 30;
        /// <summary>
        /// A row whose field count differs is treated as still being written; ReadNPSLogRow rewinds
        /// to its start and it is read again on the next poll.
        /// </summary>
        private const int NPS_COLUMN_COUNT = 66;
        /// <summary>
        /// Zero-based field indexes passed to CsvReader.GetField; rows are read without a header,
        /// so these positions are the only way fields are located.
        /// </summary>
        private const int NPS_COLUMN_PACKET_TYPE = 4;
        private const int NPS_COLUMN_USER_NAME = 5;
        private const int NPS_COLUMN_FRAMED_IP_ADDRESS = 10;
        /// <summary>
        /// Compared with the value in column NPS_COLUMN_PACKET_TYPE; rows of any other packet type
        /// are skipped.
        /// </summary>
        private const int NPS_PACKET_TYPE_ACCOUNTING_REQUEST = 4;

        private static NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds one entry for each AD profile whose DirectoryServices could be created; profiles
        /// that failed are left out, and the list stays empty when group lookup is not required.
        /// </summary>
        private List<DirectoryServices> _directoryServices = new List<DirectoryServices>();

        // The most recently seen logon for each IP address.
        // Used to prevent duplicate logon events
        private Dictionary<String, NPSLogon> _logons = new Dictionary<String, NPSLogon>();
        /// <summary>
        /// Cache entry keyed by IP address in _logons; it is replaced each time a logon from that
        /// IP is reported.
        /// </summary>
        private class NPSLogon
        {
            public String _username;    // Username from NPS log entry
            public DateTime _created;   // Time we read this logon from the NPS log

            public NPSLogon(String username)
            {
                _username = username;
                // Local time of reading, not the time recorded by NPS; IsKnownLogon measures the
                // 30-minute lifetime from here.
                _created = DateTime.Now;
            }
        }

        /// <summary>
        /// Returns at once; all reading happens on the new thread.
        /// </summary>
        public void Start()
        {
            _log.Info("Starting NPS log monitor");
            _logListenerThread = new Thread(new ThreadStart(InitializeNPSMonitor));
            _logListenerThread.Start();
        }

        public void Stop()
        {
            _log.Info("Stopping NPS log monitor");
            try
            {
                // Watcher events are turned off first, so OnLogCreated cannot start draining or
                // switching logs while the thread is being aborted. Any exception is swallowed,
                // for example when Stop runs before Start and the thread is still null.
                _logRotationWatcher.EnableRaisingEvents = false;
                _logListenerThread.Abort();
                _logListenerThread.Join();
            }
            catch { }
            _log.Info("Listener exited successfully");
        }


        /// <summary>
        /// Thread body started by Start; the endless polling loop in MonitorNPSLogs ends only
        /// through the ThreadAbortException raised by Stop, which is caught quietly, while any
        /// other exception is logged and stops monitoring for good.
        /// </summary>
        private void InitializeNPSMonitor()
        {
            Logging.SetCurrentThreadLogPrefix("NPS");
            _log.Info("NPS log monitor started");
            LogNPSConfiguration();
            try
            {
                MonitorNPSLogs(NPS_DEFAULT_LOG_DIRECTORY);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                _log.Error(e.ToString());
            }
            _log.Info("NPS log monitor stopped");
        }

        /// <summary>
        /// Runs `netsh nps show filelog` purely for diagnostics; any failure is logged and
        /// monitoring goes on with the fixed directory.
        /// </summary>
        private void LogNPSConfiguration()
        {
            try
            {
                // On a 64-bit OS the path goes through Sysnative, which lets a 32-bit process
                // reach the native system directory instead of the redirected one.
                var system = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                    (Environment.Is64BitOperatingSystem ? "Sysnative" : "system32"));
                var netsh = Path.Combine(system, "netsh");
                var npsShowInfo = new System.Diagnostics.ProcessStartInfo();
                npsShowInfo.FileName = netsh;
                npsShowInfo.Arguments = "nps show filelog";
                npsShowInfo.CreateNoWindow = true;
                npsShowInfo.WindowStyle = ProcessWindowStyle.Hidden;
                npsShowInfo.UseShellExecute = false;
                npsShowInfo.RedirectStandardError = true;
                npsShowInfo.RedirectStandardOutput = true;
                var lines = new List<String>();

                using (var process = new System.Diagnostics.Process())
                {
                    process.StartInfo = npsShowInfo;
                    // Output arrives asynchronously; the final callback carries null Data, which
                    // String.Join below writes as an empty line.
                    process.OutputDataReceived += (sender, args) => lines.Add(args.Data);

                    _log.Debug("Invoking {0} {1}", process.StartInfo.FileName, process.StartInfo.Arguments);
                    process.Start();
                    process.BeginOutputReadLine();
                    process.WaitForExit();

                    // A non-zero exit code becomes an exception carrying the collected
                    // standard-output lines; the catch below logs it.
                    if (process.ExitCode != 0)
                    {
                        throw new Exception(String.Format("{0} {1} failed: {2} ({3})",
                            process.StartInfo.FileName,
                            process.StartInfo.Arguments,
                            String.Join("\r\n", lines),
                            process.ExitCode));
                    }

                    _log.Info("`netsh nps show filelog` output:\r\n{0}", String.Join("\r\n", lines));
                }
            }
            catch (Exception e)
            {
                _log.Error("Unable to query NPS configuration: " + e.ToString());
            }
        }

        /// <summary>
        /// Never returns normally: it sets up group lookup, the watcher and the initial log, then
        /// polls forever.
        /// </summary>
        private void MonitorNPSLogs(String logDirectory)
        {
            // Initialize DirectoryServices connections for group lookup
            _myDomain = GetMachineDomainName();
            // Group-lookup connections are made once here and reused for every row; a profile that
            // fails is logged and skipped, not retried.
            if (GlobalService.Settings.AreGroupsRequired())
            {
                foreach (var profile in GlobalService.Settings.ADProfiles)
                {
                    try
                    {
                        _directoryServices.Add(new DirectoryServices(profile));
                    }
                    catch (Exception e)
                    {
                        _log.Error("Could not attach to group searcher: " + e.ToString());
                    }
                }
            }

            _log.Debug("NPS log directory: " + logDirectory);

            // Watch for log rotation events.
            // When rotation occurs, tail the latest existing log, then switch to the new log
            // while tailing the rest of the previous log.
            _logRotationWatcher.Path = logDirectory;
            _logRotationWatcher.Filter = LOG_FILTER;
            _logRotationWatcher.Created += OnLogCreated;
            _log.Debug("Watching NPS log directory for new logs");
            // Watching starts before the directory scan, so a log created during the scan is still
            // caught; the lock-and-null check below then keeps the scan from replacing it.
            _logRotationWatcher.EnableRaisingEvents = true;

            // Tail the most recent log
            String mostRecentLog = String.Empty;
            DateTime mostRecentLogTime = DateTime.MinValue;
            _log.Debug("Existing NPS logs:");
            DirectoryInfo di = new DirectoryInfo(logDirectory);
            foreach (var f in di.EnumerateFiles(LOG_FILTER))
            {
                _log.Debug("{0}, size: {1}, created: {2}, lastmod: {3}",
                    f.Name, f.Length, f.CreationTime, f.LastWriteTime);
                // Only files passing IsNPSLog compete; among them the one with the latest
                // CreationTime wins, and ties keep the first one enumerated.
                if (!IsNPSLog(f.Name))
                {
                    _log.Debug("Filename does not match NPS log-naming conventions; ignoring");
                    continue;
                }
                if (f.CreationTime > mostRecentLogTime)
                {
                    mostRecentLog = f.FullName;
                    mostRecentLogTime = f.CreationTime;
                }
            }

            if (!String.IsNullOrEmpty(mostRecentLog))
            {
                // OnLogCreated may already have opened a newer file on the watcher thread; in that
                // case the scan result is dropped.
                lock (this)
                {
                    if (_currentNPSLog == null)
                    {
                        SetCurrentNPSLog(mostRecentLog);
                    }
                    else
                    {
                        _log.Info("NPS logs rotated while searching for most recently created log");
                    }
                }
            }
            else
            {
                _log.Info("No NPS log found in NPS log directory; watching for new logs");
            }

            while (true)
            {
                // Loop Forever
                PollCurrentNPSLog();
                Thread.Sleep(NPS_LOG_POLLING_INTERVAL);
            }
        }

        /// <summary>
        /// The patterns are case-sensitive and not anchored, so "INxyz.log" and "iaslog1.log"
        /// match, as does any name that contains "IN" anywhere before ".log".
        /// </summary>
        public static bool IsNPSLog(String filename)
        {
            // Matches IN* (inetlog) and iaslog* (DTS log) formats
            return (Regex.IsMatch(filename, @"IN.*\.log") ||
                Regex.IsMatch(filename, @"iaslog.*\.log"));
        }

        /// <summary>
        /// Any exception while reading closes the log, and nothing more is read until the watcher
        /// reports a newly created file.
        /// </summary>
        private void PollCurrentNPSLog()
        {
            lock (this)
            {
                if (_currentNPSLog != null)
                {
                    try
                    {
                        var csv = OpenCurrentNPSLog();
                        ReadCurrentNPSLog(csv);
                    }
                    catch (Exception e)
                    {
                        _log.Error("Failed to read NPS log: " + e.Message);
                        CloseCurrentNPSLog();
                    }
                }
            }
        }

        /// <summary>
        /// Reads every complete row now in the file; ReadNPSLogRow stops at end of file or at a
        /// partial row and leaves the stream positioned for the next poll.
        /// </summary>
        private void ReadCurrentNPSLog(CsvReader csv)
        {
            while (ReadNPSLogRow(csv))
            {
                try
                {
                    // A non-numeric packet-type field makes GetField throw; the catch at the
                    // bottom logs it as an invalid row and moves on.
                    if (csv.GetField<int>(NPS_COLUMN_PACKET_TYPE) != NPS_PACKET_TYPE_ACCOUNTING_REQUEST)
                        continue;

                    var username = csv.GetField(NPS_COLUMN_USER_NAME);
                    var ipAddress = csv.GetField(NPS_COLUMN_FRAMED_IP_ADDRESS);
                    if (String.IsNullOrEmpty(username) || String.IsNullOrEmpty(ipAddress))
                    {
                        _log.Debug("Skipping empty username or IP address");
                        continue;
                    }
                    // An IPv6 address is kept only if it embeds an IPv4 address, which then
                    // replaces it; otherwise the row is dropped.
                    if (!Global.IsIPV4Address(ipAddress))
                    {
                        var ipv4 = Global.ParseEmbeddedIPv4Address(ipAddress);
                        if (!String.IsNullOrEmpty(ipv4))
                        {
                            _log.Debug("Using IPv4 address '{0}' embedded in IPv6 address '{1}'", ipv4, ipAddress);
                            ipAddress = ipv4;
                        }
                        else
                        {
                            _log.Debug("Skipping IPv6 address");
                            continue;
                        }
                    }
                    // The check is on the IPv4 form, so the cache key is the same whether NPS
                    // logged the address as IPv4 or as embedded IPv6.
                    if (IsKnownLogon(username, ipAddress))
                    {
                        _log.Debug("Skipping known logon: {0} from {1}", username, ipAddress);
                        continue;
                    }

                    _log.Debug("New logon event: {0} from {1}", username, ipAddress);
                    var logon = ParseNPSUsername(username);
                    logon.IPAddress = ipAddress;
                    logon.ComputerName = "Unknown";
                    logon.LogonDate = DateTime.Now;
                    // Logons dropped by the logon filter or the group filter are never added to
                    // _logons, so each later row for them runs through the filters again.
                    if (GlobalService.MatchesLogonFilter(logon))
                    {
                        continue;
                    }

                    // If the group lookup throws, the failure is logged at debug level and the
                    // logon is still cached and reported.
                    if (GlobalService.Settings.AreGroupsRequired())
                    {
                        try
                        {
                            logon.Groups = GlobalService.LogonsGroups.GetUserGroups(logon, _directoryServices);
                            var match = GlobalService.Settings.MatchesGroupFilter(logon);
                            if (match != null)
                            {
                                _log.Debug("Logon matches group filter; skipping: {0} ({1})",
                                    match.Group, match.Description);
                                continue;
                            }
                        }
                        catch (Exception e)
                        {
                            _log.Debug("Unable to get groups for logon: " + e);
                        }
                    }

                    // Remember this logon until we age out
                    _logons[ipAddress] = new NPSLogon(username);

                    _log.Info("NPS logon event - User: {0}, IP: {1}, Computer: {2}, Domain: {3}, Groups: {4}",
                        logon.UserName,
                        logon.IPAddress,
                        logon.ComputerName,
                        logon.Domain,
                        logon.Groups.Count);
                    NPSListenerLogonEvent(logon);
                }
                catch (Exception e)
                {
                    _log.Error("Found invalid row in NPS log: " + e.Message);
                    continue;
                }
            }
        }
        
        /// <summary>
        /// Runs on the FileSystemWatcher thread; holding lock(this) keeps it from interleaving with
        /// a poll on the monitor thread.
        /// </summary>
        private void OnLogCreated(Object source, FileSystemEventArgs e)
        {
            lock (this)
            {
                // This loop will always end with the event for the most recently created log
                _log.Info("New log found: " + e.FullPath);

                if (!IsNPSLog(e.Name))
                {
                    _log.Debug("Filename does not match NPS log-naming conventions; ignoring");
                    return;
                }

                // Draining first means rows written to the old file just before rotation are still
                // reported before the reader moves away from it.
                if (_currentNPSLog != null)
                {
                    // Read the previously open log until we reach the end of the file
                    // (which should have been written entirely prior to the creation of
                    // the new log)
                    PollCurrentNPSLog();
                }

                // Start tailing the new log from its beginning: NPS may already have written rows
                // to it
                if (SetCurrentNPSLog(e.FullPath))
                {
                    // SetCurrentNPSLog leaves the stream at the end; rewinding to 0 makes the new
                    // file's first rows count. If opening failed, no log is current.
                    _currentNPSLog.BaseStream.Seek(0, SeekOrigin.Begin);
                }
            }
        }

        /// <summary>
        /// Returns false on failure, with no log open; the caller then reads nothing until another
        /// log is created.
        /// </summary>
        private bool SetCurrentNPSLog(String path)
        {
            try
            {
                _log.Info("Watching current NPS log: " + path);
                // Any previously open log is disposed first, so only one file handle is ever held.
                CloseCurrentNPSLog();
                // Sharing ReadWrite and Delete lets NPS keep appending and lets the file be
                // removed or rotated while it is open here.
                var fs = new FileStream(
                    path,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.ReadWrite | FileShare.Delete);
                _currentNPSLog = new StreamReader(fs, Encoding.UTF8);
                // Reading starts at the current end, so entries already in the file when it is
                // opened are not reported: at startup only sign-ins after the agent starts count.
                // A log created by rotation is read from its beginning (OnLogCreated).
                _currentNPSLog.BaseStream.Seek(0, SeekOrigin.End);
                return true;
            }
            catch (Exception e)
            {
                _log.Error("Failure occurred while trying to open NPS log: " + e.Message);
                CloseCurrentNPSLog();
                return false;
            }
        }

        /// <summary>
        /// Safe to call repeatedly; it always leaves _currentNPSLog null.
        /// </summary>
        private void CloseCurrentNPSLog()
        {
            if (_currentNPSLog != null)
            {
                _currentNPSLog.Dispose();
            }
            _currentNPSLog = null;
        }

        /// <summary>
        /// A fresh CsvReader is built over the same StreamReader on every poll, so parsing always
        /// starts at the reader's current position.
        /// </summary>
        private CsvReader OpenCurrentNPSLog()
        {
            // NPS Log format does not have a header row
            var config = new CsvConfiguration(System.Globalization.CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = false,
                CountBytes = true,
            };
            // Records the absolute byte offset at which this poll starts, because the parser's
            // ByteCount counts only bytes read by this CsvReader.
            _pollStartPosition = _currentNPSLog.BaseStream.Position;
            return new CsvReader(_currentNPSLog, config);
        }

        /// <summary>
        /// Returns true only for a complete row. On end of file, a short row or a parse error it
        /// seeks back to the end of the last complete row and drops buffered data, so the
        /// StreamReader's buffering cannot skip bytes past that point.
        /// </summary>
        private bool ReadNPSLogRow(CsvReader csv)
        {
            // Computed before Read, so it marks the start of the row about to be read. Example: a
            // poll starting at 1000 that has consumed 350 bytes of complete rows gives 1350, and a
            // half-written next row is re-read from 1350.
            var originalPosition = _pollStartPosition + csv.Parser.ByteCount;
            try
            {
                // Ensure we don't tail a partially-written row
                if (!csv.Read())
                {
                    // We reached the end of the file
                    return false;
                }
                // CountBytes in the configuration is what makes Parser.ByteCount available for the
                // offset above.
                if (csv.Parser.Count == NPS_COLUMN_COUNT)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                _log.Debug("Failed to read NPS log row: " + e.Message);
            }

            try
            {
                _currentNPSLog.BaseStream.Seek(originalPosition, SeekOrigin.Begin);
                _currentNPSLog.DiscardBufferedData();
            }
            catch (Exception e)
            {
                _log.Error("Failure occurred while reading NPS log row: " + e.Message);
                // If the seek fails, the log is closed, and PollCurrentNPSLog's loop ends because
                // the row read returned false.
                CloseCurrentNPSLog();
            }
            return false;
        }

        /// <summary>
        /// True only when the same user was already reported from the same IP less than 30 minutes
        /// ago. Example: reported at 0 min, seen again at 29 min → skipped; seen at 31 min →
        /// reported again and the entry renewed. A different user on that IP is always reported.
        /// </summary>
        private bool IsKnownLogon(String username, String ipAddress)
        {
            NPSLogon logon = null;
            if (!_logons.TryGetValue(ipAddress, out logon))
            {
                // Unknown logon (no IP match)
                return false;
            }
            if (logon._username != username)
            {
                // Unknown logon (IP match but different username)
                return false;
            }
            if ((DateTime.Now - logon._created).TotalMinutes >= NPS_LOGON_LIFETIME_MINUTES)
            {
                // Too old; age out this logon.
                // This handles the case where the same username logs off then back on again
                // without requesting a new IP address. A DHCP server would most likely
                // change the address after some time.
                return false;
            }
            return true;
        }

        /// <summary>
        /// The name is resolved once per start; "Unknown" is used when the machine's domain cannot
        /// be read.
        /// </summary>
        private String GetMachineDomainName()
        {
            try
            {
                return Domain.GetComputerDomain().Name;
            }
            catch (Exception e)
            {
                _log.Error("Unable to determine this machine's AD domain: " + e.Message);
                return "Unknown";
            }
        }

        private Logon ParseNPSUsername(String username)
        {
            // Username in NPS log may have one of these forms:
            // CN=testuser19,CN=Users,DC=Contoso,DC=com

            var logon = new Logon();
            logon.Domain = _myDomain;
            var parts = username.Split('\\');
            if (parts.Length == 2)
            {
                logon.UserName = parts[1];
            }
            else
            {
                parts = username.Split('@');
                if (parts.Length == 2)
                {
                    logon.UserName = parts[0];
                }
            }
            // Also covers input like "CORP\" whose user part is empty, which falls back to the
            // full string.
            if (String.IsNullOrEmpty(logon.UserName))
            {
                logon.UserName = username;
            }
            return logon;
        }
    }
}
