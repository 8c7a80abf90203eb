/*
 * Runs a worker thread that raises PollEvent, sleeps PollInterval milliseconds and repeats until
 * Stop clears the shared volatile active flag. Start stops any existing worker first. Stop waits
 * up to ShutdownTimeout milliseconds for the loop to exit and aborts the thread otherwise. Log
 * messages go through the ILog given to the constructor.
 */
using System;
using System.Threading;

namespace LANRINIX.Technology.Util
{
    public delegate void PollEventHandler(object sender, EventArgs e);

    public class BackgroundPollingThread : LogConsumer
    {
        private Thread m_workerThread;
        /// <summary>
        /// Volatile so that the worker's loop sees the false that Stop writes from another thread.
        /// </summary>
        private volatile bool m_threadActive;

        /// <summary>
        /// Both defaults are 60 * 1000 milliseconds, which is one minute.
        /// </summary>
        public static int DefaultPollInterval = 60 * 1000;
        public static int DefaultShutdownTimeout = 60 * 1000;

        public bool Active
        {
            get { return m_threadActive; }
        }

        public int PollInterval { get; set; }
        public int ShutdownTimeout { get; set; }

        public event PollEventHandler PollEvent;

        public BackgroundPollingThread(ILog logger)
            : base(logger)
        {
        }

        public void Start()
        {
            StartBackgroundPollingThread();
        }

        public void Stop()
        {
            StopBackgroundPollingThread();
        }

        private void StartBackgroundPollingThread()
        {
            if (m_workerThread != null)
            {
                // stop the thread if it is already running
                StopBackgroundPollingThread();
            }

            m_workerThread = new Thread(BackgroundPollingThreadMain);
            // A background thread, so a poller that is still running does not keep the process
            // alive.
            m_workerThread.IsBackground = true;

            // Set before Start so that the loop's first check already reads true.
            m_threadActive = true;
            m_workerThread.Start();
        }

        private void StopBackgroundPollingThread()
        {
            if (m_threadActive && m_workerThread != null)
            {
                Log("Stopping background polling thread..", LogMessageType.Debug);
                m_threadActive = false;

                // The worker may still be inside Sleep. With a 60000 ms interval and a shorter
                // timeout, Join returns false and the thread is aborted.
                if (!m_workerThread.Join(ShutdownTimeout))
                {
                    m_workerThread.Abort();
                }

                m_workerThread = null;
            }
        }

        protected virtual void OnPollEvent(EventArgs e)
        {
            if (PollEvent != null)
            {
                PollEvent(this, e);
            }
        }

        private void BackgroundPollingThreadMain()
        {
            Log("Background polling thread starting..", LogMessageType.Debug);

            int pollInterval = 0;
            lock (this)
            {
                // Read only once, so a new PollInterval takes effect only after a restart.
                pollInterval = PollInterval;
            }

            while (m_threadActive)
            {
                OnPollEvent(new EventArgs());
                Thread.Sleep(pollInterval);
            }

            Log("Background polling thread stopping..", LogMessageType.Debug);
        }
    }
}
