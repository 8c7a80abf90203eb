using System;
using System.IO;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;


namespace SolneDor.Base
{
    public static class LoggerFactory
    {
        #region fields

        /// <summary>
        /// Shared layout for the rolling file, console and in-memory appenders: a bracketed
        /// timestamp, the level padded to five characters, then the message.
        /// </summary>
        private const string LOGPATTERN = "[%d{MMMdd HH:mm:ss}] %-5p %m%n";
        /// <summary>
        /// Static initializers run in text order, so CustomCreateFunction is still null here. This
        /// logger is therefore always log4net-based, even if a custom create function is set later.
        /// </summary>
        private static readonly ILogger Log = GetLogger(typeof(LoggerFactory));

        /// <summary>
        /// When this is non-null, GetLogger uses it instead of log4net. GetLoggerForName and
        /// GetCumulatedLogger ignore it.
        /// </summary>
        private static Func<Type, ILogger> CustomCreateFunction = null;

        /// <summary>
        /// Guards only InitFromFileOrDefault. It is independent of
        /// AlreadyInitializedFromAppSettings.
        /// </summary>
        private static bool AlreadyInitialized = false;

        private static readonly ITimerService Timer = new DefaultTimerService(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5), true);
        private static readonly ITimeService Time = new DefaultTimeService();

        #endregion

        /// <summary>
        /// Tells whether the InitFromAppSettings function resulted in the log configuration being properly initialized, which is the case if the configuration file has been found in the path defined.
        /// </summary>
        public static bool AlreadyInitializedFromAppSettings { get; private set; } = false;

        /// <summary>
        ///   Always call InitFromAppSettings before calling LoggerFactory.GetLogger().
        ///   Using c# statics causes the ctor of the using class (e.g. Program) never be called
        ///   before a call to LoggerFactory.GetLogger() is beeing made (the LoggerFactory couldnt be initialized therefore).
        /// </summary>
        public static void InitFromAppSettings()
        {
            // Avoid multiple initialization
            if (!AlreadyInitializedFromAppSettings)
            {
                // The flag is set before the file check, so a missing file still counts as handled
                // and a later call will not look again.
                AlreadyInitializedFromAppSettings = true;

                // search log4net configfile
                var logfile = new FileInfo(AppDomain.CurrentDomain.FriendlyName + ".log4net");

                // The file name is relative, so it is resolved against the process's current
                // directory.
                if (logfile.Exists)
                {
                    XmlConfigurator.Configure(logfile);
                }
            }
        }
        /// <summary>
        /// Stores the value in log4net's global context, where layouts can read it through a
        /// %property pattern.
        /// </summary>
        public static void SetLoggerProperty(string property, string value)
        {
            log4net.GlobalContext.Properties[property] = value;
        }
        /// <summary>
        ///   This function initialize Logger from an external log4net configuration file
        ///   which is in the configuration directory or - if that isnt available -
        ///   initializes the Logger with some compile-in default-values.
        /// </summary>
        public static void InitFromFileOrDefault(string filename, string defaultLogfile)
        {
            // A second call returns at once, so whichever configuration ran first stays in effect.
            if (AlreadyInitialized)
                return;

            // The resolved path is held in confDir; it points to a file, not to a directory.
            string confDir = EnvironmentUtils.GetFileInConfDirectory(filename);
            if (File.Exists(confDir))
            {
                // ConfigureAndWatch reloads the configuration whenever the file changes on disk.
                XmlConfigurator.ConfigureAndWatch(new FileInfo(confDir));
                Log.Info(nameof(InitFromFileOrDefault), "Log4net initialized from file [ " + confDir + " ]");

                // Add the MemoryAppender to the root logger
                var memoryAppender = new NestedLimitedMemoryAppender
                {
                    Name = "MemoryAppender",
                    Threshold = Level.Info,
                    Layout = new PatternLayout(LOGPATTERN)
                };

                // Appenders must be activated before they are attached, or their options are not
                // applied.
                memoryAppender.ActivateOptions();

                Hierarchy hierarchy = (Hierarchy)log4net.LogManager.GetRepository();
                // The memory appender is added on top of whatever the file configured, so the last
                // events can be read in both the file and the default case.
                hierarchy.Root.AddAppender(memoryAppender);
            }
            else
            {
                // This step writes the first log line itself, so log output starts only after the
                // defaults have been applied.
                InitFromDefaults(defaultLogfile);
                Log.Info(nameof(InitFromFileOrDefault), "Log4net initialized from defaults");
            }

            // Set only after a successful configuration. If an exception is thrown earlier, the
            // next call tries again.
            AlreadyInitialized = true;
        }
        /// <summary>
        /// The built-in setup sends output to a size-rolled file, to the console and to a 20-entry
        /// memory buffer, all at Info level and above.
        /// </summary>
        private static void InitFromDefaults(string defaultLogfile)
        {
            RollingFileAppender roller = new RollingFileAppender();
            roller.File = defaultLogfile;
            roller.Layout = new PatternLayout(LOGPATTERN);
            roller.RollingStyle = RollingFileAppender.RollingMode.Size;
            // 1024 * 1024 = 1,048,576 bytes per file. With 5 backups, at most six files of about 1
            // MiB each are kept.
            roller.MaxFileSize = 1024 * 1024;
            roller.MaxSizeRollBackups = 5;
            // Rolled files keep the extension at the end, as in "app.1.log", instead of
            // "app.log.1".
            roller.PreserveLogFileNameExtension = true;
            roller.ActivateOptions();

            ConsoleAppender console = new ConsoleAppender();
            console.Layout = new PatternLayout(LOGPATTERN);

            // BasicConfigurator attaches the roller to the root logger. The console and memory
            // appenders are added directly below.
            BasicConfigurator.Configure(roller);

            Hierarchy hierarchy = (Hierarchy)log4net.LogManager.GetRepository();
            hierarchy.Root.AddAppender(console);
            // Debug events are dropped at the root, whatever the appender thresholds are.
            hierarchy.Root.Level = Level.Info;

            NestedLimitedMemoryAppender memoryAppender = new NestedLimitedMemoryAppender
            {
                Name = "MemoryAppender",
                Threshold = Level.Info,
                Layout = new PatternLayout(LOGPATTERN)
            };
            memoryAppender.ActivateOptions();

            hierarchy.Root.AddAppender(memoryAppender);
        }

