using log4net;
using log4net.Core;
using System;
using System.Reflection;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace SolneDor.SEIFramework.Logging
{
    public class Logger
    {

        /// <summary>
        /// Every message goes through this single log4net logger at Info level. Filtering is done
        /// by _desiredLogLevel, not by the log4net configuration.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static LogLevel _desiredLogLevel = LogLevel.INF;

        /// <summary>
        /// A custom prefix of log line
        /// </summary>
        private static string _messagePrefix = "";

        public enum LogLevel
        {
            TRC = 0,
            DBG = 1,
            INF = 2,
            WRN = 3,
            ERR = 4,
            Trace = TRC,
            DEBUG = DBG,
            Info = INF,
        }

        /// <summary>
        /// Change log level while plugin is running.
        /// </summary>
        /// <param name="logLevel"></param>
        public static void SetLogLevel(LogLevel logLevel)
        {
            _desiredLogLevel = logLevel;
            // This confirmation is written at INF, so it does not appear when the new level is WRN
            // or ERR.
            Info($"Set log level to {logLevel}");

        }

        public static bool IsLogLevelEnabled(LogLevel logLevel)
        {
            // The comparison depends on the enum order TRC < DBG < INF < WRN < ERR. For example,
            // at WRN, Info is suppressed and Error is written.
            return logLevel >= _desiredLogLevel;
        }

        /// <summary>
        /// Set Log Level
        /// </summary>
        /// <param name="logLevel">TRC, TRACE, DBG, DEBUG, WRN, WARN, WARNING, ERR, ERROR, INF, INFO, otherwise INFORMATION (default)</param>
        public static void SetLogLevel(string logLevel)
        {
            SetLogLevel(String2LogLevel(logLevel));
        }

        /// <summary>
        /// Sets a custom prefix used in front of the log message
        /// </summary>
        /// <param name="messagePrefix"></param>
        public static void SetMessagePrefix(string messagePrefix)
        {
            _messagePrefix = messagePrefix;
        }

        private static void Log(string message, LogLevel optionalLogLevel, string callerFilePath = null)
        {
            if (IsLogLevelEnabled(optionalLogLevel))
            {
                // The thread's name is used when it has one, otherwise its managed thread ID.
                var threadName = Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString();
                // The caller's source file name, without its extension, stands in for the class
                // name. When no path is given, this is null and prints as empty.
                var classname = Path.GetFileNameWithoutExtension(callerFilePath);
                
                // The level is written into the text, so "[ERR]" lines still reach log4net as
                // INFO.
                _log.Info($"{_messagePrefix} [{optionalLogLevel}] [{threadName}] ({classname}) {message}");
            }
        }

        public static void Error(string message, [CallerFilePath]string callerFilePath = null)
        {
            Log(message, LogLevel.ERR, callerFilePath);
        }

        public static void Debug(string message, [CallerFilePath]string callerFilePath = null)
        {
            Log(message, LogLevel.DBG, callerFilePath);
        }

        public static void Info(string message, [CallerFilePath]string callerFilePath = null)
        {
            Log(message, LogLevel.INF, callerFilePath);
        }

        public static void Warn(string message, [CallerFilePath]string callerFilePath = null)
        {
            Log(message, LogLevel.WRN, callerFilePath);
        }

        public static void Trace(string message, [CallerFilePath]string callerFilePath = null)
        {
            Log(message, LogLevel.TRC, callerFilePath);
        }

        /// <summary>
        /// Converts a string to log level value.
        /// </summary>
        /// <param name="logLevelString">TRC, TRACE, DBG, DEBUG, WRN, WARN, WARNING, ERR, ERROR, INF, INFO, otherwise INFORMATION (default)</param>
        /// <returns></returns>
        public static LogLevel String2LogLevel(string logLevelString)
        {
            // A null or unrecognised string maps to INF and never throws.
            switch (logLevelString?.ToUpper())
            {
                case "TRC":
                case "TRACE":
                    return LogLevel.TRC;
                case "DBG":
                case "DEBUG":
                    return LogLevel.DBG;

                case "WRN":
                case "WARN":
                case "WARNING":
                    return LogLevel.WRN;

                case "ERR":
                case "ERROR":
                    return LogLevel.ERR;

                case "INF":
                case "INFO":
                case "INFORMATION":
                default:
                    return LogLevel.INF;
            }
        }

    }
}
