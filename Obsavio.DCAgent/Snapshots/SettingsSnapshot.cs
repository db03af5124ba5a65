/*
 * Describes a settings snapshot through read-only properties: a label, creation and modification
 * times, the Settings and a logon list. Each getter returns null or default(DateTime).
 */
using System;
using System.Collections.Generic;
using Obsavio.DCAgent;

namespace Snapshots
{
    class SettingsSnapshot
    {
        public string Label
        {
            get { return null; }
        }

        public DateTime CreatedAt
        {
            get { return default(DateTime); }
        }

        public DateTime ModifiedAt
        {
            get { return default(DateTime); }
        }

        public Settings CurrentSettings
        {
            get { return null; }
        }

        public List<Logon> LogonList
        {
            get { return null; }
        }
    } // class
} // namespace
