/*
 * Keeps process-wide counters of graph agents that are living, being created and being disposed,
 * reached through one lazily created shared instance. Each counter has an Add/Sub pair that
 * changes it under one common lock. OnLogTimer writes all three values as one block under the same
 * lock. Dispose stops the log timer and detaches that handler.
 */
using System;
using System.Timers;
using SolneDor.Base;

namespace SolneDor.Media
{
    public class GraphStatistic : IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(GraphStatistic));
        /// <summary>
        /// The shared instance that GetInstance creates on first use; this class never sets it back
        /// to null.
        /// </summary>
        private static GraphStatistic Instance;
        /// <summary>
        /// One lock for all three counters and for the log output, so the logged values form one
        /// consistent snapshot.
        /// </summary>
        private object _graphLock = new object();
        private Timer _logTimer = new System.Timers.Timer();
        private long _livingGraphAgents;
        private long _creatingGraphAgents;
        private static object CreateLock = new object();

        /// <summary>
        /// The only counter readable from outside; its private setter is changed only by
        /// DisposingGraphAdd/Sub under _graphLock.
        /// </summary>
        public long DisposingGraphAgents { get; private set; }

        public static GraphStatistic GetInstance()
        {
            // Fast path once the instance exists, so later calls skip taking the lock.
            if (Instance != null)
            {
                return Instance;
            }

            lock (CreateLock)
            {
                // Checked again inside the lock because two first callers can both pass the outer
                // check; only the first creates the instance.
                if (Instance == null)
                {
                    Instance = new GraphStatistic();
                }

                return Instance;
            }
        }

        public void Dispose()
        {
            _logTimer.Stop();
            _logTimer.Elapsed -= OnLogTimer;
            // The timer reference is dropped, so this instance cannot use the timer again after
            // Dispose.
            _logTimer = null;
        }

        private void OnLogTimer(object sender, ElapsedEventArgs e)
        {
            lock (_graphLock)
            {
                Log.Info("GraphStatistic", "--- GraphStatistic ---");
                Log.Info("GraphStatistic", "Living GraphAgents : " + this._livingGraphAgents.ToString());
                Log.Info("GraphStatistic", "Creating GraphAgents : " + this._creatingGraphAgents.ToString());
                Log.Info("GraphStatistic", "Disposing GraphAgents : " + this.DisposingGraphAgents.ToString());
            }
        }

        /// <summary>
        /// Add and Sub calls must be balanced by callers; nothing clamps the counts, so an extra
        /// Sub drives a counter below zero.
        /// </summary>
        public void LivingGraphAgentsAdd()
        {
            lock (_graphLock)
            {
                _livingGraphAgents++;
            }
        }

        public void LivingGraphAgentsSub()
        {
            lock (_graphLock)
            {
                _livingGraphAgents--;
            }
        }

        public void CreatingGraphAgentsAdd()
        {
            lock (_graphLock)
            {
                _creatingGraphAgents++;
            }
        }

        public void CreatingGraphAgentsSub()
        {
            lock (_graphLock)
            {
                _creatingGraphAgents--;
            }
        }

        public void DisposingGraphAdd()
        {
            lock (_graphLock)
            {
                DisposingGraphAgents++;
            }
        }

        public void DisposingGraphSub()
        {
            lock (_graphLock)
            {
                DisposingGraphAgents--;
            }
        }
    }
}
