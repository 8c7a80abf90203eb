/*
 * Runs workers in arrival order, with no more than a fixed number running at once. Waiting and
 * running workers are kept in two lists guarded by a single lock. Add, a worker's Ended event and
 * Cancel each change the lists and then call StartNextWorkerIfPossible. That method fills free
 * slots from the front of the waiting list until the limit is reached or no worker is waiting.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base.Worker
{
    public class WorkerQueue
    {
        private readonly object _queueLock = new object();

        private readonly List<IWorker> _queuedExports = new List<IWorker>();

        private readonly List<IWorker> _runningExports = new List<IWorker>();

        private readonly int _maximumConcurrentJobs;

        /// <summary>
        /// With a limit of zero or less this is always true, so no worker is ever started.
        /// </summary>
        private bool MaximumConcurrentJobsReached
        {
            get
            {
                return _runningExports.Count >= _maximumConcurrentJobs;
            }
        }

        public WorkerQueue(int maximumConcurrentJobs)
        {
            _maximumConcurrentJobs = maximumConcurrentJobs;
        }

        public object Add(IWorker worker)
        {
            // The handler is subscribed before the worker is queued, so an end raised once the
            // worker starts is handled.
            worker.Ended += OnExportEnded;

            lock (_queueLock)
            {
                _queuedExports.Add(worker);
            }

            StartNextWorkerIfPossible();

            return worker.Identifier;
        }

        private void CleanupRunningExports()
        {
            lock (_queueLock)
            {
                // Drops every entry whose IsRunning is false, which frees its slot even before its
                // Ended event is handled.
                _runningExports.RemoveAll(wrapper => wrapper.IsRunning == false);
            }
        }

        private void StartNextWorkerIfPossible()
        {
            do
            {
                CleanupRunningExports();

                lock (_queueLock)
                {
                    if (MaximumConcurrentJobsReached)
                    {
                        break;
                    }

                    var nextExportWrapper = _queuedExports.FirstOrDefault();
                    if (nextExportWrapper == null)
                    {
                        break;
                    }

                    _queuedExports.Remove(nextExportWrapper);
                    _runningExports.Add(nextExportWrapper);

                    // Start runs while the lock is held. Monitor locks are reentrant, so an Ended
                    // event raised synchronously on this thread can still enter OnExportEnded.
                    nextExportWrapper.Start();
                }
            } while (true);
        }

        private void OnExportEnded(IWorker worker)
        {
            // Removing the worker from both lists covers a worker that ends either before or after
            // it was started.
            worker.Ended -= OnExportEnded;
            lock (_queueLock)
            {
                _queuedExports.Remove(worker);
                _runningExports.Remove(worker);
            }

            StartNextWorkerIfPossible();
        }

        public void Cancel(object identifier)
        {
            lock (_queueLock)
            {
                // Identifiers are typed object, so == matches only the same reference.
                IWorker worker = _queuedExports.Find(w => w.Identifier == identifier);
                if (worker != null)
                {
                    // Unsubscribing first stops the cancelled worker's Ended event from reaching
                    // OnExportEnded.
                    worker.Ended -= OnExportEnded;
                    worker.Cancel();
                    _queuedExports.Remove(worker);
                }

                worker = _runningExports.Find(w => w.Identifier == identifier);
                if (worker != null)
                {
                    worker.Ended -= OnExportEnded;
                    worker.Cancel();
                    _runningExports.Remove(worker);
                }
            }

            StartNextWorkerIfPossible();
        }
    }
}