        /// <summary>Logger factory method</summary>
        public static ILogger GetLogger(Type typeOfCaller)
        {
            if (typeOfCaller == null)
            {
                // Throws ArgumentException rather than ArgumentNullException, so callers that
                // catch by exception type must use the base type.
                throw new ArgumentException("Argument type must not be null");
            }

            if (CustomCreateFunction != null)
            {
                return CustomCreateFunction(typeOfCaller);
            }

            return Log4NetCreateFunction(typeOfCaller);
        }

        /// <summary>
        ///   Returns an instance of a special implementation of the Logger interface-type.
        ///   This implementation collects log entries in local fields and writes them to the underlying
        ///   output device as a single message as this object get disposed.
        ///   The purpose of this type is to write outputs in batch mode even in not fully multithreaded-
        ///   and -synchronized environments.
        /// </summary>
        public static ILogger GetCumulatedLogger(Type typeOfCaller)
        {
            // The custom create function is not used here. A null type throws when .Name is read.
            return new CumulatedLoggerImpl(typeOfCaller.Name, new NativeLoggerLog4Net(typeOfCaller.FullName), Timer, Time);
        }

        public static ILogger GetLoggerForName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Argument type must not be null or empty or whitespace");
            }

            // Names always go through log4net; the custom create function applies only to
            // GetLogger.
            return Log4NetCreateFunction(name);
        }

        /// <summary>
        ///   Changes the behaviour of the logger factory. By default (and defined within the standard initialization)
        ///   the factory returns a LoggerImpl object which delegates the output to the log4net framework.
        ///   After this method is called, the factory returns not anymore a Log4Net based logger but the type that
        ///   is returned by the custom create function.
        /// </summary>
        public static void SetCustomCreateFunction(Func<Type, ILogger> createFunction)
        {
            CustomCreateFunction = createFunction;
        }

        /// <summary>
        ///   Remove the custom create function thus returning to the default behaviour.
        /// </summary>
        public static void ClearCustomCreateFunction()
        {
            CustomCreateFunction = null;
        }

        /// <summary>
        /// The short type name is used for display, and the full name picks the log4net logger, so
        /// the hierarchy follows namespaces.
        /// </summary>
        private static ILogger Log4NetCreateFunction(Type typeOfCaller)
        {
            return new LoggerImpl(typeOfCaller.Name, new NativeLoggerLog4Net(typeOfCaller.FullName));
        }

        private static ILogger Log4NetCreateFunction(string name)
        {
            var extractedName = name;
            // The short name is the part after the last dot: "A.B.Worker" gives "Worker". A name
            // ending in a dot, such as "A.B.", is kept whole, because that would give an empty
            // short name.
            if (name.Contains('.') && !name.EndsWith(".", StringComparison.Ordinal))
            {
                extractedName = name.Substring(name.LastIndexOf('.') + 1);
            }
            return new LoggerImpl(extractedName, new NativeLoggerLog4Net(name));
        }
        /// <summary>
        /// Keeps only the newest 20 events, so the buffer stays bounded in long-running processes.
        /// </summary>
        private class NestedLimitedMemoryAppender : MemoryAppender
        {
            protected override void Append(LoggingEvent loggingEvent)
            {
                base.Append(loggingEvent); // store loggingEvent in m_eventsList
                // Each append adds one event, so removing one when the count passes 20 keeps the
                // count at exactly 20.
                if (m_eventsList.Count > 20)
                    m_eventsList.RemoveAt(0); // remove the oldest entry
            }

        }
    }
}
