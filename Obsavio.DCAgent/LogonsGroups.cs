/*
 * Keeps two in-memory tables that several threads can share. One caches each user's groups under
 * the lowercased "user@domain" key for LogonGroupList.Lifetime. The other holds the latest Logon
 * per IP address. GetUserGroups tries the cache first, then asks each directory in order and
 * caches the first non-null answer; a directory that throws is logged and skipped. Each table is
 * locked on the dictionary itself, and readers receive copies.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Grouping;


namespace Obsavio.DCAgent
{
    public class LogonsGroups
    {
        /// <summary>
        /// Group lists cached per address string.
        /// </summary>
        private Dictionary<string, LogonGroupList> cachedGroups = new Dictionary<string, LogonGroupList>();
        /// <summary>
        /// The newest logon on each IP address: one logon per IP.
        /// </summary>
        private Dictionary<string, Logon> logons = new Dictionary<string, Logon>();
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public List<Group> GetUserGroups(Logon logon, List<DirectoryServices> dsList)
        {
            // Example: user "Alice" in domain "CORP" gives "Alice@CORP", which is stored as
            // "alice@corp", so names that differ only in case share one entry.
            string address = logon.UserName + "@" + logon.Domain;
            LogonGroupList cached = GetGroupCache(address);
            if (cached != null)
            {
                // A copy is returned so the caller's changes do not alter the cached list.
                return new List<Group>(cached);
            }
            // The first directory that knows the user gives the groups.
            foreach (DirectoryServices ds in dsList)
            {
                try
                {
                    List<Group> groups = ds.GetUserGroups(logon.UserName);
                    // Null means this directory does not know the user. An empty list counts as an
                    // answer and is cached.
                    if (groups != null)
                    {
                        AddGroupCache(address, groups);
                        // The caller gets this list itself, while AddGroupCache stores a separate
                        // copy of it.
                        return groups;
                    }
                }
                catch (Exception e)
                {
                    logger.Error("Unable to get groups of {0} from {1}: {2}", logon.UserName, ds.Host, e.Message);
                }
            }
            // Reached when dsList is empty, every directory returned null, or every directory
            // threw. Nothing is cached, so the next call asks the directories again.
            return new List<Group>();
        }

        public List<Group> GetUserGroups(Logon logon, DirectoryServices ds)
        {
            return GetUserGroups(logon, new List<DirectoryServices> { ds });
        }

        #region GroupCache Methods
        private LogonGroupList GetGroupCache(string address)
        {
            lock (cachedGroups)
            {
                LogonGroupList groups;
                // An entry that is present but no longer fresh is treated like a miss.
                if (cachedGroups.TryGetValue(address.ToLowerInvariant(), out groups) && groups.IsFresh)
                {
                    return groups;
                }
                return null;
            }
        }

        private void AddGroupCache(string address, List<Group> groups)
        {
            lock (cachedGroups)
            {
                // Setting Timestamp here matters: left at DateTime.MinValue, the entry would never
                // count as fresh.
                cachedGroups[address.ToLowerInvariant()] = new LogonGroupList(groups) { Timestamp = DateTime.Now };
            }
        }

        #endregion

        #region User Table Methods

        public void AddNewLogon(Logon logon)
        {
            lock (logons)
            {
                // Replaces any earlier logon on the same IP, whichever user it belonged to.
                logons[logon.IPAddress] = logon;
            }
        }

        public Logon GetMatchingLogon(Logon logon)
        {
            lock (logons)
            {
                Logon known;
                // Requires the same IP and a user name equal when case is ignored. The domain is
                // not compared.
                if (logons.TryGetValue(logon.IPAddress, out known)
                    && String.Equals(known.UserName, logon.UserName, StringComparison.OrdinalIgnoreCase))
                {
                    return known;
                }
                return null;
            }
        }

        public List<Logon> GetLogonsSince(DateTime since)
        {
            // The comparison is strict, so a logon dated exactly at since is left out. Filtering
            // runs on a snapshot taken under the lock.
            return GetLogons().FindAll(l => l.LogonDate > since);
        }

        public List<Logon> GetLogons()
        {
            lock (logons)
            {
                // The copy is taken under the lock, so callers can enumerate it while other
                // threads add logons.
                return new List<Logon>(logons.Values);
            }
        }
        #endregion
    }
}
