/*
 * Supervises one external process through a ProcessController and restarts it after it exits.
 * Start builds the start info from ProcessPath and processName, starts the process and arms
 * RestartTimer through RestartScheduler. When the controller reports an exit and a restart is
 * requested, a background delegate call waits RestartDelay on myARE and then either starts the
 * process again or, if Stop signalled the event, reports the restart as cancelled. Scheduled
 * restarts only kill the process and then go through this same exit path. The flags
 * IsRestartRequested, IsProcessRunning and Runstate are shared by the public calls, the controller
 * callbacks and the timer threads, and Init must run before Start because Start dereferences
 * controller.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading;
using SolneDor.Base;

namespace SolneDor.ServerExtensionProcessController
{
    public class ProcessManager
    {
     /// <summary>
     /// Carries the text, an error flag and an optional exception, and is raised through OnMessage.
     /// </summary>
     public delegate void MessageEventHandler(object sender, EventArgs e, string message, bool error, Exception ex);
        public event EventHandler NextScheduleChanged;
        public event EventHandler RestartDelayStart;
        public event EventHandler RestartDelayEnd;
        public event EventHandler RestartDelayCancelled;
        public event EventHandler RunStateChanged;

        private ILogger Log = LoggerFactory.GetLogger(typeof(ProcessManager));
        public string Description = "";        
        public int ConfigID = -1;
        public long LastStarted = -1;

        /// <summary>
        /// A negative value turns off scheduled restarts: Schedule returns at once and Start arms
        /// no timer.
        /// </summary>
        public int RestartMode = 0;
        public string ProcessPath = String.Empty;
        public string ProcessArguments = String.Empty;        
        /// <summary>
        /// Start and Restart set this to true and Stop sets it to false. Controller_ProcessExited
        /// reads it to choose between a delayed restart and setting Runstate to false.
        /// </summary>
        bool IsRestartRequested = true;
        /// <summary>
        /// RestartScheduler receives this value together with its weekday or its day of the month.
        /// </summary>
        DateTime RestartMask = DateTime.Now;
        bool IsRestartWeekly = false;                 

        public DateTime NextSchedule { get { return NextScheduleProperty; } }

        String processName = String.Empty;

        public String ProcessName
        {
            get { return processName; }
            set { processName = value; }
        }
        #region BatchPath, Intermission (Property)

        String batchPath = String.Empty;

        public string BatchPath
        {
            get { return batchPath; }
            // A non-empty value creates the IntermissionHandler that RestartFromExitEvent runs
            // before each restart. A null or empty value only clears the handler, so the getter
            // still returns the previous path.
            set
            {
                if (value != null && value != String.Empty)
                {
                    intermission = new IntermissionHandler(value);
                    batchPath = value;
                }
                else
                {
                    intermission = null;
                }
            }
        }

        /// <summary>
        /// Stays at DateTime.MinValue until Schedule first runs. Schedule compares its ticks to
        /// decide whether to announce a change.
        /// </summary>
        DateTime NextScheduleProperty = DateTime.MinValue;        
        /// <summary>
        /// Holds the last reading from the controller, so "not responding" is reported only when
        /// the process goes from responsive to unresponsive.
        /// </summary>
        bool IsResponsiveBuffer = true;
        bool IsProcessRunning = false;
        TimeSpan RestartDelayTime = TimeSpan.FromSeconds(30);

        ProcessManager.MessageEventHandler onMessage;
        ProcessController controller;
        IntermissionHandler intermission;
        Timer RestartTimer;
        Timer ResponsiveTimer;

        public TimeSpan RestartDelay
        {
            get { return RestartDelayTime; }
            set
            {
                // Writes take the same lock(this) that Start, Stop, Restart and RestartPattern
                // use.
                lock (this)
                {
                    RestartDelayTime = value;
                }
            }
        }

        #endregion

        public event ProcessManager.MessageEventHandler Message
        {
            // Handlers are kept in onMessage, which OnMessage invokes with an empty EventArgs.
            add { onMessage += value; }
            remove { onMessage -= value; }
        }

        #region OnEvents

        protected void OnMessage(String message, bool error, Exception ex)
        {
            if (onMessage != null)
                onMessage(this, EventArgs.Empty, message, error, ex);
        }

        protected void OnNextScheduleChanged()
        {
            if (NextScheduleChanged != null)
                NextScheduleChanged(this, EventArgs.Empty);
        }

        protected void OnRestartDelayStart()
        {
            if (RestartDelayStart != null)
            {
                // An exception from a subscriber is logged by its message and swallowed, so it
                // cannot break the exit or restart sequence that raised the event.
                try
                {
                    RestartDelayStart(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Log.Error("OnRestartDelayStart", ex.Message);
                }
            }
        }

        protected void OnRestartDelayEnd()
        {
            try
            {
                if (RestartDelayEnd != null)
                    RestartDelayEnd(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Error("OnRestartDelayEnd", ex.Message);
            }
        }

        protected void OnRestartDelayCancelled()
        {
            try
            {
                RestartDelayCancelled(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Error("OnRestartDelayCancelled", ex.Message); 
            }           
        }

        protected void OnRunStateChanged()
        {
            if (RunStateChanged != null)
                RunStateChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Runstate, RestartScheduler (Property)

        bool IsRunstate;

        public Boolean Runstate
        {
            get
            {
                return IsRunstate;
            }
            // The event is raised only when the value actually changes. Runstate is true while the
            // process runs or a restart is pending, and it goes false only on an exit without a
            // restart request or on a cancelled wait.
            private set
            {
                if (IsRunstate != value)
                {
                    IsRunstate = value;
                    OnRunStateChanged();
                }
            }
        }

        public DateTime RestartPattern
        {
            get
            {
                return RestartMask;
            }
            set
            {
                // A changed pattern reschedules under the lock. Schedule does nothing while
                // RestartMode is negative.
                if (RestartMask != value)
                {
                    lock (this)
                    {
                        RestartMask = value;
                        Schedule();
                    }
                }
            }
        }

        public bool RestartWeekly
        {
            get
            {
                return IsRestartWeekly;
            }
            set
            {
                // When true, scheduling is weekly even if RestartMode is not 1.
                if (IsRestartWeekly != value)
                {
                    IsRestartWeekly = value;
                    Schedule();
                }
            }
        }

        #endregion

        #region Methods

        public bool ProcessRunning
        {
            get
            {
                return IsProcessRunning;
            }
        }

        public bool ProcessNotRunning
        {
            get
            {
                return !IsProcessRunning;
            }
        }

        public ProcessManager()
        {
            Log.Debug("ProcessManager", "Created.");
        }

        /// <summary>
        /// A manager whose controller is created and wired by Init, ready for Start.
        /// </summary>
        public static ProcessManager CreateProcessController()
        {
            ProcessManager manager = new ProcessManager();
            manager.Init();
            return manager;
        }

        delegate bool RestartWaitDelegate();

        /// <summary>
        /// Cancel_WaitForRestart sets this event to end a pending restart delay early.
        /// </summary>
        AutoResetEvent myARE = new AutoResetEvent(false);       
        
        private void Begin_WaitForRestart()
        {
            // Reset clears a Set left over from an earlier Stop, so a stale cancellation cannot
            // end this wait at once.
            myARE.Reset();
            //  Benachrichtig andere das delay started wurde
            OnRestartDelayStart();

            // The wait runs on a pool thread through BeginInvoke. The delegate itself is passed as
            // the state object so End_WaitForRestart can call EndInvoke on it.
            RestartWaitDelegate rwd = WaitForRestart;
            rwd.BeginInvoke(End_WaitForRestart, rwd);
        }

        private bool WaitForRestart()
        {
            // Returns true if the event was set before RestartDelay ran out, meaning the restart
            // was cancelled, and false on timeout.
            return myARE.WaitOne(RestartDelay, true);           
        }

        private void End_WaitForRestart(IAsyncResult ar)
        {
            RestartWaitDelegate rwd = ar.AsyncState as RestartWaitDelegate;

            bool myFlag = rwd.EndInvoke(ar);

            // A false result means a timeout with no cancellation. For example, with RestartDelay
            // at 30 seconds and no call to Stop, WaitOne returns false after 30 seconds, the
            // process is started again and RestartDelayEnd is raised afterwards.
            if (!myFlag)
            {
                RestartFromExitEvent();
                OnRestartDelayEnd();
            }
            else
            {
                Log.Info("End_WaitForRestart", "Delayed Restart has been Cancelled.");
                OnMessage("Restart Cancelled", false, null);
                OnRestartDelayCancelled();
                // After a cancellation no process is left, so the run state is cleared.
                Runstate = false;
            }
        }

        private void Cancel_WaitForRestart()
        {
            myARE.Set();
        }

        private void RestartFromExitEvent()
        {
            // Runstate is set before the intermission batch runs. The controller reuses the
            // StartInfo set by the last Start call.
            Runstate = true;

            if (intermission != null)
                intermission.Execute();

            Log.Info("RestartFromExitEvent", "Restarting Process [" + Description + "].");

            try
            {
                controller.Start();
                // Re-arms RestartTimer after each restart, including restarts set off by
                // RestartCallback. If the start throws, the exception is only logged and no
                // schedule is made.
                Schedule();
            }
            catch (Exception ex)
            {
                Log.Error("RestartFromExitEvent", "Starting Process: " + ex.Message);
            }
        }

        private void Schedule()
        {
            if (RestartMode < 0)
                return; 

            // The timer is created without a due time, and the scheduler call below arms it.
            if (RestartTimer == null)
                RestartTimer = new Timer(this.RestartCallback);

            // The previous due time is kept so that the message and the event fire only when the
            // next schedule moves.
            DateTime buffer = NextScheduleProperty;
            // Mode 1 or RestartWeekly is weekly and uses only the weekday of RestartMask. Otherwise
            // a non-negative mode is monthly and uses the day of the month. The scheduler arms RestartTimer and
            // returns the next due time.
            NextScheduleProperty = (RestartMode == 1 || IsRestartWeekly) ? RestartScheduler.ScheduleWeekly(RestartTimer, RestartMask.DayOfWeek, RestartMask) : RestartScheduler.ScheduleMonthly(RestartTimer, RestartMask.Day, RestartMask);
            // Benachrichtige ManagerService
            if (NextScheduleProperty.Ticks != buffer.Ticks)
            {
                OnMessage("Process [" + Description + "] has been scheduled for restart @ [" + NextScheduleProperty + "]", false, null);
                OnNextScheduleChanged();
            }
        }

        /// <summary>
        /// Runs on a timer thread and only kills the process. The exit event then restarts it after
        /// RestartDelay, provided IsRestartRequested is still true.
        /// </summary>
        private void RestartCallback(object state)
        {
            Log.Info("RestartCallback", "Invoking scheduled restart.");
            
            OnMessage("Performing scheduled restart ...", false, null);
            TakeDown();            
        }

        /// <summary>
        /// Polls controller.IsResponsive. For the readings true, false, false, true, false it
        /// reports twice: at the second reading and at the fifth.
        /// </summary>
        private void CheckResponsive(object state)
        {
            if (controller == null)
                return;

            bool flagResponsive = true;

            try
            {
                flagResponsive = controller.IsResponsive;

                if (flagResponsive == false)
                {
                    if (IsResponsiveBuffer == true)
                        OnMessage("Process UI is not responding.", true, null);
                    // else, not responded more than once.
                }

                if (IsResponsiveBuffer != flagResponsive)
                    IsResponsiveBuffer = flagResponsive;
            }
            catch (Exception ex)
            {
                // Any failure while polling is logged, and the timer is disposed so polling stops.
                Log.Error("Checking Responsiveness:", ex.Message);
                ResponsiveTimer.Dispose();
                ResponsiveTimer = null;
            }
        }

        /// <summary>
        /// Beendet den Prozess nicht geordnet.
        /// </summary>
        private void TakeDown()
        {
            // Only kills the process. Whether it comes back is decided later by
            // Controller_ProcessExited.
            if (controller != null)
                controller.Kill();
        }

        /// <summary>
        /// Beendet den Prozess geordnet.
        /// </summary>
        private bool CallDispose(int configID)
        {
            // Returns false when there is no controller, and also when controller.Quit returns
            // true. In both cases nothing is sent.
            if (controller == null)
                return false;
            
            if (controller.Quit() == true)
                return false;            

            return SendViaTCP("dispose", configID);            
        }

        private bool SendViaTCP(String messageIn, int ConfigID)
        {
            // Messages shorter than two characters are rejected. The parameter ConfigID hides the
            // field of the same name.
            if (messageIn.Length < 2)
                return false;

            TcpClient tcpc = new TcpClient();
            // Connects over loopback to port 60801 plus ConfigID, so a ConfigID of 2 gives port
            // 60803.
            IPEndPoint ipep = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 60801 + ConfigID);

            try
            {
                tcpc.Connect(ipep);
            }
            catch
            {
                // A failed connection returns false without throwing.
                return false;
            }

            NetworkStream ns = tcpc.GetStream();

            ASCIIEncoding ae = new ASCIIEncoding();

            Byte[] bytes = ae.GetBytes(messageIn);

            // The message is sent as ASCII and the connection is closed. The return value of true
            // only means the bytes were written.
            ns.Write(bytes, 0, bytes.Length);
            ns.Flush();
            ns.Close();
            tcpc.Close();

            return true;
        }

        public void Close()
        {
            // Close on the controller is called only when Quit returns false.
            if (controller != null)
                if (controller.Quit() == false)
                    controller.Close();
        }

        public void Init()
        {
            // Controller erstellen
            controller = new ProcessController();

            controller.ProcessExited += Controller_ProcessExited;
            controller.ProcessKilling += Controller_ProcessKilling;
            controller.ProcessStarted += Controller_ProcessStarted;
            controller.ProcessStarting += Controller_ProcessStarting;
            controller.ProcessStopping += Controller_ProcessStopping;
            controller.Error +=new EventHandler(Controller_Error);
        }

        protected void Controller_Error(object sender, EventArgs e)
        {
            OnMessage(controller.ErrorMessage, true, null);
        }

        protected void Controller_ProcessStopping(object sender, EventArgs e)
        {
        }

        protected void Controller_ProcessStarting(object sender, EventArgs e)
        {
        }

        protected void Controller_ProcessStarted(object sender, EventArgs e)
        {
            // A successful start marks the process as running and sets Runstate.
            OnMessage("Process started.", false, null);
            Runstate = true;
            IsProcessRunning = true;
        }

        protected void Controller_ProcessKilling(object sender, EventArgs e)
        {
        }

        protected void Controller_ProcessExited(object sender, EventArgs e, DateTime ExitTime, int ExitCode)
        {
            // The process is marked as not running before the restart decision, so a Stop during
            // the delay takes the cancel branch instead of the kill branch.
            IsProcessRunning = false;

            Log.Info("Controller_ProcessExited", "Process [" + Description + "] exited @ [" + ExitTime.ToString("dd.MM.yyyy HH:mm:ss.fff") + "] with Code [" + ExitCode + "]");
            // Verusacher ist die target Application
            OnMessage("Process [" + Description + "] exited [" + ExitCode + "].", false, null);

            if (IsRestartRequested == true)
            {
                // Verusacher ist der server
                OnMessage("Waiting [" + RestartDelay.TotalSeconds + "] seconds before restart.", false, null);
                Log.Info("Controller_ProcessExited", "Waiting [" + RestartDelay.TotalSeconds + "] seconds before restart.");
                Begin_WaitForRestart();
            }
            else
            {
                Runstate = false;
            }
        }

        #endregion

        private void CleanSweep()
        {
            // Kills every process whose name matches processName without its extension, and then
            // every process matching the full file name. A message is reported for each pass that
            // found a match.
            string name = System.IO.Path.GetFileNameWithoutExtension(processName);
            Process[] procs = Process.GetProcessesByName(name);

            for (int i = 0; i < procs.Length; i++)
            {
                procs[i].Kill();
                procs[i] = null;
            }

            if (procs.Length > 0)
            {
                Log.Info("CleanSweap", "Killed [" + procs.Length + "] Zombies [" + name + "].");
                OnMessage("Killed [" + procs.Length + "] already running [" + name + "]", true, null);
            }

            name = System.IO.Path.GetFileName(processName);
            procs = null;
            procs = Process.GetProcessesByName(name);

            for (int i = 0; i < procs.Length; i++)
            {
                procs[i].Kill();
                procs[i] = null;
            }

            if (procs.Length > 0)
            {
                Log.Info("CleanSweap", "Killed [" + procs.Length + "] Zombies [" + name + "].");
                OnMessage("Killed [" + procs.Length + "] already running [" + name + "]", true, null);
            }
        }
        /// <summary>
        /// Works like Start(false), except that it neither copies Description to the controller nor
        /// logs the file name.
        /// </summary>
        [Obsolete]
        public bool Start()
        {
            lock (this)
            {

                ProcessController curC = controller;

                System.Diagnostics.ProcessStartInfo paProcInfo = new System.Diagnostics.ProcessStartInfo(ProcessPath + @"\" + processName);

                paProcInfo.CreateNoWindow = true;
                paProcInfo.WorkingDirectory = ProcessPath;
                paProcInfo.Arguments = ProcessArguments;

                curC.StartInfo = paProcInfo;
                this.IsRestartRequested = true;

                // Aufruf wird von einem entsprechend gesetzten Flag verursacht und der Schedule bei erfolgreichem Prozess start aktualisiert.              
                bool callReturn = false;

                try
                {
                    callReturn = controller.Start();
                }
                catch (Exception ex)
                {
                    Log.Error("StartingProcess", ex.Message);
                }

                if (callReturn == true && RestartMode >= 0) // Timer starten
                {
                    RestartTimer = new Timer(this.RestartCallback);
                    this.Schedule();
                }
                this.IsProcessRunning = callReturn;
                return callReturn;
            }
        }

        public bool Start(bool x64)
        {
            lock (this)
            {

                ProcessController curC = controller;


                // When x64 is true, "64" is appended to ProcessPath for both the executable and
                // the working directory. For example, ProcessPath "bin" with processName "svc.exe"
                // gives "bin64\svc.exe".
                System.Diagnostics.ProcessStartInfo paProcInfo = new System.Diagnostics.ProcessStartInfo(ProcessPath + (x64 ? "64" : "") + @"\" + processName);

                paProcInfo.CreateNoWindow = true;
                paProcInfo.WorkingDirectory = ProcessPath + (x64 ? "64" : "");
                paProcInfo.Arguments = ProcessArguments;

                curC.StartInfo = paProcInfo;
                // Set before starting, so that any later exit leads to a delayed restart.
                this.IsRestartRequested = true;
                curC.Description = this.Description;

                Log.Info("Start", "Starting: " + controller.StartInfo.FileName);

                // Aufruf wird von einem entsprechend gesetzten Flag verursacht und der Schedule bei erfolgreichem Prozess start aktualisiert.              
                bool callReturn = false;

                // An exception from the start is logged, and callReturn then stays false.
                try
                {
                    callReturn = controller.Start();
                }
                catch (Exception ex)
                {
                    Log.Error("StartingProcess", ex.Message);
                }

                // Each successful start replaces RestartTimer with a new unarmed timer, and
                // Schedule then arms it.
                if (callReturn == true && RestartMode >= 0) // Timer starten
                {
                    RestartTimer = new Timer(this.RestartCallback);
                    this.Schedule();
                }
                // Mirrors the start result. Controller_ProcessStarted also sets this flag.
                this.IsProcessRunning = callReturn;

                return callReturn;
            }
        }

        public void Stop()
        {
            lock (this)
            {
                if (controller != null)
                {
                    // Cleared first so that the exit caused by the kill ends in Runstate false
                    // instead of a restart.
                    this.IsRestartRequested = false;

                    if (ProcessRunning)
                    {
                       try {
                            // If the first kill throws, it is tried once more, and an exception
                            // from that second attempt propagates.
                            TakeDown();
                        }
                        catch
                        {
                            TakeDown();
                        }
                    }
                    else
                    {
                        // With no process running, a restart delay may be pending, and setting the
                        // event makes its wait return true, which cancels it.
                        Cancel_WaitForRestart();
                    }
                }
            }
        }

        public void Restart()
        {
            // The flag is set before the kill so that the exit handler waits RestartDelay and
            // starts the process again. Without a controller nothing happens.
            IsRestartRequested = true;

            lock (this)
            {
                TakeDown();               
            }
        }
    }
}
