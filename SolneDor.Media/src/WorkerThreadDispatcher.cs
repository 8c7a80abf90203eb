/*
 * Runs a WPF Dispatcher on its own background thread so that work can be posted to it through
 * DispatcherInstance. Start launches the thread and blocks until the thread has captured its
 * dispatcher, which it signals through a ManualResetEvent. Stop queues a dispatcher shutdown,
 * joins the thread and drops it. A shared lock serializes Start and Stop.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using SolneDor.Base;

namespace SolneDor.Media {
    public class WorkerThreadDispatcher {
        private Thread _workerThread;
        public Dispatcher DispatcherInstance;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(WorkerThreadDispatcher));
        private ManualResetEvent _dispatcherCreatedEvent;
        private object _lockObject = new object();
        private string _threadName = "WorkingThreadDispatcher";

        public WorkerThreadDispatcher() {
            _workerThread = new Thread(OnRun);
        }


        public void Start() {
            Start(ApartmentState.STA);
        }

        public void Start(ApartmentState appartmentState, ThreadPriority prio) {
            lock (_lockObject) {
                _dispatcherCreatedEvent = new ManualResetEvent(false);
                _workerThread.Priority = prio;
                _workerThread.IsBackground = true;
                _workerThread.SetApartmentState(appartmentState);
                _workerThread.Start();
                // The name is read here, so SetThreadName only takes effect if it is called before
                // Start.
                _workerThread.Name = _threadName;
                // Blocks until OnRun has set DispatcherInstance, so callers can use it as soon as
                // Start returns.
                _dispatcherCreatedEvent.WaitOne();
            }
        }


        public void Start(ApartmentState appartmentState) {
            Start(appartmentState, ThreadPriority.Normal);
        }

        public void Stop() {
            lock (_lockObject) {
                // Calling Stop before Start logs a message and returns without doing anything.
                if (_workerThread == null || DispatcherInstance == null) {
                    Log.Info("Stop", "Thread not started.");
                    return;
                }

                // Shutdown at Background priority lets queued work of higher priority run first.
                // It then makes Dispatcher.Run return so the thread can end.
                DispatcherInstance.BeginInvokeShutdown(DispatcherPriority.Background);

                // Join waits while holding the lock, so Stop must not be called from the worker
                // thread itself.
                _workerThread.Join();

                _dispatcherCreatedEvent.Dispose();
                _dispatcherCreatedEvent = null;
                _workerThread = null;
            }
        }

        private void OnRun() {
            try {
                DispatcherInstance = Dispatcher.CurrentDispatcher;
                _dispatcherCreatedEvent.Set();
                // Pumps work items until a shutdown is processed.
                Dispatcher.Run();
            }
            catch (Exception e) {
                Log.Warn("OnRun", "Exception in DispatcherworkerThread: " + e);
            }
        }

        public void SetThreadName(string name) {
            _threadName = name;
        }
    }
}
