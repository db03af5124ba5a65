/*
 * Subscribes through WMI to new Security-log entries with event code 4624 or 540 on the host of
 * one ADProfile, connecting locally or remotely with the profile's credentials. A background
 * thread started by Start connects, then blocks in WaitForEvent, turning each event's insertion
 * strings into a Logon. Each Logon is filtered, optionally given its groups, and raised through
 * WMIListenerLogonEvent. Connection or wait failures go through ErrorMessage and are retried after
 * 60 or 10 seconds on an interruptible wait. Stop sets that wait and aborts the thread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.Security.Principal;
using System.Net;
using NLog;
using Obsavio.DCAgent;

namespace Obsavio.DCAgent
{
    internal class WMIListener
    {
        /// <summary>
        /// Raised by ErrorMessage with the profile's host; having no subscriber is allowed because
        /// of the null check.
        /// </summary>
        public delegate void WMIListenerErrorHandler(String host, String message);
        public event WMIListenerErrorHandler WMIListenerError;
           
        /// <summary>
        /// Raised on the listener thread for each logon that passes parsing, the logon filter and
        /// the group filter.
        /// </summary>
        public delegate void WMIListenerLogonEventHandler(Logon newLogon);
        public event WMIListenerLogonEventHandler WMIListenerLogonEvent;

        /// <summary>
        /// Created in InitiateConnection when groups are required, or on first use through the
        /// DirectoryServices property; each reconnect that succeeds replaces it.
        /// </summary>
        private DirectoryServices _directoryService;
        private ADProfile _profile;
        private Thread _wmiEventListenerThread;
        /// <summary>
        /// Used as an interruptible sleep for retry delays. Stop sets it so a pending wait ends at
        /// once; being a manual-reset event, it then stays signaled and later waits no longer
        /// pause.
        /// </summary>
        private ManualResetEvent _waitEvent = new ManualResetEvent(false);

        // Event constants
        private const String EVENT_LOGON =
            "SELECT * FROM __InstanceCreationEvent WITHIN 5 " +
            "WHERE TargetInstance ISA 'Win32_NTLogEvent' " +
            "AND TargetInstance.LogFile = \"Security\" " +
            "AND (TargetInstance.EventCode = '4624' " +
            "OR TargetInstance.EventCode = '540')";

        // Indexes of parameters in the insertion string vector
        private const int IS_USERSID = 4;
        private const int IS_USERNAME = 5;
        private const int IS_LOGONTYPE = 8;
        private const int IS_COMPUTERNAME = 11;
        /// <summary>
        /// The highest index read, which is why ParseInsertionStrings requires at least 19
        /// insertion strings.
        /// </summary>
        private const int IS_IPADDRESS = 18;

        // Logon types (https://msdn.microsoft.com/en-us/library/aa394154.aspx)
        private const int LOGON_TYPE_INTERACTIVE = 2;
        /// <summary>
        /// Only these three logon types are turned into logons; any other value makes
        /// ParseInsertionStrings return null.
        /// </summary>
        private const int LOGON_TYPE_NETWORK = 3;
        private const int LOGON_TYPE_RDP = 10;

        // Placeholder when insertion string for IP address is empty
        private const String IS_BLANK_IP = "-";

        private static NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The profile must be set before the thread starts, since the thread and Stop both read
        /// _profile.
        /// </summary>
        public void Start(ADProfile profile)
        {
            _profile = profile;
            _log.Info("Starting WMI listener on {0} as {1}", _profile.Host, _profile.AuthName);
            _wmiEventListenerThread = new Thread(new ThreadStart(MonitorWMIEvents));
            _wmiEventListenerThread.Start();
        }

        /// <summary>
        /// Inner failures while waiting for events lead to a 10-second pause, then a fresh
        /// connection; failures while connecting lead to a 60-second pause. Leaving the using block
        /// disposes the old watcher before each retry. Both loops exit only on
        /// ThreadAbortException.
        /// </summary>
        private void MonitorWMIEvents()
        {
            Logging.SetCurrentThreadLogPrefix("WMI");
            while (true)
            {
                try
                {
                    // Intialize event monitor and DirectoryServices connections
                    using (var eventWatcher = InitiateConnection())
                    {
                        // Wait for logon events. This call blocks forever
                        try
                        {
                            // Returns only by throwing, since WaitForEvent loops forever.
                            WaitForEvent(eventWatcher);
                        }
                        catch (ThreadAbortException)
                        {
                            // _wmiEventListenerThread.Abort got called; time to shut down.
                            break;
                        }
                        catch (Exception excp)
                        {
                            ErrorMessage(String.Format("Error in monitoring WMI events on {0}: {1}",
                                _profile.Host,
                                excp));
                            _log.Info("Re-connecting to WMI in 10 seconds...");
                            _waitEvent.WaitOne(10 * 1000);
                            _log.Info("Re-connecting to WMI");
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    // _wmiEventListenerThread.Abort got called; time to shut down.
                    break;
                }
                catch (Exception excp)
                {
                    // Report and retry
                    ErrorMessage(String.Format("Unable to connect to WMI events on {0}: {1}",
                        _profile.Host,
                        excp));
                    _log.Info("Restarting in 60 seconds...");
                    _waitEvent.WaitOne(60 * 1000);
                }
            }
        }

        /// <summary>
        /// Status goes to CONNECTING first and to CONNECTED only after Connect succeeds. A failure
        /// here, including the unsupported-OS check, propagates to MonitorWMIEvents and leads to
        /// the 60-second retry.
        /// </summary>
        private ManagementEventWatcher InitiateConnection()
        {
            _profile.CurrentStatus = ADProfile.Status.CONNECTING;

            // Trying to connect to the "root\cimv2" namespace.
            string wmiNamespace = "\\\\" + _profile.Host + "\\root\\cimv2";

            ManagementScope netScope;
            if (_profile.Location == ADProfile.ServerLocation.REMOTE)
            {
                _log.Info("Connecting remotely via WMI: " + _profile.Host);
                ConnectionOptions connOptions = new ConnectionOptions();
                // The user name is sent with a ".\" prefix; PacketPrivacy and Impersonate set the
                // DCOM security used for the remote session, and Connect gives up after 15
                // seconds.
                connOptions.Username = ".\\" + _profile.AuthName;
                connOptions.Password = _profile.AuthPassword;
                connOptions.Impersonation = ImpersonationLevel.Impersonate;
                connOptions.Authentication = AuthenticationLevel.PacketPrivacy;
                connOptions.Timeout = new TimeSpan(0, 0, 15);
                netScope = new ManagementScope(wmiNamespace, connOptions);
            }
            else
            {
                _log.Info("Connecting locally via WMI");
                netScope = new ManagementScope(wmiNamespace);
            }

            // Connect to the Network Scope. Throws if connection fails, or if
            // credentials are incorrect
            netScope.Connect();
            _profile.CurrentStatus = ADProfile.Status.CONNECTED;


            // Check the OS the Remote Server is running.
            ObjectQuery osVersion = new ObjectQuery("Select Name from Win32_OperatingSystem");
            using (ManagementObjectSearcher osVersionSearcher = new ManagementObjectSearcher(netScope, osVersion))
            using (ManagementObjectCollection osVersions = osVersionSearcher.Get())
            foreach (ManagementObject operatingSystem in osVersions)
            {
                string os = operatingSystem["Name"].ToString();
                _log.Debug("OS Version is " + os);
                // The check is a substring test on the OS Name property, so any name containing
                // "2000" or "2003" is rejected.
                if (os.Contains("2000") || os.Contains("2003"))
                {
                    throw new Exception("This version of Windows is not supported: " + os);
                }
            }

            // Create these connections as necessary so that we don't
            // connect every time we poll for logons.
            try 
            {
                // Failure to build the group searcher is reported but not fatal; the field keeps
                // its previous value, and if that is null the property below tries again on first
                // use.
                if (GlobalService.Settings.AreGroupsRequired())
                {
                    _directoryService = new DirectoryServices(_profile);
                }
            }
            catch (Exception e)
            {
                ErrorMessage("Could not attach to group searcher: " + e);
            }

            // Set 5-second timeout for waiting so that we can exit on UI command
            var eventWatcher = new ManagementEventWatcher(netScope, new WqlEventQuery(EVENT_LOGON));
            // A wait that passes 5 seconds with no event throws a Timedout ManagementException,
            // which WaitForEvent swallows before waiting again.
            eventWatcher.Options.Timeout = new TimeSpan(0, 0, 5);
            return eventWatcher;
        }

        /// <summary>
        /// Creates the searcher on first use under lock(this); a constructor exception reaches the
        /// caller, where WaitForEvent's group-lookup catch logs it.
        /// </summary>
        private DirectoryServices DirectoryServices
        {
            get
            {
                lock (this)
                {
                    if (_directoryService == null)
                    {
                        _directoryService = new DirectoryServices(_profile);
                    }
                    return _directoryService;
                }
            }
        }

        /// <summary>
        /// Logs at error level and forwards the same text to WMIListenerError subscribers.
        /// </summary>
        private void ErrorMessage(String message)
        {
            _log.Error(message);
            if (WMIListenerError != null)
            {
                WMIListenerError(_profile.Host, message);
            }
        }

        public void Stop()
        {
            _log.Info("Stopping {0} WMI listener", _profile.Host);
            try
            {
                // The event is set before the abort so a thread sleeping in a retry delay wakes at
                // once; any exception from aborting or joining is swallowed.
                _waitEvent.Set();
                _wmiEventListenerThread.Abort();
                _wmiEventListenerThread.Join();
            }
            catch { }
            _log.Info("Listener exited successfully");
        }

        /// <summary>
        /// Only a timed-out wait is absorbed here; every other exception leaves the method and
        /// makes MonitorWMIEvents reconnect after 10 seconds.
        /// </summary>
        private void WaitForEvent(ManagementEventWatcher eventWatcher)
        {
            while (true)
            {
                try
                {
                    var newEvent = eventWatcher.WaitForNextEvent();
                    _log.Debug("New logon event from " + _profile.Host);
                    // Null covers both skipped logons and parse failures; failures have already
                    // been reported through ErrorMessage.
                    var logon = ParseInsertionStrings(newEvent);
                    if (logon == null)
                        continue; // Not a user's logon
                    // A true result means the logon is dropped without a group lookup.
                    if (GlobalService.MatchesLogonFilter(logon))
                        continue;

                    try
                    {
                        // A failed group lookup is logged at debug level, and the logon is still
                        // reported with whatever Groups it already holds.
                        if (GlobalService.Settings.AreGroupsRequired())
                        {
                            logon.Groups = GlobalService.LogonsGroups.GetUserGroups(logon, DirectoryServices);
                            var match = GlobalService.Settings.MatchesGroupFilter(logon);
                            if (match != null)
                            {
                                _log.Debug("Logon matches group filter; skipping: {0} ({1})",
                                    match.Group, match.Description);
                                continue;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Debug("Unable to get groups for logon: " + e);
                    }

                    _log.Info("WMI logon event - User: {0}, IP: {1}, Computer: {2}, Domain: {3}, Groups: {4}",
                        logon.UserName,
                        logon.IPAddress,
                        logon.ComputerName,
                        logon.Domain,
                        logon.Groups.Count);
                    WMIListenerLogonEvent(logon);
                }
                catch (ManagementException excp)
                {
                    // If the eventWatcher times out on waiting for the next logon, don't give
                    // an error.
                    if (excp.ErrorCode != ManagementStatus.Timedout)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in this order: string count, logon type, account SID, user name, blank IP,
        /// trailing "$" and IPv6. Skips return null with only a debug log, while malformed data
        /// throws into the catch, which reports through ErrorMessage and also returns null.
        /// Example: logon type "5" returns null; a non-numeric type throws and is reported.
        /// </summary>
        private Logon ParseInsertionStrings(ManagementBaseObject newEvent)
        {
            try
            {
                // For instance: Win32_NTLogEvent.Type="information", etc..
                _log.Debug("Parsing insertion strings");
                ManagementBaseObject logonEvent =
                    (ManagementBaseObject)newEvent.Properties["TargetInstance"].Value;
                if (logonEvent == null)
                {
                    throw new Exception("TargetInstance is null");
                }

                var insertionString = (String[])logonEvent["InsertionStrings"];
                if (_log.IsDebugEnabled)
                {
                    _log.Debug("InsertionStrings: " + String.Join(",", insertionString));
                }
                // 19 is IS_IPADDRESS + 1, so every index used below exists.
                if (insertionString.Length < 19)
                {
                    throw new Exception(String.Format("Invalid number of insertion strings: {0}", insertionString.Length));
                }

                // Skip all non-interactive logons
                int logonType = Convert.ToInt32(insertionString[IS_LOGONTYPE]);
                if (logonType != LOGON_TYPE_INTERACTIVE
                    && logonType != LOGON_TYPE_NETWORK
                    && logonType != LOGON_TYPE_RDP)
                {
                    _log.Debug("Logon type skipped: " + insertionString[IS_LOGONTYPE]);
                    return null;
                }

                // Skip SIDs that aren't Users, pertains to TargetUserSid (which is this one),
                // but not SubjectUserSid of logon process
                var userSid = new SecurityIdentifier(insertionString[IS_USERSID]);
                // Any SID that is not a Windows account SID is dropped here.
                if (!userSid.IsAccountSid())
                {
                    _log.Debug(String.Format("Skipping non-user SID: {0}", userSid));
                    return null;
                }

                var userName = insertionString[IS_USERNAME];
                if (String.IsNullOrEmpty(userName))
                {
                    throw new Exception("User name is empty");
                }

                // Extract the IP address from the InsertionStrings
                var ipAddress = insertionString[IS_IPADDRESS];
                if (ipAddress == IS_BLANK_IP)
                {
                    _log.Debug("Skipping blank IP address");
                    return null;
                }

                // Indicative of a machine-level logon; skip these.
                if (userName.EndsWith("$"))
                {
                    _log.Debug("Skipping name " + userName + " ends with $");
                    return null;
                }

                // As in the NPS path, an IPv6 address is kept only when it embeds an IPv4 address.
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
                        return null;
                    }
                }

                // Get the computer name
                var computerName = insertionString[IS_COMPUTERNAME];
                if (String.IsNullOrEmpty(computerName))
                {
                    computerName = "Unknown";
                }

                // Domain comes from the profile rather than the event, and LogonDate is when the
                // event was received here.
                return new Logon()
                {
                    UserName = userName,
                    IPAddress = ipAddress,
                    ComputerName = computerName,
                    Domain = _profile.Domain,
                    LogonDate = DateTime.Now,
                };
            }
            catch (Exception excp)
            {
                ErrorMessage(String.Format("Error parsing data from {0}: {1}", _profile.Host, excp));
                return null;
            }
        }

        /// <summary>
        /// Writes every TargetInstance property of the event to the console, showing only the name
        /// when the value is null.
        /// </summary>
        private void ParseEvent(ManagementBaseObject newEvent)
        {
            foreach (var p in ((ManagementBaseObject)newEvent.Properties["TargetInstance"].Value).Properties)
            {
                if (p.Value != null)
                {
                    Console.WriteLine(p.Name.ToString() + " " + p.Value.ToString());
                }
                else
                {
                    Console.WriteLine(p.Name.ToString());
                }
            }
        }

    }
}
