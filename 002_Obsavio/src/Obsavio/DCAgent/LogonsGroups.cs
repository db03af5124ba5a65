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
        }

        public Logon GetMatchingLogon(Logon logon)
        {
            return null;
        }

        public List<Logon> GetLogonsSince(DateTime since)
        {
            return null;
        }

        public List<Logon> GetLogons()
        {
            return null;
        }
        #endregion
    }
}
