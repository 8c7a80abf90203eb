/*
 * Wraps an ILogger so that each message is written at its matching level with the device name in
 * front, formatted as DeviceName: text.
 */
using System;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    public class DeviceLogger
    {
        protected ILogger Log;
        /// <summary>
        /// Empty by default, so until it is set, messages begin with a bare colon and space.
        /// </summary>
        public string DeviceName = "";

        public DeviceLogger()
        {
            Log = LoggerFactory.GetLogger(typeof(DeviceLogger));			
        }

        public DeviceLogger(ILogger log)
        {
            Log = log;
        }

        public bool IsDebug()
        {
            return Log.IsDebugEnabled();
        }

        /// <summary>
        /// Fatal messages are written at Error level, with the same prefix as Error.
        /// </summary>
        public void Fatal(string text)
        {
            Log.Error("", string.Format("{0}: {1}", DeviceName, text));
        }

        public void Error(string text)
        {
            Log.Error("", string.Format("{0}: {1}", DeviceName, text));
        }

        /// <summary>
        /// Logs only the exception message, without the DeviceName prefix.
        /// </summary>
        public void Error(Exception e)
        {
            Log.Error("", e.Message);
        }

        public void Error(String method, Exception e)
        {
            Log.Error(method, string.Format("{0}: {1}", DeviceName, e.Message));
        }

        public void Error(String method, String text)
        {
            Log.Error(method, string.Format("{0}: {1}", DeviceName, text));
        }

        /// <summary>
        /// Overloads that take no method name pass an empty method string to the logger.
        /// </summary>
        public void Warn(string text)
        {
            Log.Warn("", string.Format("{0}: {1}", DeviceName, text));
        }

        public void Warn(String method, String text)
        {
            Log.Warn(method, string.Format("{0}: {1}", DeviceName, text));
        }

        public void Info(string text)
        {
            Log.Info("", string.Format("{0}: {1}", DeviceName, text));
        }

        public void Info(String method, String text)
        {
            Log.Info(method, string.Format("{0}: {1}", DeviceName, text));
        }

        public void Debug(string text)
        {
            Log.Debug("", string.Format("{0}: {1}", DeviceName, text));
        }

        public void Debug(String method, String text)
        {
            Log.Debug(method, string.Format("{0}: {1}", DeviceName, text));
        }
    }
}
