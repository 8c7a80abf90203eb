/*
 * Wraps a single child process: the caller sets StartInfo, calls Start, and may later call Quit,
 * Kill or Close, while subscribers follow each step through events. Start forces standard error to
 * be redirected and read asynchronously, so each nonempty error line is logged and raised as
 * Error, with its text kept in ErrorMessage. On exit, the exit time and code are collected, the
 * held process is released, and ProcessExited handlers run one by one. ProcessManagement is a
 * separate list of ProcessManager objects with bounds-checked indexing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SolneDor.Base;

namespace SolneDor.ServerExtensionProcessController
{
    /// <summary>
    /// A wrapper class for a few simple but strategic function calls
    /// on a System.Diagnostics.Process object.
    /// Used for starting with ProcessorController service.
    /// </summary>
    public class ProcessController
    {
        private readonly ILogger Log = LoggerFactory.GetLogger(typeof(ProcessController));

        /// <summary>
        /// Exit notification carrying the exit time and code; HandleProcessExit passes
        /// DateTime.MinValue and 0 when they could not be read.
        /// </summary>
        public delegate void ProcessExitHandler(object sender, EventArgs e, System.DateTime ExitTime, int ExitCode);

        /// <summary>
        /// Free text that appears only in the standard error log lines, to tell processes apart.
        /// </summary>
        public string Description = "";

        // This version of process manages only one process at a time.
        private Process myProcess = null;
        /// <summary>
        /// Held by reference, so Start changes the redirection and shell settings on the caller's
        /// own object.
        /// </summary>
        private ProcessStartInfo myStartInfo = null;

        private event EventHandler onProcessStarting;
        private event EventHandler onProcessStarted;
        private event EventHandler onProcessStopping;
        private event EventHandler onProcessKilling;
        private event EventHandler onError;
        private event ProcessExitHandler onProcessExit;

        /// <summary>
        /// Last message passed to OnError; null until the first error.
        /// </summary>
        private string errorString = null;

        // Constructor
        internal ProcessController()
        {
        }


        public System.Diagnostics.ProcessStartInfo StartInfo
        {
            get
            {
                return myStartInfo;
            }
            set
            {
                myStartInfo = value;
            }
        }

        public bool IsResponsive
        {
            get
            {
                // With no process held, the controller reports itself as responsive.
                if (myProcess != null)
                {
                    return myProcess.Responding;
                }
                else
                {
                    return true;
                }
            }
        }

        // Starts the process.
        public bool Start()
        {
            // Raised before the checks below, so ProcessStarting handlers run even when Start then
            // throws.
            OnProcessStarting();

            bool isStarted = false;

            // One process per controller: HandleProcessExit or a failed start must clear the field
            // before Start can run again.
            if (myProcess != null) { throw new System.Exception("Starting not possible: Process not null."); }
            if (myStartInfo == null) { throw new System.Exception("Starting not possible: No ProcessStartInfo."); }

            myProcess = new Process();
            myProcess.EnableRaisingEvents = true;
            myProcess.Exited += new EventHandler(MyProcess_Exited);
            myProcess.ErrorDataReceived += new DataReceivedEventHandler(MyProcess_ErrorDataReceived);

            // Prepare call wiht redirected standard error

            myStartInfo.RedirectStandardError = true;
            // .NET allows redirecting standard error only when the shell is not used, so both
            // settings change together.
            myStartInfo.UseShellExecute = false;

            myProcess.StartInfo = myStartInfo;

            try
            {
                Log.Debug("Start", "StartInfo: [" + myStartInfo.FileName + "] " + (File.Exists(myStartInfo.FileName) ? "exists." : "does not exist."));
                isStarted = myProcess.Start();
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // A Win32Exception, such as a missing executable, is also reported through Error;
                // any other exception is only logged, and both leave isStarted false.
                OnError("Could not find Process Executable File.");
                Log.Info("Start", "Starting Process: " + ex.Message);
            }
            catch (System.Exception ex)
            {
                Log.Info("Start", "Starting Process: " + ex.Message);
            }

            if (isStarted)
            {
                // Starts asynchronous reading of standard error; each line then arrives in
                // MyProcess_ErrorDataReceived on another thread.
                myProcess.BeginErrorReadLine();
                OnProcessStarted();
            }
            else
            {
                // Dropping the failed Process lets a later Start pass the null check.
                myProcess.Dispose();
                myProcess = null;
            }

            return isStarted;
        }

        protected void MyProcess_ErrorDataReceived(Object sender, DataReceivedEventArgs e)
        {
            // A null line marks the end of the error stream and is ignored.
            if (e.Data != null)
            {
                if (e.Data != string.Empty)
                {
                    Log.Error("MyProcess_ErrorDataReceived", "Process " + Description + " Error : " + e.Data);
                    OnError("Process Error: " + e.Data);
                }
                else
                {
                    // An empty line is logged as info but is still raised as Error, with a
                    // placeholder message.
                    Log.Info("MyProcess_ErrorDataReceived", "Process " + Description + " Info : Module has been terminated without any error. By user for example.");
                    OnError("Process Error: - no error data -");
                }
            }
        }

        // Requests specified process to quit "gracefully" (if possible).
        public bool Quit()
        {
            // ProcessStopping is raised even when no process is held.
            OnProcessStopping();

            if (myProcess != null)
            {
                if (myProcess.Responding)
                {
                    // Asks the main window to close and reports whether the close request was
                    // sent; the process may still be running afterwards.
                    bool success = myProcess.CloseMainWindow();
                    return success;
                }
                else
                {
                    Log.Info("Quit", "Graceful end of Process not possible: Not responding.");
                    return myProcess.Responding;
                }
            }
            else
            {
                return false;
            }
        }

        // Kills the process.
        public void Kill()
        {
            // Raised before the null check, so handlers hear it even when there is nothing to
            // kill.
            OnProcessKilling();

            if (myProcess != null) { myProcess.Kill(); }
        }

        public void Close()
        {
            // Frees the Process resources but leaves the field set, and Start refuses to run while
            // it is set.
            if (myProcess != null) { myProcess.Close(); }
        }

        public void ReportStatus()
        {
            if (myProcess != null) { }
        }


        public event ProcessExitHandler ProcessExited
        {
            add
            {
                onProcessExit += value;
            }
            remove
            {
                onProcessExit -= value;
            }
        }

        /// <summary>
        /// Raised by Process, typically on a thread-pool thread, because Start set
        /// EnableRaisingEvents.
        /// </summary>
        private void MyProcess_Exited(object sender, EventArgs e)
        {
            HandleProcessExit();
        }

        private void HandleProcessExit()
        {
            if (myProcess != null)
            {
                DateTime exitTime = DateTime.MinValue;
                int exitCode = 0;
                // ExitTime and ExitCode can throw when the exit information is unavailable; the
                // MinValue and 0 defaults are then reported.
                try
                {
                    exitTime = myProcess.ExitTime;
                    exitCode = myProcess.ExitCode;
                }
                catch (System.Exception) { }

                // New delegates for the same methods detach the ones added in Start, because
                // delegates compare by target and method.
                myProcess.Exited -= new EventHandler(MyProcess_Exited);
                myProcess.ErrorDataReceived -= new DataReceivedEventHandler(MyProcess_ErrorDataReceived);
                // Cleared before ProcessExited is raised, so a handler can call Start again at
                // once.
                myProcess = null;

                OnProcessExit(exitTime, exitCode);
            }
        }

        protected void OnProcessExit(System.DateTime ExitTime, int ExitCode)
        {
            // Copies current list of event handler delegates before iteration:
            if (onProcessExit != null)
            {
                // GetInvocationList returns a copy, and each handler gets its own try block so
                // that one failing subscriber does not stop the others.
                foreach (ProcessExitHandler d in onProcessExit.GetInvocationList())
                {
                    try
                    {
                        d(this, EventArgs.Empty, ExitTime, ExitCode);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("OnProcessExit", ex.Message);
                    }
                }
            }
        }

        // -------------------------- Support for Events --------------------------

        // Event dispatching:

        protected void OnProcessStarting()
        {
            if (onProcessStarting != null) { onProcessStarting(this, EventArgs.Empty); }
        }

        protected void OnProcessStarted()
        {
            if (onProcessStarted != null) { onProcessStarted(this, EventArgs.Empty); }
        }


        // Event dispatching:

        protected void OnProcessStopping()
        {
            if (onProcessStopping != null) { onProcessStopping(this, EventArgs.Empty); }
        }

        protected void OnProcessKilling()
        {
            if (onProcessKilling != null) { onProcessKilling(this, EventArgs.Empty); }
        }


        // Event delegation:

        public event EventHandler ProcessStarting
        {
            add
            {
                onProcessStarting += value;
            }
            remove
            {
                onProcessStarting -= value;
            }
        }

        public event EventHandler ProcessStarted
        {
            add
            {
                onProcessStarted += value;
            }
            remove
            {
                onProcessStarted -= value;
            }
        }

        // Event delegation:

        public event EventHandler ProcessStopping
        {
            add
            {
                onProcessStopping += value;
            }
            remove
            {
                onProcessStopping -= value;
            }
        }

        public event EventHandler ProcessKilling
        {
            add
            {
                onProcessKilling += value;
            }
            remove
            {
                onProcessKilling -= value;
            }
        }

        // Event dispatching

        protected void OnError(string error)
        {
            // Stored first so Error handlers can read the text through ErrorMessage, since the
            // event itself carries EventArgs.Empty.
            errorString = error;

            if (onError != null)
                onError(this, EventArgs.Empty);
        }

        // Event delegation

        public event EventHandler Error
        {
            add
            {
                onError += value;
            }
            remove
            {
                onError -= value;
            }
        }

        /// <summary>
        /// Holds only the most recent error; each new error overwrites the previous one.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return errorString;
            }
        }

    }


    /// <summary>
    /// A collection type for collecting ProcessManager Objects.
    /// </summary>
    public class ProcessManagement : System.Collections.CollectionBase
    {
        public ProcessManagement()
            : base()
        {
            //nothing to do
        }

        public void Add(ProcessManager pm)
        {
            List.Add(pm);
        }

        public ProcessManager this[int index]
        {
            get
            {
                // An out-of-range index yields null instead of throwing.
                ProcessManager retVal = null;
                if ((index >= 0) && (index < List.Count))
                {
                    retVal = (ProcessManager)List[index];
                }
                return retVal;
            }
            set
            {
                // Writes to an out-of-range index are ignored.
                if ((index >= 0) && (index < List.Count))
                {
                    List[index] = value;
                }
            }
        }

        public void Remove(ProcessManager pm)
        {
            List.Remove(pm);
        }
    }
}
