/*
 * Hosts one module per process, and the command line chooses which module and which configuration
 * number. Main parses the arguments and then sets up logging with a log file named after the
 * module type and number. It then writes a boxed startup banner with the version and bitness and
 * can start periodic system-status logging. After that it dispatches to one Start method. Each
 * Start method builds a ConfigFactory for that module's configuration class, constructs the module
 * with ConfigID, calls StartVideoAnalysisModul and stores the module in a static field. Main then
 * sleeps in a loop until a failed start clears Running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.VersatileApplicationBase;
using SolneDor.VersatileApplicationBase.DigitalBarriers;
using SolneDor.GatewayService;
using Starter = SolneDor.GatewayService.Starter;

namespace SolneDor.BrateRio
{
    public class Program
    {
        /// <summary>
        /// Created when the type loads, so errors logged in Main before InitLogger runs go through
        /// whatever logger setup exists at that moment.
        /// </summary>
        public static SolneDor.Base.Logger Log = LoggerFactory.GetLogger(typeof(Program));

        /// <summary>
        /// Empty until Main sets it to the entry assembly's directory, and ParseXML builds its log
        /// path from it.
        /// </summary>
        static String AppPath = "";
        /// <summary>
        /// Stays -1 until Main parses args[1], and it is then part of every per-process file name,
        /// e.g. ConfigID 3 with LicensePlateRecognition gives VA_LPR_3.log.
        /// </summary>
        static int ConfigID = -1;
        
        /// <summary>
        /// The CAN_NOT_BE_USED default has no case in InitLogger, in the banner switch or in the
        /// dispatch switch, so any type without a case stops startup.
        /// </summary>
        private static VaModuleType VaType = VaModuleType.CAN_NOT_BE_USED;

        /// <summary>
        /// Must run after ConfigID and VaType are set. Each known type picks a log file named
        /// VA_&lt;tag&gt;_&lt;ConfigID&gt;.log in the system logging directory and the config file
        /// VA_&lt;ConfigID&gt;.log4net.xml. GatewayService instead uses the shared
        /// VA_SGS.log4net.xml. A type with no case returns before InitFromFileOrDefault, so logging
        /// is not initialized here.
        /// </summary>
        private static void InitLogger()
        {
            string configFile = string.Format("VA_{0}.log4net.xml", ConfigID.ToString());
            String defaultLogFile = @"..\log\VA__.log";
            switch(VaType)
            {
                case VaModuleType.Analytics:
                    defaultLogFile = FileUtils.CombinePath(EnvironmentUtils.GetSystemLoggingDirectory(), string.Format("VA_Analytics_{0}.log", ConfigID.ToString()));
                    break;
                case VaModuleType.AnalyticsServer:
                    defaultLogFile = FileUtils.CombinePath(EnvironmentUtils.GetSystemLoggingDirectory(), string.Format("VA_AnalyticsServer_{0}.log", ConfigID.ToString()));
                    break;
                case VaModuleType.LicensePlateRecognition:
                    defaultLogFile = FileUtils.CombinePath(EnvironmentUtils.GetSystemLoggingDirectory(), string.Format("VA_LPR_{0}.log", ConfigID.ToString()));
                    break;
                case VaModuleType.TransGate:
                    defaultLogFile = FileUtils.CombinePath(EnvironmentUtils.GetSystemLoggingDirectory(), string.Format("VA_STE_{0}.log", ConfigID.ToString()));
                    break;
                case VaModuleType.ContainerCodeRecognition:
                    defaultLogFile = FileUtils.CombinePath(EnvironmentUtils.GetSystemLoggingDirectory(), string.Format("VA_CCR_{0}.log", ConfigID.ToString()));
                    break;
                case VaModuleType.GatewayService:
                    defaultLogFile = FileUtils.CombinePath(EnvironmentUtils.GetSystemLoggingDirectory(), string.Format("VA_SGS_{0}.log", ConfigID.ToString()));
                    // The config file name for this type carries no ConfigID, so the per-process
                    // log path reaches the logger through the "logfile" property, set before
                    // initialization.
                    LoggerFactory.SetLoggerProperty("logfile", defaultLogFile);
                    configFile = "VA_SGS.log4net.xml";
                    break;
                case VaModuleType.VCAPI:
                    defaultLogFile = FileUtils.CombinePath(EnvironmentUtils.GetSystemLoggingDirectory(), string.Format("VA_VCAPI_{0}.log", ConfigID.ToString()));
                    break;
                case VaModuleType.AvExport:
                    defaultLogFile = FileUtils.CombinePath(EnvironmentUtils.GetSystemLoggingDirectory(), string.Format("VA_AVExport_{0}.log", ConfigID.ToString()));
                    break;
                case VaModuleType.AnalyticsPipeline:
                    defaultLogFile = FileUtils.CombinePath(EnvironmentUtils.GetSystemLoggingDirectory(), string.Format("VA_AP_{0}.log", ConfigID.ToString()));
                    break;
                case VaModuleType.GenericDVR:
                    defaultLogFile = FileUtils.CombinePath(EnvironmentUtils.GetSystemLoggingDirectory(), string.Format("VA_DVR_{0}.log", ConfigID.ToString()));
                    break;
                case VaModuleType.AlarmManagerExtension:
                    defaultLogFile = FileUtils.CombinePath(EnvironmentUtils.GetSystemLoggingDirectory(), string.Format("VA_ALARM_{0}.log", ConfigID.ToString()));
                    break;
                case VaModuleType.GenericAccessControl:
                    defaultLogFile = FileUtils.CombinePath(EnvironmentUtils.GetSystemLoggingDirectory(), string.Format("VA_AC_{0}.log", ConfigID.ToString()));
                    break;
                default:
                    return;
            }
            // Reached only by the module types listed above, because the default branch has
            // already returned.
            LoggerFactory.InitFromFileOrDefault(configFile, defaultLogFile);
        }

        /// <summary>
        /// Walks the node and all its descendants depth-first. On every element named "file" (any
        /// letter case) it overwrites the "value" attribute with a path relative to AppPath, e.g.
        /// AppPath C:\app and ConfigID 2 give C:\app\..\log\VA_2.log. Other attributes and elements
        /// stay unchanged.
        /// </summary>
        private static void ParseXML(XmlNode node)
        {
            if (node.Name.Equals("file", System.StringComparison.OrdinalIgnoreCase))
            {
                if (node.Attributes != null)
                {
                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        if (attribute.Name.Equals("value", System.StringComparison.OrdinalIgnoreCase))
                        {
                            string XMLVlaue = attribute.Value;
                            String value = "";
                            value = AppPath + @"\..\log\VA_" + ConfigID + ".log";
                            attribute.Value = value;

                        }
                    }
                }
            }

            // Recursion depth equals the XML nesting depth.
            foreach (XmlNode child in node.ChildNodes)
            {
                ParseXML(child);
            }
        }

        /// <summary>
        /// One shared instance for the process, which keeps only the five most recent strings
        /// passed to Add.
        /// </summary>
        public static LastErrors MyLastErrors = new LastErrors();
        /// <summary>
        /// Polled once a second by Main's keep-alive loop and cleared by the catch block of any
        /// Start method.
        /// </summary>
        private static Boolean Running = true;

        /// <summary>
        /// Set only by the optional third argument, and it decides whether StartSystemLogging runs.
        /// </summary>
        static bool HasNoSystemLogging = false;

        /// <summary>
        /// Expects args[0] as the numeric module type and args[1] as the configuration number. With
        /// fewer than two arguments it returns without logging anything.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                return;
            }
            try
            {
                // A non-numeric argument throws here. The catch logs the message and returns
                // before any module starts.
                ConfigID = int.Parse(args[1]);
                // The cast does not check the number against the enum, so an undefined value falls
                // into the default branches later and stops startup after the banner.
                VaType = (VaModuleType)int.Parse(args[0]);

                if (args.Length > 2)
                {
                    // no system logging must be 3rd param, otherwise ignore
                    if (args[2].Contains("nosyslog"))
                    {
                        // Contains matches anywhere in the argument, so any third argument holding
                        // that text turns system logging off.
                        HasNoSystemLogging = true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Main", e.Message);
                return;
            }

            switch(VaType)
            {
                case VaModuleType.Analytics:
                    break;
                case VaModuleType.LicensePlateRecognition:
                    break;
                case VaModuleType.TransGate:
                    break;
                case VaModuleType.ContainerCodeRecognition:
                    break;
                case VaModuleType.GatewayService:
                    break;
                case VaModuleType.VCAPI:
                    break;
                case VaModuleType.AvExport:
                    break;
                case VaModuleType.AnalyticsPipeline:
                    break;
                case VaModuleType.GenericDVR:
                    break;
                case VaModuleType.AlarmManagerExtension:
                    break;
                case VaModuleType.GenericAccessControl:
                    break;
                case VaModuleType.AnalyticsServer:
                    break;
            }

            // Must be set before InitLogger and before anything that builds paths from AppPath.
            AppPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            // Runs only now because the log file name depends on the VaType and ConfigID parsed
            // above.
            InitLogger();

            Log.Info("Main", "");
            Log.Info("Main", "");
            Log.Info("Main", "");
            Log.Debug("Main", AppPath);
            Log.Info("Main", "");
            Log.Info("Main", "************************************************************");
            Log.Info("Main", InAsciiBox("", 60));
            Log.Info("Main", InAsciiBox("Start", 60));
            Log.Info("Main", InAsciiBox("", 60));
            Log.Info("Main", InAsciiBox("BrateRio - Process Nr: " + ConfigID.ToString(), 60));
            Log.Debug("Main", InAsciiBox("There can be more than one, check other log files too!", 60));
            Log.Info("Main", InAsciiBox("", 60));
            try
            {
                String version_pv = "";
                // The executing assembly's file version is split on dots, and every part must
                // parse as an int or the catch below logs a warning instead of a version.
                string[] tempArray = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.ToString().Split('.');
                int[] FileVersion = new int[tempArray.Length];
                for (int i = 0; i < tempArray.Length; i++)
                {
                    FileVersion[i] = int.Parse(tempArray[i]);
                }
                // Fewer than three parts gives the fixed text 5.0.x, e.g. "5.2" becomes 5.0.x.
                if (FileVersion.Length < 3)
                {
                    version_pv = "5.0.x";
                }
                else if (FileVersion.Length == 3 || FileVersion[3] == 0)
                {
                    version_pv = FileVersion[0] + "." + FileVersion[1] + "." + FileVersion[2];
                }
                else
                {
                    version_pv = FileVersion[0] + "." + FileVersion[1] + "." + FileVersion[2] + "_" + String.Format("{0:00}", FileVersion[3]);
                }

                Log.Info("Main", InAsciiBox("Software Version " + version_pv, 60));
            }
            catch
            {
                Log.Warn("Main", "Can not read number of installed patch.");
            }

            Log.Info("Main", InAsciiBox("", 60));
            // The default branch returns before ProductInfo, system logging and module start, so
            // an unrecognised type ends the process after its banner.
            switch (VaType)
            {
                case VaModuleType.Analytics:
                    Log.Info("Main", InAsciiBox("Load VA Process as Analytics module.", 60));
                    break;
                case VaModuleType.AnalyticsServer:
                    Log.Info("Main", InAsciiBox("Load VA Process as Analytics Server module.", 60));
                    break;
                case VaModuleType.LicensePlateRecognition:
                    Log.Info("Main", InAsciiBox("Load VA Process as LPR module.", 60));
                    break;
                case VaModuleType.TransGate:
                    Log.Info("Main", InAsciiBox("Load VA Process as Transcoding Gateway module.", 60));
                    break;
                case VaModuleType.ContainerCodeRecognition:
                    Log.Info("Main", InAsciiBox("Load VA Process as Container Code Recognition module.", 60));
                    break;
                case VaModuleType.GatewayService:
                    Log.Info("Main", InAsciiBox("Load VA Process as SolneDor Gateway Service module.", 60));
                    break;
                case VaModuleType.VCAPI:
                    Log.Info("Main", InAsciiBox("Load VA Process as Video Content Analysis API module.", 60));
                    break;
                case VaModuleType.AvExport:
                    Log.Info("Main", InAsciiBox("Load VA Process as AV Export module.", 60));
                    break;
                case VaModuleType.AnalyticsPipeline:
                    Log.Info("Main", InAsciiBox("Load VA Process as Pipeline module.", 60));
                    break;
                case VaModuleType.GenericDVR:
                    Log.Info("Main", InAsciiBox("Load VA Process as Generic DVR module.", 60));
                    break;
                case VaModuleType.AlarmManagerExtension:
                    Log.Info("Main", InAsciiBox("Load VA Process as AlarmManagerExtension module.", 60));
                    break;
                case VaModuleType.GenericAccessControl:
                    Log.Info("Main", InAsciiBox("Load VA Process as Generic Access Control module.", 60));
                    break;
                default:
                    Log.Info("Main", InAsciiBox("Load VA Process as ...module start canceled.", 60));
                    return;
            }
            // Reports whether the process runs as 32 or 64 bit.
            Log.Info("Main", InAsciiBox(Environment.Is64BitProcess ? "64 bit" : "32 bit", 60));
            Log.Info("Main", InAsciiBox("", 60));
            Log.Info("Main", "************************************************************");

            // Called before any module is constructed, so modules started below run with
            // Product.Server already set.
            ProductInfo.SetCurrentProduct(Product.Server);

            if (!HasNoSystemLogging)
            {
                // Starts in the background and does not block the module start that follows.
                StartSystemLogging();
            }

            // Exactly one Start method runs. A failure inside it is caught there and shows up only
            // through Running.
            switch (VaType)
            {
                case VaModuleType.Analytics:
                    StartOV();
                    break;
                case VaModuleType.AnalyticsServer:
                    StartDigitalBarriers();
                    break;
                case VaModuleType.LicensePlateRecognition:
                    StartLPR();
                    break;
                case VaModuleType.TransGate:
                    StartTG();
                    break;
                case VaModuleType.ContainerCodeRecognition:
                    StartCCR();
                    break;
                case VaModuleType.GatewayService:
                    StartSAG();
                    break;
                case VaModuleType.VCAPI:
                    StartAPI();
                    break;
                case VaModuleType.AvExport:
                    StartAVExport();
                    break;
                case VaModuleType.AnalyticsPipeline:
                    StartPipeline();
                    break;
                case VaModuleType.GenericDVR:
                    StartGenericDVR();
                    break;
                case VaModuleType.AlarmManagerExtension:
                    StartAlarmExtension();
                    break;
                case VaModuleType.GenericAccessControl:
                    StartGenericAccessControl();
                    break;
                default:
                    return;
            }

            // Keeps the process alive while the modules run on their own threads. Running is cleared
            // only when a module fails to start; otherwise Main only leaves by process termination.
            while (Running)
            {
                // One-second poll, so a failed start ends Main within about a second.
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Centers text between two asterisks to a total width of size. For "Start" and 60, rest =
        /// 53, left = 26 and right = 27, giving 1 + 26 + 5 + 27 + 1 = 60 characters. If text is
        /// size - 2 characters or longer, it is only wrapped in asterisks, and longer text makes
        /// the line exceed size.
        /// </summary>
        private static String InAsciiBox(String text, int size)
        {
            String result = "";
            int rest = size - text.Length - 2;
            if (rest <= 0)
            {
                return ("*" + text + "*");
            }
            else
            {
                int left = rest / 2;
                // Odd padding puts the extra space on the right.
                int right = rest - left;
                result += "*";
                for (int i = 0; i < left; i++)
                    result += " ";

                result += text;

                for (int i = 0; i < right; i++)
                    result += " ";
                result += "*";
                return result;
            }
        }

        /// <summary>
        /// Registers the installation-information callback first and then runs LogSystemEnvironment
        /// on a task. The continuation starts repeating status logging every 15 minutes, with
        /// timing from TimerIntervalCalculatorEvenMinutes. The continuation is attached before
        /// Start, uses default options and therefore runs whether the first task finishes or
        /// faults. The method returns without waiting for either.
        /// </summary>
        private static void StartSystemLogging()
        {
            SystemStatusLogging.RegisterLogInformation(InstallationManager.LogInstallationInformation);

            var logInterval = TimeSpan.FromMinutes(15);
            var intervalCalculator = new TimerIntervalCalculatorEvenMinutes(logInterval);

            var task = new Task(SystemStatusLogging.LogSystemEnvironment);
            task.ContinueWith(t => SystemStatusLogging.StartStatusLogging(intervalCalculator));
            task.Start();
        }

        /// <summary>
        /// Holds the one running module for the life of the process. Each Start method assigns it,
        /// and the specific Start methods cast it back to call their extra start steps.
        /// </summary>
        private static VersatileApplicationBaseClass TheVideoAnalyticsRe;

        /// <summary>
        /// Every Start method catches all exceptions, logs a failed start and clears Running, so Main
        /// ends.
        /// </summary>
        public static void StartOV()
        {
            try
            {
                // The factory gets the real file system and a function that builds this module's
                // configuration object from it. The module is then built with ConfigID and that
                // factory before StartVideoAnalysisModul is called.
                var configFactory = new ConfigFactory(new FileSystem(), fileSystem => new VideoAnalyticsConfigObjectVideo(fileSystem));

                TheVideoAnalyticsRe = new VideoAnalyticsOV(ConfigID, configFactory);
                TheVideoAnalyticsRe.StartVideoAnalysisModul();
            }
            catch (Exception e)
            {
                // The message goes to the console and the full exception, stack included, goes to
                // the log.
                Console.WriteLine(e.Message);
                Log.Error("StartOV", e.ToString());
                Running = false;
            }
        }

        /// <summary>
        /// Runs for the AnalyticsServer module type and builds its configuration from
        /// VideoAnalyticsConfigDigitalBarriers.
        /// </summary>
        public static void StartDigitalBarriers()
        {
            try
            {
                IConfigFactory configFactory = new ConfigFactory(new FileSystem(), fileSystem => new VideoAnalyticsConfigDigitalBarriers(fileSystem));

                TheVideoAnalyticsRe = new VideoAnalyticsDigitalBarriers(ConfigID, configFactory);
                TheVideoAnalyticsRe.StartVideoAnalysisModul();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Log.Error("StartDigitalBarriers", e.ToString());
                Running = false;
            }
        }

        /// <summary>
        /// Runs for the TransGate module type and uses the transcoding-engine configuration class.
        /// </summary>
        public static void StartTG()
        {
            try
            {
                IConfigFactory configFactory = new ConfigFactory(new FileSystem(), fileSystem => new VideoAnalyticsConfigTranscodingEngine(fileSystem));

                TheVideoAnalyticsRe = new VideoAnalyticsTransgate(ConfigID, configFactory);
                TheVideoAnalyticsRe.StartVideoAnalysisModul();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Log.Error("StartTG", e.ToString());
                Running = false;
            }
        }

        /// <summary>
        /// Runs for the LicensePlateRecognition module type.
        /// </summary>
        public static void StartLPR()
        {
            try
            {
                IConfigFactory configFactory = new ConfigFactory(new FileSystem(), fileSystem => new VideoAnalyticsConfigLicensePlateRecognition(fileSystem));

                TheVideoAnalyticsRe = new VideoAnalyticsLPR(ConfigID, configFactory);
                TheVideoAnalyticsRe.StartVideoAnalysisModul();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Log.Error("StartLPR", e.ToString());
                Running = false;
            }
        }

        public static void StartCCR()
        {
            try
            {
                // Builds the configuration with the same class as StartLPR, while the module
                // constructed below is VideoAnalyticsCCR.
                IConfigFactory configFactory = new ConfigFactory(new FileSystem(), fileSystem => new VideoAnalyticsConfigLicensePlateRecognition(fileSystem));

                TheVideoAnalyticsRe = new VideoAnalyticsCCR(ConfigID, configFactory);
                TheVideoAnalyticsRe.StartVideoAnalysisModul();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Log.Error("StartCCR", e.ToString());
                Running = false;
            }
        }


        /// <summary>
        /// Needs two steps in order: the base StartVideoAnalysisModul, then StartGatewayService on
        /// the same Starter instance. An exception in either step clears Running.
        /// </summary>
        public static void StartSAG()
        {
            try
            {
                var configFactory = new ConfigFactory(new FileSystem(), fileSystem => new VaConfigGatewayService(fileSystem));

                TheVideoAnalyticsRe = new Starter(ConfigID, configFactory);
                TheVideoAnalyticsRe.StartVideoAnalysisModul();
                (TheVideoAnalyticsRe as Starter).StartGatewayService();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Log.Error("StartSAG", e.ToString());
                Running = false;
            }
        }

        /// <summary>
        /// After the base start it loads plugins, starts the local check and then the device
        /// consistency check, in that order. If any later step throws, Running is cleared even
        /// though StartVideoAnalysisModul has already returned.
        /// </summary>
        public static void StartGenericDVR()
        {
            try
            {
                var configFactory = new ConfigFactory(new FileSystem(), fileSystem => new GenericDVRConfig(fileSystem));

                TheVideoAnalyticsRe = new GenericDVR(ConfigID, configFactory);
                TheVideoAnalyticsRe.StartVideoAnalysisModul();
                (TheVideoAnalyticsRe as GenericDVR).LoadPlugins();
                (TheVideoAnalyticsRe as GenericDVR).StartCheckLocalDM();
                (TheVideoAnalyticsRe as GenericDVR).StartDeviceConsistencyCheck();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Log.Error("StartGenericDVR", e.ToString());
                Running = false;
            }
        }
        public static void StartAPI()
        {
            try
            {
                var configFactory = new ConfigFactory(new FileSystem(), fileSystem => new VaConfigVcaGeneric(fileSystem));

                // Built in a local variable, and the static field is assigned only after
                // StartVideoAnalysisModul returns. If starting throws, the field is left
                // untouched.
                var vcaGeneric = new VideoAnalyticsGeneric(ConfigID, configFactory);
                vcaGeneric.StartVideoAnalysisModul();
                TheVideoAnalyticsRe = vcaGeneric;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Log.Error("StartAPI", e.ToString());
                Running = false;
            }
        }

        /// <summary>
        /// The base start runs first, then AvExportWorker.Start on the same instance.
        /// </summary>
        public static void StartAVExport()
        {
            try
            {
                IConfigFactory configFactory = new ConfigFactory(new FileSystem(), fileSystem => new AvExportConfiguration(fileSystem));

                TheVideoAnalyticsRe = new AvExportWorker(ConfigID, configFactory);
                TheVideoAnalyticsRe.StartVideoAnalysisModul();
                (TheVideoAnalyticsRe as AvExportWorker).Start();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Log.Error("StartAVExport", e.ToString());
                Running = false;
            }
        }

        /// <summary>
        /// Runs for the AnalyticsPipeline module type with its own pipeline configuration class.
        /// </summary>
        static void StartPipeline()
        {
            try
            {
                var configFactory = new ConfigFactory(new FileSystem(), fileSystem => new VaConfigAnalyticsPipeline(fileSystem));

                TheVideoAnalyticsRe = new VersatileApplicationAnalyticsPipeline(ConfigID, configFactory);
                TheVideoAnalyticsRe.StartVideoAnalysisModul();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Log.Error("StartPipeline", e.ToString());
                Running = false;
            }
        }

        /// <summary>
        /// Runs for the AlarmManagerExtension module type, and only the base start is called.
        /// </summary>
        static void StartAlarmExtension()
        {
            try
            {
                var configFactory = new ConfigFactory(new FileSystem(), fileSystem => new VaConfigAlarmManagerExtension(fileSystem));

                TheVideoAnalyticsRe = new AlarmManagerExtension(ConfigID, configFactory);
                TheVideoAnalyticsRe.StartVideoAnalysisModul();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Log.Error("StartAlarmExtension", e.ToString());
                Running = false;
            }
        }

        static void StartGenericAccessControl()
        {
            try
            {
                var configFactory = new ConfigFactory(new FileSystem(), fileSystem => new GenericAccessControlConfig(fileSystem));

                // Unlike the other modules, this runtime also receives a plugin loader and a
                // plugin converter. After the base start it loads plugins and then starts the
                // device consistency check.
                TheVideoAnalyticsRe = new GenericAccessControlRuntime(ConfigID, configFactory, new ACSPluginLoader(), new ACSPluginConverter());
                TheVideoAnalyticsRe.StartVideoAnalysisModul();
                (TheVideoAnalyticsRe as GenericAccessControlRuntime).LoadPlugins();
                (TheVideoAnalyticsRe as GenericAccessControlRuntime).StartDeviceConsistencyCheck();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Log.Error("StartGenericAccessControl", e.ToString());
                Running = false;
            }
        }
    }
}
