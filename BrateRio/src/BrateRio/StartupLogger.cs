/*
 * Writes a start-up banner to the logger it is given: blank spacer lines, then a box of asterisks
 * holding the process number, product version, module name and bitness. Program creates it with
 * its static logger right after logging is configured, so the banner comes at the start of the new
 * log output.
 */
using System;
using System.IO;
using System.Reflection;
using SolneDor.Base;

namespace BrateRio
{
    internal class StartupLogger
    {
        private readonly ILogger _logger;

        public StartupLogger(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Most lines go at Info level; the entry assembly's directory and the note about other
        /// processes go at Debug, so they appear only when Debug output is enabled.
        /// </summary>
        public void Log(string methodName, int configId, string name)
        {
            _logger.Info(methodName, "");
            _logger.Info(methodName, "");
            _logger.Info(methodName, "");
            _logger.Debug(methodName, Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            _logger.Info(methodName, "");
            _logger.Info(methodName, "************************************************************");
            // Each boxed line pads to exactly 60 characters, matching the 60-asterisk border
            // lines, as long as the text has at most 57 characters.
            _logger.Info(methodName, InAsciiBox("", 60));
            _logger.Info(methodName, InAsciiBox("Start", 60));
            _logger.Info(methodName, InAsciiBox("", 60));
            _logger.Info(methodName, InAsciiBox("BrateRio - Process No: " + configId, 60));
            _logger.Debug(methodName, InAsciiBox("There can be more than one, check other log files too!", 60));
            _logger.Info(methodName, InAsciiBox("", 60));
            _logger.Info(methodName, InAsciiBox("Software Version " + ProductInfo.GetFormattedCurrentProductVersion(), 60));
            _logger.Info(methodName, InAsciiBox("", 60));
            _logger.Info(methodName, InAsciiBox("Load VA Process as " + name + " module.", 60));
            _logger.Info(methodName, InAsciiBox(Environment.Is64BitProcess ? "64 bit" : "32 bit", 60));
            _logger.Info(methodName, InAsciiBox("", 60));
            _logger.Info(methodName, "************************************************************");
        }

        /// <summary>
        /// Centers text between two asterisks in a field of size characters, putting the odd extra
        /// space on the right. Example: "Start" (5 chars) with size 60 gives i = 53, left = 26,
        /// right = 27, so 1 + 26 + 5 + 27 + 1 = 60. When the text leaves no room (i ≤ 0), it
        /// returns the text wrapped in asterisks, which is wider than size.
        /// </summary>
        private string InAsciiBox(string text, int size)
        {
            var output = "";
            var i = size - text.Length - 2;

            if (i <= 0)
            {
                return "*" + text + "*";
            }

            var left = i / 2;
            var right = i - left;
            output += "*";

            for (var t = 0; t < left; t++)
            {
                output += " ";
            }

            output += text;

            for (var t = 0; t < right; t++)
            {
                output += " ";
            }

            output += "*";
            return output;
        }
    }
}
