/*
 * Runs the video analytics worker processes as a Windows service. OnStart starts a network date
 * server thread and a starter thread. The starter kills leftover VMS_VA processes, reads every
 * configuration, starts one VMS_VA.exe controller per configuration, and then hands over to a
 * polling thread. Every ten seconds the poller compares the configuration list with _modules: it
 * restarts changed modules, adds new ones and removes those whose configuration is gone. OnStop
 * clears _isRunning so the background loops end, stops the modules, may kill node processes, and
 * stops the date server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using SolneDor.Base;
using SolneDor.ServerExtensionProcessController;
using SolneDor.VersatileApplicationBase;
using SolneDor.VersatileApplicationBase.VaCommon;

namespace SolneDor.ServerExtensionService
{
    /// <summary>
    /// The main service program
    /// </summary>
    public class SolneDorExtensionService : ServiceBase
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SolneDorExtensionService));

        private readonly string _assemblyPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        /// <summary>
        /// Holds the worker controllers and is shared by the starter thread, the polling thread and
        /// OnStop; each entry is matched to its configuration by ConfigID.
        /// </summary>
        private readonly ProcessManagement _modules = new ProcessManagement();
        /// <summary>
        /// Custom command 150 replaces this instance, so OnStop and command 151 act on whichever
        /// server was created last.
        /// </summary>
        private NetworkDateServer _myDateServer;

        /// <summary>
        /// OnStop clears this flag; it is volatile so the starter and polling threads see the
        /// change at their next check and exit.
        /// </summary>
        private volatile bool _isRunning = true;

        private IContainer components;

        public SolneDorExtensionService()
        {
        }

        /// <summary>
        /// startup parameters
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            Log.Info("OnStart", "*");
            Log.Info("OnStart", "Service started.");

            _myDateServer = new NetworkDateServer();
            // The server runs on its own thread, so OnStart returns without waiting for it.
            Thread dateServerThread = new Thread(_myDateServer.StartServer) {Name = "dateServerThread"};
            dateServerThread.Start();

            // Starting the workers involves sleeps of many seconds, so that work runs off the
            // service control thread.
            _processStarter = new Thread(StartProcesses) {Name = "ProcessStarter"};
            _processStarter.Start();
        }

        private void CheckFile()
        {
            // Each pass reads the configurations again, with false as the flag where the starter
            // passes true, and reconciles them with _modules.
            while (_isRunning)
            {
                try
                {
                    List<VideoAnalyticsConfigNumberPair> configPairs =
                        new VersatileApplicationConfig(new System.IO.Abstractions.FileSystem())
                            .GetAllConfigurationsAsNumberPair(false);

                    foreach (VideoAnalyticsConfigNumberPair config in configPairs)
                    {
                        bool exists = false;
                        foreach (ProcessManager module in _modules)
                        {
                            if (config.ConfigID == module.ConfigID)
                            {
                                exists = true;
                                // Example: a module started at change time T1 whose configuration
                                // now reports a later T2 is restarted and its LastStarted set to
                                // T2, so the next pass leaves it alone.
                                if (config.LastChange > module.LastStarted)
                                {
                                    module.LastStarted = config.LastChange;
                                    module.Restart();
                                }
                            }
                        }

                        if (exists == false)
                        {
                            // Any further new configurations are added on later passes, one per
                            // pass.
                            AddNewModuleAndStart(config);
                            break; // otherwise runtime error due to changed _modules
                        }
                    }

                    // This is the reverse check: a module whose ConfigID appears in no
                    // configuration is stopped and removed, at most one per pass.
                    foreach (ProcessManager module in _modules)
                    {
                        // Here the flag starts true and means the module is orphaned; finding any
                        // matching configuration clears it.
                        bool exists = true;
                        foreach (VideoAnalyticsConfigNumberPair config in configPairs)
                        {
                            if (config.ConfigID == module.ConfigID)
                            {
                                exists = false;
                            }
                        }

                        if (exists)
                        {
                            module.Stop();
                            _modules.Remove(module);
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failed pass is only logged, and polling continues.
                    Log.Error("CheckFile", e.Message);
                }

                // The sleep sits outside the try, so a failed pass still waits ten seconds before
                // the next attempt.
                Thread.Sleep(10000);
            }
        }

        /// <summary>
        /// Appends a controller for one configuration and starts it; because the entry is appended,
        /// index Count - 1 is the new controller.
        /// </summary>
        private void AddNewModuleAndStart(VideoAnalyticsConfigNumberPair np)
        {
            try
            {
                bool x64Process = EnvironmentUtils.IsWindows64();

                // A 64-bit process is requested only when the OS is 64-bit and the configuration
                // also asks for one.
                x64Process = x64Process && np.X64;
                _modules.Add(ProcessManager.CreateProcessController());
                _modules[_modules.Count - 1].ProcessName = "VMS_VA.exe";
                _modules[_modules.Count - 1].ProcessPath = _assemblyPath;
                // The worker command line is "type configID"; for example, type 2 with ID 7 gives
                // "2 7".
                _modules[_modules.Count - 1].ProcessArguments = string.Format("{0} {1}", np.Type, np.ConfigID);
                _modules[_modules.Count - 1].ConfigID = np.ConfigID;
                _modules[_modules.Count - 1].LastStarted = np.LastChange;
                _modules[_modules.Count - 1].RestartMode = np.RestartMode;
                try
                {
                    // The g format prints the enum member name, or the number when Type matches no
                    // member; if formatting throws, the description falls back to the executable
                    // name.
                    _modules[_modules.Count - 1].Description = $"{(VaModuleType) np.Type:g} ID: {np.ConfigID}";
                }
                catch
                {
                    _modules[_modules.Count - 1].Description = "VMS_VA.exe";
                }

                _modules[_modules.Count - 1].Start(x64Process);
                // This sleep blocks the polling thread, so the next check comes at least 25
                // seconds after an add (15 here plus 10 in the loop).
                Thread.Sleep(15000);
            }
            catch (Exception e)
            {
                Log.Error("AddNewModuleAndStart", e.Message);
            }
        }

        private Thread _fileChecker;
        private Thread _processStarter;

        private void StartProcesses()
        {
            try
            {
                try
                {
                    // Processes already running under the worker name are killed before any
                    // workers start, so they do not run alongside the ones started below.
                    Process[] processes = Process.GetProcessesByName("VMS_VA");

                    if (processes.Length > 0)
                    {
                        Log.Warn("StartProcesses", "Found old Va processes.");

                        foreach (Process p in processes)
                        {
                            if (p != null)
                            {
                                try
                                {
                                    Log.Warn("StartProcesses",
                                        $"Stop old process:  {p.Id} started: {p.StartTime}\n");
                                    // Reading StartTime can throw too; if it throws inside the
                                    // inner catch, the exception reaches the outer catch, which
                                    // logs a general search problem.
                                    p.Kill();
                                }
                                catch
                                {
                                    Log.Warn("StartProcesses",
                                        $"Could not stop old process:  {p.Id} started: {p.StartTime}\n");
                                }
                            }
                        }
                    }
                }
                catch
                {
                    Log.Warn("StartProcesses", "Problems searching old processes.");
                }

                Log.Debug("StartProcesses", _assemblyPath);
                List<VideoAnalyticsConfigNumberPair> configPairs =
                    new VersatileApplicationConfig(new System.IO.Abstractions.FileSystem())
                        .GetAllConfigurationsAsNumberPair(true);

                string foundConfigs = "";
                // With no configurations, whether null or empty, the service stops itself and
                // returns, so the polling thread is never started.
                if (configPairs == null)
                {
                    Stop();
                    return;
                }

                if (configPairs.Count == 0)
                {
                    Stop();
                    return;
                }

                Thread.Sleep(30000); //Give system time, to startup

                // Checked again after the 30-second wait, so a stop requested during it starts no
                // workers.
                if (!_isRunning)
                {
                    return;
                }

                foreach (VideoAnalyticsConfigNumberPair n in configPairs)
                {
                    foundConfigs += $"Type: {n.Type} ID: {n.ConfigID}\n";
                }

                Log.Info("StartProcesses", "Config Found: \n" + foundConfigs);

                // Each start is followed by a 15-second wait; for example, three configurations
                // take about 30 + 45 seconds before polling begins.
                foreach (VideoAnalyticsConfigNumberPair np in configPairs)
                {
                    // Checked before each start, so OnStop ends the loop between two workers.
                    if (!_isRunning)
                    {
                        return;
                    }

                    try
                    {
                        bool x64Process = EnvironmentUtils.IsWindows64();
                        x64Process = x64Process && np.X64;

                        _modules.Add(ProcessManager.CreateProcessController());
                        _modules[_modules.Count - 1].ProcessName = "VMS_VA.exe";
                        _modules[_modules.Count - 1].ProcessPath = _assemblyPath;
                        _modules[_modules.Count - 1].ProcessArguments = string.Format("{0} {1}", np.Type, np.ConfigID);
                        _modules[_modules.Count - 1].ConfigID = np.ConfigID;
                        _modules[_modules.Count - 1].LastStarted = np.LastChange;
                        _modules[_modules.Count - 1].RestartMode = np.RestartMode;
                        try
                        {
                            _modules[_modules.Count - 1].Description = $"{(VaModuleType) np.Type:g} ID: {np.ConfigID}";
                        }
                        catch
                        {
                            _modules[_modules.Count - 1].Description = "VMS_VA.exe";
                        }

                        _modules[_modules.Count - 1].Start(x64Process);
                        Thread.Sleep(15000); //Give system time, to startup
                    }
                    catch (Exception e)
                    {
                        Log.Error("StartProcesses", e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("StartProcesses", e.Message);
            }

            Log.Info("StartProcesses", "Process started");
            // Polling starts only after the initial starts, and not at all when one of the early
            // returns above is taken.
            _fileChecker = new Thread(CheckFile);
            _fileChecker.Start();
        }

        /// <summary>
        /// Runs the service in this console until Enter is pressed (or the input ends).
        /// </summary>
        internal void RunInConsole()
        {
            // OnStart does not read its arguments, so null is passed here.
            OnStart(null);
            Console.ReadLine();
            OnStop();
        }

        /// <summary>
        /// Shutdown routine
        /// </summary>
        protected override void OnStop()
        {
            _isRunning = false;
            // Modules are stopped one by one inside a try, so one failure does not keep the rest
            // running.
            foreach (ProcessManager module in _modules)
            {
                try
                {
                    module.Stop();
                }
                catch
                {
                    Log.Info("OnStop", "Could not stop process");
                }
            }

            // The node cleanup runs only when a nodejs folder exists under webroot in the
            // installation directory.
            if (Directory.Exists(FileUtils.CombinePath(new[] {EnvironmentUtils.GetInstallationDirectory(), "webroot", "nodejs"})))
            {
                bool restart = false;
                string restServicePath = FileUtils.CombinePath(new[] {EnvironmentUtils.GetInstallationDirectory(),
                    "webroot", "solnedor", "RestService.js"});
                // restart becomes true only when the first line containing rs.onePortVersion also
                // contains "true" in any letter case; a missing file, an unreadable file or no
                // such line leaves it false.
                if (File.Exists(restServicePath))
                {
                    try
                    {
                        foreach (string s in File.ReadAllLines(restServicePath))
                        {
                            if (s.Contains("rs.onePortVersion"))
                            {
                                if (!s.ToLowerInvariant().Contains("true"))
                                {
                                    break;
                                }

                                restart = true;
                                break;
                            }
                        }
                    }
                    catch
                    {
                        Log.Warn("OnStop", "Could not stop rest service.");
                    }
                }


                if (!restart)
                {
                    // maybe other process (RestService) is using node.exe, so kill it only if never used.
                    Process[] pArray = Process.GetProcessesByName("node");
                    // Every process named node, and then every one named node32, is killed, with
                    // one second between kills.
                    if (pArray.Length > 0)
                    {
                        foreach (Process process in pArray)
                        {
                            try
                            {
                                process.Kill();
                                // Close and Dispose run only after Kill succeeds; a throwing Kill
                                // skips them and goes to the warning.
                                process.Close();
                                process.Dispose();
                            }
                            catch
                            {
                                Log.Warn("OnStop", "Could not stop process");
                            }

                            Thread.Sleep(1000);
                        }
                    }

                    pArray = Process.GetProcessesByName("node32");
                    if (pArray.Length > 0)
                    {
                        foreach (Process process in pArray)
                        {
                            try
                            {
                                process.Kill();
                                process.Close();
                                process.Dispose();
                            }
                            catch
                            {
                                Log.Warn("OnStop", "Could not close, dispose or end process");
                            }

                            Thread.Sleep(1000);
                        }
                    }
                }
            }

            // The date server is stopped last, after all the workers.
            _myDateServer.StopServer();
            Log.Info("OnStop", "Service stopped");
        }

        /// <summary>
        /// proceed custom service commands
        /// </summary>
        /// <param name="command"></param>
        /// <remarks>for your information: http://msdn.microsoft.com/en-us/library/system.serviceprocess.servicebase.oncustomcommand.aspx</remarks>
        protected override void OnCustomCommand(int command)
        {
            // Command 150 creates and starts a new date server on an unnamed thread, replacing the
            // reference; command 151 stops the current server; any other code is ignored.
            if (command == 150)
            {
                _myDateServer = new NetworkDateServer();
                new Thread(_myDateServer.StartServer).Start();
            }
            else if (command == 151)
            {
                _myDateServer.StopServer();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ServiceName = "Service1";
        }
    }
}
