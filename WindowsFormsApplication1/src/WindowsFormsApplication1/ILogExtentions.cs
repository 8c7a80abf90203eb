/*
 * Adds Trace and Verbose levels, which ILog has no methods for, by casting the log to
 * ILoggerWrapper and writing through its underlying logger; the message-only overloads pass a null
 * exception.
 */
using System;
using System.Reflection;
using log4net;
using log4net.Core;

namespace WindowsFormsApplication1
{
    public static class ILogExtentions
    {
        /// <summary>
        /// The declaring type tells log4net which class to skip when finding the caller's location.
        /// </summary>
        public static void Trace(this ILog log, String message, Exception exception)
        {
            ((ILoggerWrapper)log).Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, Level.Trace, message, exception);
        }

        public static void Trace(this ILog log, String message)
        {
            Trace(log, message, null);
        }

        /// <summary>
        /// Logs a message at the verbose level
        /// </summary>
        public static void Verbose(this ILog log, String message, Exception exception)
        {
            ((ILoggerWrapper)log).Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, Level.Verbose, message, exception);
        }

        public static void Verbose(this ILog log, String message)
        {
            Verbose(log, message, null);
        }
    }
}
