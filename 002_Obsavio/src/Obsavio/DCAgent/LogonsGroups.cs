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
        private Dictionary<string, LogonGroupList> cachedGroups;
        /// <summary>
        /// The newest logon on each IP address: one logon per IP.
        /// </summary>
        private Dictionary<string, Logon> logons = new Dictionary<string, Logon>();
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public List<Group> GetUserGroups(Logon logon, List<DirectoryServices> dsList)
        {
            return null;
        }

        public List<Group> GetUserGroups(Logon logon, DirectoryServices ds)
        {
            return null;
        }

        #region GroupCache Methods
        private LogonGroupList GetGroupCache(string address)
        {
            return null;
        }

        private void AddGroupCache(string address, List<Group> groups)
        {
        }

        #endregion

        #region User Table Methods

        public void AddNewLogon(Logon logon)
        {
            lock (logons)
            {
                logons[logon.IPAddress] = logon;
            }
        }

        public Logon GetMatchingLogon(Logon logon)
        {
            lock (logons)
            {
                Logon known;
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
            return GetLogons().FindAll(l => l.LogonDate > since);
        }

        public List<Logon> GetLogons()
        {
            lock (logons)
            {
                return new List<Logon>(logons.Values);
            }
        }
        #endregion
    }
}
