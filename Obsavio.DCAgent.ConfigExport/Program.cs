/*
 * Takes exactly one output file path, rejects bad arguments with exit code 81, and otherwise
 * passes the settings path and that target to Settings.Decrypt.
 */
using System;

namespace Obsavio.DCAgent.ConfigExport
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
                return OnInvalidParameter("Please enter the path to which to export the current configuration");

            string path = args[0];
            // Only an existing directory is refused here; a path that does not exist yet passes
            // this check.
            if (System.IO.Directory.Exists(path))
                return OnInvalidParameter("Please enter the path to a file, not a directory");

            Console.WriteLine("Exporting configuration: " + path);

            Settings.Decrypt(Global.SettingsPath, path);

            Console.WriteLine("Current configuration exported");

            return 0;
        }

        private static int ERROR_INVALID_PARAMETER = 81;
        /// <summary>
        /// Prints the message and returns the shared error code, which Main returns directly as the
        /// exit code.
        /// </summary>
        private static int OnInvalidParameter(string error)
        {
            Console.WriteLine(error);
            return ERROR_INVALID_PARAMETER;
        }
    }
}
