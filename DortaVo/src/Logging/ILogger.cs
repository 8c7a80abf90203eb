using System;

namespace DortaVo.Logging {
    /// <summary>
    /// A named logger: lines go to the project's log of OLogger, which writes only in debug mode
    /// (a debug.mode file in the working folder).
    /// </summary>
    public interface ILogger {
        /// <summary>The folder of the program, where debug.mode and the Logs folder are looked for.</summary>
        string WorkingFolder { get; }
        bool IsTraceEnabled { get; }
        void Trace(string message);
        void Debug(string message);
        /// <summary>The values are written after the message.</summary>
        void Info(string message, params object[] values);
        void Error(string message);
        void Error(string message, Exception ex);
        void Error(Exception ex);
    }
}
