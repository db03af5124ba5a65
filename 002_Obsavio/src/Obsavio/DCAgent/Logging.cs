using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;

namespace Obsavio.DCAgent
{
    public static class Logging
    {
        #region Members
        /// <summary>
        /// A line of underscores used as a visual separator in log output.
        /// </summary>
        public const string HorizontalRule = "_______________________________________________________________________________";

        private static string defaultHeaders;
        /// <summary>
        /// Backing flag for LogToConsole.
        /// </summary>
        private static bool logToConsole;
        #endregion Members

        #region Properties

        public static string Headers
        {
            get { return null; }
            set { }
        }

        public static bool LogToConsole
        {
            get { return true; }
            set { }
        }

        #endregion Properties

        #region Methods / Functions
        private static void AddTarget(TargetWithLayout target, string prefix, LogLevel ruleLevel, LoggingConfiguration configuration)
        {
        }

        public static void InitializeLogging(LogLevel logLevel)
        {
        }

        public static void SetCurrentThreadLogPrefix(string LogPrefix)
        {
        }
        #endregion
    }
}
