
/*
 * Adapts a log4net logger to the INativeLogger interface. Every level check and every write goes
 * straight to one log4net logger, which is fetched by name when the adapter is built; the adapter
 * adds no filtering or formatting of its own.
 */
namespace SolneDor.Base
{
    internal class NativeLoggerLog4Net : INativeLogger
    {

        private log4net.ILog _log4NetLogger;

        internal NativeLoggerLog4Net(string name)
        {
            // log4net's LogManager returns the logger registered under this name, so adapters
            // built with the same name share that logger and its configured level.
            _log4NetLogger = log4net.LogManager.GetLogger(name);
        }

        public bool IsDebugEnabled()
        {
            return _log4NetLogger.IsDebugEnabled;
        }

        public void Debug(string message)
        {
            _log4NetLogger.Debug(message);
        }

        public bool IsInfoEnabled()
        {
            return _log4NetLogger.IsInfoEnabled;
        }

        public void Info(string message)
        {
            _log4NetLogger.Info(message);
        }

        public bool IsWarnEnabled()
        {
            return _log4NetLogger.IsWarnEnabled;
        }

        public void Warn(string message)
        {
            _log4NetLogger.Warn(message);
        }


        public bool IsErrorEnabled()
        {
            return _log4NetLogger.IsErrorEnabled;
        }

        public void Error(string message)
        {
            _log4NetLogger.Error(message);
        }

    }
}
