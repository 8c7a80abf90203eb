using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using SolneDor.Base;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Logs the exceptions that nothing catches: on the UI thread, on other threads and in tasks nobody waited for.
    /// </summary>
    public static class UnhandledExceptionLogger
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(UnhandledExceptionLogger));

        public static void AddExceptionHandlers()
        {
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            Application.Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Log.Error("UnhandledException", "Unhandled exception (terminating: " + e.IsTerminating + "): " + e.ExceptionObject);
        }

        /// <summary>
        /// The exception is only logged; it goes on as unhandled, as before.
        /// </summary>
        private static void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Log.Error("DispatcherUnhandledException", "Unhandled exception on the UI thread: " + e.Exception);
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Log.Error("UnobservedTaskException", "Unobserved task exception: " + e.Exception);
        }
    }
}
