/*
 * Writes two kinds of log output. The first is a one-off environment description: product and OS
 * version, environment variable names, screens, IP addresses and the .NET runtime. The second is
 * status blocks produced by SystemStatusLogger, which WriteLog wraps in start and end markers
 * after adding lines from functions registered through RegisterLogInformation. OneTimeStatusLog
 * and StartStatusLogging each create a logger, set WriteLog as its output and attach a handler
 * that detaches the logger when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SolneDor.Base
{
    /// <summary>
    /// Class for logging environmental information at startup and cyclically logging status information.
    /// </summary>
    public static class SystemStatusLogging
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SystemStatusLogging));

        /// <summary>
        /// Entries are added in order and never removed in this class. Each one is called for every
        /// status block, one-time and cyclic, on the timer's thread-pool thread.
        /// </summary>
        private static readonly List<Func<IEnumerable<string>>> AdditionalInformationFunctions = new List<Func<IEnumerable<string>>>();

        /// <summary>
        /// Different environmental information are written into the log (e.g. product version, OS version, screens etc.).
        /// </summary>
        public static void LogSystemEnvironment()
        {
            // Sections are written in this fixed order, separated by empty log lines.
            LogProductInformation();
            LogEmptyLine();
            LogSystemVariables();
            LogEmptyLine();
            LogScreenEnvironment();
            LogEmptyLine();
            LogNetworkEnvironment();
            LogEmptyLine();
            LogNetRuntime();
            LogEmptyLine();
        }

        private static void LogEmptyLine()
        {
            // Uses the name of LogSystemEnvironment as the source, so every line of the
            // environment dump carries the same tag.
            Log.Info(nameof(LogSystemEnvironment), string.Empty);
        }

        private static void LogNetRuntime()
        {
            var information = new List<string>();
            // Both runtime queries share one try block, so a failure keeps and still logs any line
            // added before it.
            try
            {
                information.Add(".NET Runtime Version: " + RuntimeEnvironment.GetSystemVersion());
                information.Add(".NET Runtime directory: " + RuntimeEnvironment.GetRuntimeDirectory());
            }
            catch (Exception e)
            {
                Log.Info(nameof(LogSystemEnvironment), "Failed to get .NET Runtime information. Exception: " + e);
            }

            foreach (string s in information)
            {
                Log.Info(nameof(LogSystemEnvironment), s);
            }

            // The list is replaced rather than extended, so the runtime lines above are not
            // written twice.
            information = DotNetVersionDetector.DetectDotNetVersions();
            foreach (string info in information)
            {
                Log.Info(nameof(LogSystemEnvironment), info);
            }
        }

        private static void LogProductInformation()
        {
            if (TryGetBuildDate(out DateTime buildTime))
            {
                // {0,-15} left-aligns the label in 15 characters so the colons of the version
                // lines line up. Without a build date, the bracketed date and time are left out.
                Log.Info(nameof(LogSystemEnvironment), string.Format("{0,-15}: {1} [{2} / {3}] ({4})", "Product Version",
                    ProductInfo.GetFormattedCurrentProductVersion(), buildTime.ToShortDateString(),
                    buildTime.ToShortTimeString(), EnvironmentUtils.GetProductPlatform()));
            }
            else
            {
                Log.Info(nameof(LogSystemEnvironment), string.Format("{0,-15}: {1} {2}", "Product Version",
                    ProductInfo.GetFormattedCurrentProductVersion(), EnvironmentUtils.GetProductPlatform()));
            }

            var operatingSystemEnvironment = new OperatingSystemEnvironment();
            Log.Info(nameof(LogSystemEnvironment), string.Format("{0,-15}: {1} ({2})", "OS Version",
                operatingSystemEnvironment.GetOsVersion(), operatingSystemEnvironment.GetPlatform()));
        }

        private static void LogSystemVariables()
        {
            Log.Info(nameof(LogSystemEnvironment), "Environment Variables");
            foreach (System.Collections.DictionaryEntry e in Environment.GetEnvironmentVariables())
            {
                // Writes the name of every environment variable; values are not written.
                Log.Info(nameof(LogSystemEnvironment), string.Format("  {0}", e.Key));
            }
        }

        private static void LogScreenEnvironment()
        {
            Log.Info(nameof(LogSystemEnvironment), "Screen Environment");
            // Each screen is queried in its own try block, so a failing screen does not stop the
            // others.
            foreach (Screen screen in Screen.AllScreens)
            {
                try
                {
                    Log.Info(nameof(LogSystemEnvironment), string.Format("  {0} {1} {2} {3}",
                        screen.DeviceName, screen.Primary ? ", primary screen" : string.Empty, screen.Bounds, screen.WorkingArea));

                }
                catch (Exception ex)
                {
                    // catch is needed because of Cisco RDP... get access denied 
                    Log.Info(nameof(LogSystemEnvironment), "  Cannot get information about screen: " + ex.Message);
                }
            }
        }

        private static void LogNetworkEnvironment()
        {
            var addressesIPv4 = new List<string>();
            var addressesIPv6 = new List<string>();
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation ip in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    if (!string.Equals(ip.Address.ToString(), "127.0.0.1", StringComparison.Ordinal)) // skip loopback
                    {
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            addressesIPv4.Add(ip.Address + " (" + ip.IPv4Mask + ")");
                        }
                        else
                        {
                            addressesIPv6.Add(ip.Address.ToString());
                        }
                    }
                }
            }

            // Both lists are sorted as strings, and IPv6 addresses are written before IPv4.
            addressesIPv4.Sort();
            addressesIPv6.Sort();

            Log.Info(nameof(LogSystemEnvironment), "Available IP Addresses for " + Environment.MachineName);
            foreach (string s in addressesIPv6)
            {
                Log.Info(nameof(LogSystemEnvironment), "  " + s);
            }
            foreach (string s in addressesIPv4)
            {
                Log.Info(nameof(LogSystemEnvironment), "  " + s);
            }
        }

        internal static bool TryGetBuildDate(out DateTime date)
        {
            return TryGetBuildDate(typeof(SystemStatusLogging).Assembly, out date);
        }

        private static bool TryGetBuildDate(Assembly asm, out DateTime date)
        {
            date = DateTime.MinValue;
            // The file is opened outside the try block, so a missing or unreadable file throws to
            // the caller instead of returning false.
            using (Stream asmStream = new FileStream(asm.Location, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    // Only the first 1024 bytes are read; any bytes the read does not fill stay
                    // zero.
                    var dummy = new byte[1024];
                    asmStream.Read(dummy, 0, dummy.Length);
                    return TryGetBuildDate(dummy, out date);
                }
                catch (Exception ex)
                {
                    Log.Info(nameof(TryGetBuildDate), "Exception calculating build date: " + ex.Message);
                    return false;
                }
            }
        }

        private static bool TryGetBuildDate(byte[] data, out DateTime date)
        {
            date = new DateTime(1970, 1, 1, 0, 0, 0);
            try
            {
                // A 32-bit value at offset 60 is used as a position, and the seconds value is read
                // 8 bytes past it. Example: position 128 reads bytes 136 to 139. A position that
                // puts this read outside the 1024-byte buffer throws, and the method returns
                // false.
                int position = BitConverter.ToInt32(data, 60);
                int val = BitConverter.ToInt32(data, position + 8);
                // seconds since 1970-1-1 in UTC -> convert to DateTime
                date = date.AddSeconds(val);
                // Adds the hours part of the local UTC offset for that date to move the time into
                // local time.
                date = date.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(date).Hours);
            }
            catch (Exception ex)
            {
                Log.Info(nameof(TryGetBuildDate), "Exception calculating build date: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs when a logger disposes itself. Clearing the callback and unsubscribing removes both
        /// links from the logger back to this class.
        /// </summary>
        private static void OnStatusLoggerDisposed(object sender, EventArgs args)
        {
            var statusLogger = sender as SystemStatusLogger;
            if (statusLogger != null)
            {
                statusLogger.LogSystemStatus = null;
                statusLogger.Disposed -= OnStatusLoggerDisposed;
            }
        }

        /// <summary>
        /// Runs inside SystemStatusLogger's timer callback. If a registered function throws, the
        /// exception is caught and logged there, and the rest of that block is not written.
        /// </summary>
        private static void WriteLog(IEnumerable<string> lines)
        {
            Log.Info(nameof(WriteLog), string.Empty);
            Log.Info(nameof(WriteLog), "+++ System Status Log +++");

            // Registered information comes before the measured lines, in registration order.
            foreach (var additionalInformationFunction in AdditionalInformationFunctions)
            {
                var additionalInformation = additionalInformationFunction();
                foreach (var logLine in additionalInformation)
                {
                    Log.Info(nameof(WriteLog), logLine);
                }
            }

            foreach (var line in lines)
            {
                Log.Info(nameof(WriteLog), line);
            }
            Log.Info(nameof(WriteLog), "+++  End of System Status Log +++");
            Log.Info(nameof(WriteLog), string.Empty);
        }

        /// <summary>
        /// Register callback for collect additional information for the system status log.
        /// </summary>
        /// <param name="information">A function to get the information</param>
        public static void RegisterLogInformation(Func<IEnumerable<string>> information)
        {
            AdditionalInformationFunctions.Add(information);
        }

        /// <summary>
        /// Write a one time status into the log.
        /// </summary>
        public static void OneTimeStatusLog()
        {
            // Each call creates a new logger. It primes the counters at once, writes about 500 ms
            // later and then disposes itself, which calls OnStatusLoggerDisposed.
            var logger = new SystemStatusLogger
            {
                LogSystemStatus = WriteLog
            };
            logger.Disposed += OnStatusLoggerDisposed;
            logger.StartOneTimeLog();
        }

        /// <summary>
        /// Write a cyclic status into the log.
        /// </summary>
        /// <param name="intervalCalculator">Calculator for the time between each write.</param>
        public static void StartStatusLogging(ITimerIntervalCalculator intervalCalculator)
        {
            var logger = new SystemStatusLogger
            {
                LogSystemStatus = WriteLog
            };

            logger.Disposed += OnStatusLoggerDisposed;
            // The first cyclic log comes only at the calculator's first due time, so a one-time
            // log is added to give a status right away. Each call starts another independent
            // cyclic logger.
            logger.StartCyclicLog(intervalCalculator);
            OneTimeStatusLog();
        }

    }
}
