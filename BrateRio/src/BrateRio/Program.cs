using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.VersatileApplicationBase;

namespace BrateRio
{
    using VaModuleType = SolneDor.VersatileApplicationBase.VaModuleType;

    public class Program : IDisposable
    {
        private int _configID;
        private VaModuleType _vaType;
        private bool _hasNoSystemLogging;
        private static ILogger Log = LoggerFactory.GetLogger(typeof(Program));

        private Runtime _runtime;


        public static void Main(string[] args)
        {
            // check argument and configure i.e. logging system if enough arguments are sent
            ProductInfo.SetCurrentProduct(Product.SolneDorVideoAnalytic);
            // Created before the try block so the catch can still dispose whatever runtime was
            // made before the failure.
            Program prog = new Program();
            try
            {
                // Order matters: logging needs the parsed config number and module type, and the
                // runtime should start only after its log file is set up.
                prog.ParseCommandLine(args);
                prog.StartLogging();
                prog.StartRuntime();
            }
            catch (Exception ex)
            {
                // try to log error to file and stop runtime process
                Log.Error("Main", ex.GetType().Name + " at " + ex.Source + ": " + ex.Message + "\n" + ex.StackTrace);
                // Dispose runs before returning so the runtime and log file are closed even when
                // startup fails and the dispatcher loop never starts.
                prog.Dispose();
                return;
            }

            // runtime must be managed by dispatcher otherwise events are not handled
            Dispatcher.Run();

            // Perform clean up to close any logging file properly
            prog.Dispose();
        }

        /// <summary>
        /// The first argument is the module type number and the second is the configuration number;
        /// an optional third containing "nosyslog" turns off status logging. Fewer than two
        /// arguments leave both at zero, and a non-numeric value makes Int32.Parse throw, which
        /// Main logs before it stops.
        /// </summary>
        private void ParseCommandLine(string[] args)
        {
            //First parameter is the VAModuleType to start
            if (args.Length < 2)
                return;

            _configID = Int32.Parse(args[1]);
            // The cast does not check that the number is a defined module type; an unknown value
            // fails later when its log info or runtime is looked up.
            _vaType = (VaModuleType)Int32.Parse(args[0]);
            if (args.Length > 2 && args[2].Contains("nosyslog"))
                _hasNoSystemLogging = true;
        }

        private void StartLogging()
        {
            VaModulLogInfoRepository repo = new VaModulLogInfoRepository();
            repo.Init(_configID);
            // Get returns null for a module type that is not registered, so the next line would
            // throw.
            VaModulLogInfo logInfo = repo.Get(_vaType);

            //ConfigID is used in fileName to differentiate if one module was start multiple time for windows services options
            string logFile = FileUtils.CombinePath(EnvironmentUtils.GetSystemLoggingDirectory(), $"{logInfo.LogFile}_{_configID}.log");

            // The property is set before the logger is initialised so the logging configuration
            // can refer to this file.
            LoggerFactory.SetLoggerProperty("logfile", logFile);
            LoggerFactory.InitFromFileOrDefault(logInfo.LoggingConfigFile, logFile);

            StartupLogger startuplogger = new StartupLogger(Log);
            startuplogger.Log("Main", _configID, logInfo.Name);

            if (!_hasNoSystemLogging)
            {
                StartSystemLogging();
            }
        }

        private void StartSystemLogging()
        {
            SystemStatusLogging.RegisterLogInformation(new SystemLogger(InstallationManager.GetInstance()).LogInstallationInformation);
            //Log every 15 minutes
            TimeSpan logTimeSpan = TimeSpan.FromMinutes(15);
            TimerIntervalCalculatorEvenMinutes intervalCalculator = new TimerIntervalCalculatorEvenMinutes(logTimeSpan);
            // The environment is logged once at startup; the periodic status logging starts only
            // when that first task finishes, failed or not, because the continuation has no
            // condition.
            Task logSystemEnvironmentTask = new Task(SystemStatusLogging.LogSystemEnvironment);
            logSystemEnvironmentTask.ContinueWith(t => SystemStatusLogging.StartStatusLogging(intervalCalculator));
            logSystemEnvironmentTask.Start();
        }

        private void StartRuntime()
        {
            RuntimeFactory factory = new RuntimeFactory();
            _runtime = factory.Create(_vaType, _configID);
            _runtime.Start();
        }

        public void Dispose()
        {
            // The runtime is null when startup failed before it was created.
            _runtime?.Dispose();
        }
    }
}
