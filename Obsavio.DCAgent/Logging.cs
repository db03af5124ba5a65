/*
 * Builds the NLog configuration in code. Each InitializeLogging call creates a fresh configuration
 * with a file target beside the settings file and, when LogToConsole is set, a console target.
 * Both targets share one layout and one minimum level, and the new configuration then replaces the
 * active one. Header text goes into the log file once after each assignment to Headers.
 * SetCurrentThreadLogPrefix stores a per-thread value that the layout prints with every message.
 */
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

        /// <summary>
        /// Null until Headers is assigned; while it is null or empty, no file header is added.
        /// </summary>
        private static string defaultHeaders;
        /// <summary>
        /// Backing flag for LogToConsole.
        /// </summary>
        private static bool logToConsole;
        /// <summary>
        /// Set to true by InitializeLogging when it attaches the header, and reset to false by each
        /// Headers assignment.
        /// </summary>
        private static bool headersWritten;
        #endregion Members

        #region Properties

        public static string Headers
        {
            get { return defaultHeaders; }
            // Clearing the flag makes the next InitializeLogging write the header again, even when
            // the text is unchanged.
            set { defaultHeaders = value; headersWritten = false; }
        }

        public static bool LogToConsole
        {
            get { return logToConsole; }
            set { logToConsole = value; }
        }

        /// <summary>
        /// The log file, beside the settings file.
        /// </summary>
        public static string LogFilePath
        {
            get { return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Global.SettingsPath), "DCAgent.log"); }
        }

        #endregion Properties

        #region Methods / Functions
        private static void AddTarget(TargetWithLayout target, string name, LogLevel ruleLevel, LoggingConfiguration configuration)
        {
            target.Name = name;
            // Example line: a timestamp, then "INFO " (uppercase, padded on the right to five
            // characters), then the LogPrefix value, then the logger's short name and the message.
            target.Layout = "${longdate} ${level:uppercase=true:padding=-5} ${mdc:item=LogPrefix} ${logger:shortName=true}: ${message}";
            configuration.AddTarget(target);
            // Debug maps to Debug and Info maps to Info. Any other value, whatever it is, makes
            // Error the minimum level.
            NLog.LogLevel minLevel = ruleLevel == LogLevel.Debug ? NLog.LogLevel.Debug
                : ruleLevel == LogLevel.Info ? NLog.LogLevel.Info : NLog.LogLevel.Error;
            // The "*" pattern applies the rule to every logger name.
            configuration.LoggingRules.Add(new LoggingRule("*", minLevel, target));
        }

        public static void InitializeLogging(LogLevel logLevel)
        {
            var configuration = new LoggingConfiguration();
            // WriteHeaderWhenInitialFileNotEmpty also writes the header when appending to an
            // existing file.
            var file = new FileTarget { FileName = LogFilePath, WriteHeaderWhenInitialFileNotEmpty = true };
            // The headers are written once after they are set; a later call only sets the level again.
            if (!string.IsNullOrEmpty(Headers) && !headersWritten)
            {
                headersWritten = true;
                // Each $, { and } is doubled before the text reaches SimpleLayout, which otherwise
                // reads ${...} as a layout renderer.
                file.Header = new SimpleLayout(Headers.Replace("$", "$$").Replace("{", "{{").Replace("}", "}}"));
            }
            AddTarget(file, "file", logLevel, configuration);
            if (LogToConsole)
            {
                AddTarget(new ConsoleTarget(), "console", logLevel, configuration);
            }
            // Assigning a new configuration drops every target and rule from earlier calls.
            LogManager.Configuration = configuration;
        }

        public static void SetCurrentThreadLogPrefix(string LogPrefix)
        {
            // The key must match ${mdc:item=LogPrefix} in the layout above. The value is visible
            // only on the calling thread.
            MappedDiagnosticsContext.Set("LogPrefix", LogPrefix);
        }
        #endregion
    }
}
