using System;
using System.IO;
using System.Reflection;
using DortaVo.Logging;

namespace DortaVo {
    /// <summary>
    /// One logger per project name, on the shared LoggerWrapper of that name.
    /// </summary>
    public static class LoggerFactory {
        public static ILogger GetOrCreateLogger(string projectName) {
            return new Logger(LoggerWrapper.GetInstance(projectName));
        }

        private sealed class Logger : ILogger {
            private readonly LoggerWrapper _wrapper;

            internal Logger(LoggerWrapper wrapper) {
                _wrapper = wrapper;
            }

            public string WorkingFolder {
                get { return Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location); }
            }

            public bool IsTraceEnabled {
                get { return File.Exists(Path.Combine(WorkingFolder, "debug.mode")); }
            }

            public void Trace(string message) { _wrapper.WriteLine(message, LogLevels.LOGGER_VERBOSE); }
            public void Debug(string message) { _wrapper.WriteLine(message, LogLevels.LOGGER_DEBUG); }
            public void Info(string message, params object[] values) { _wrapper.WriteLine(message + string.Join(" ", values), LogLevels.LOGGER_INFO); }
            public void Error(string message) { _wrapper.WriteLine("ERROR " + message, LogLevels.LOGGER_INFO); }
            public void Error(string message, Exception ex) {
                Error(message);
                _wrapper.WriteLine(ex);
            }
            public void Error(Exception ex) { _wrapper.WriteLine(ex); }
        }
    }
}
