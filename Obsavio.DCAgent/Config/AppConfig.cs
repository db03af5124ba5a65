/*
 * Holds the process-wide Settings and LogonsGroups in static volatile fields, so a value written
 * on one thread is seen by reads on others. IsLogonAllowed returns false for every logon.
 */
using Obsavio.DCAgent;

namespace Config
{
    static class AppConfig
    {
        /// <summary>
        /// Null until some caller assigns Settings, so readers must allow for null.
        /// </summary>
        private static volatile Settings settings = null;
        private static volatile LogonsGroups logonsGroups = new LogonsGroups();
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public static Settings Settings { get { return settings; } set { settings = value; } }
        public static LogonsGroups Groups { get { return logonsGroups; } set { logonsGroups = value; } }

        public static bool IsLogonAllowed(Logon logon)
        {
            return false;
        }

    } // class

} // namespace
