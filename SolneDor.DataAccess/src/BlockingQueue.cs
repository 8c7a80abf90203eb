using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Thread-safe FIFO queue whose dequeue can wait for entries. Threshold callbacks run inside
    /// the lock, so they must not block on another thread that needs this queue.
    /// </summary>
    public sealed class BlockingQueue<T>
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(BlockingQueue<T>));

        private Queue<T> _buffer;
        private int _warningThresholdProperty;

        /// <summary>
        /// Public lock object; outside code locking it shares exclusion with the queue's
        /// operations.
        /// </summary>
        public object SyncRoot;

        /// <summary>
        /// The WarningThresholdExceeded callback/event will be fired if the
        /// number of entries added to the queue exceeds the WarningThreshold
        /// for the first time (if a threshold not equal to zero or less was
        /// defined, of course).
        /// </summary>
        public Action WarningThresholdExceeded;

        /// <summary>
        /// The ThresholdNormalized callback/event will be fired if the
        /// number of entries taken from the queue normalizes and gets
        /// lower than or equal the WarningThreshold (if a threshold not
        /// equal to zero or less was defined).
        /// </summary>
        public Action ThresholdNormalized;

        /// <summary>
        /// Gets the number of entries the queue contains.
        /// </summary>
        public int Count
        {
            get { return _buffer.Count; }
        }

        /// <summary>
        /// Gets/Sets the number of entries contained in this queue which,
        /// once exceeded while enqueuing, results in the 'WarningThresholdExceeded'
        /// callback/event being fired.
        /// </summary>
        public int WarningThreshold
        {
            set { _warningThresholdProperty = value; }
            get { return _warningThresholdProperty; }
        }

        public BlockingQueue()
        {
            SyncRoot = new object();
            // -1 means no threshold, because every value of zero or below disables the checks.
            _warningThresholdProperty = -1;
            _buffer = new Queue<T>();
        }

        /// <summary>
        /// Enqueue a new entry at the end of this queue.
        /// </summary>
        public void Enqueue(T entry)
        {
            lock (SyncRoot)
            {
                _buffer.Enqueue(entry);

                // The check runs after the add so the count already includes the new entry.
                CheckThresholdOnEnqueue();

                //After Add notify other blocking Threads
                if (_buffer.Count == 1)
                    Monitor.PulseAll(SyncRoot);
            }
        }

        /// <summary>
        /// This method checks if the current number of entries has gone beyond the
        /// 'WarningThreshold' (if defined - defining a threshold of exactly zero or
        /// lower will be ignored as "not defined"). In case the threshold had not
        /// yet been reached, and is reached now, the 'WarningThresholdExceeded'
        /// action (event, callback) will be fired.
        /// </summary>
        private void CheckThresholdOnEnqueue()
        {
            // Fires exactly when the count first goes past the threshold, e.g. threshold 10 fires
            // when entry 11 arrives, not again for 12.
            if (_warningThresholdProperty > 0 && _buffer.Count == _warningThresholdProperty + 1)
            {
                FireWarningThresholdExceeded();
            }
        }

        /// <summary>
        /// Fire the 'WarningThresholdExceeded' action (if not null).
        /// </summary>
        private void FireWarningThresholdExceeded()
        {
            if (WarningThresholdExceeded != null)
            {
                WarningThresholdExceeded();
            }
        }

        /// <summary>
        /// Dequeue the top-most entry of this queue - return it as out parameter
        /// and remove it from the queue. This method waits indefinitely for an
        /// entry to be placed in the queue.
        /// </summary>
        public T Dequeue()
        {
            // With an infinite wait the result is always true, so the flag is ignored.
            T Dummy;
            Dequeue(-1, out Dummy);
            return Dummy;
        }

        /// <summary>
        /// Dequeue the top-most entry of this queue - return it as out parameter
        /// and remove it from the queue. This method waits a period of millisecs
        /// for an entry to be placed in the queue - if milliseconds are defined
        /// as -1 this method waits indefinitely.
        /// </summary>
        public bool Dequeue(int millisecondsTimeout, out T entry)
        {
            // On timeout or failure the entry stays at default(T).
            entry = default(T);

            lock (SyncRoot)
            {
                if (_buffer.Count == 0)
                {
                    // Wait releases the lock and reacquires it before returning; true means a
                    // pulse arrived before the timeout.
                    int start = Environment.TickCount;
                    while (_buffer.Count == 0 && Monitor.Wait(SyncRoot, RemainingTimeout(start, millisecondsTimeout))) { }
                    if (_buffer.Count > 0)
                    {
                        try
                        {
                            entry = _buffer.Dequeue();

                            CheckThresholdOnDequeue();

                            return true;
                        }
                        catch (InvalidOperationException)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    entry = _buffer.Dequeue();

                    CheckThresholdOnDequeue();

                    return true;
                }

                return false;
            }
        }

        private static int RemainingTimeout(int start, int millisecondsTimeout)
        {
            if (millisecondsTimeout == Timeout.Infinite)
                return Timeout.Infinite;
            int elapsed = Environment.TickCount - start;
            return elapsed >= millisecondsTimeout ? 0 : millisecondsTimeout - elapsed;
        }

        /// <summary>
        /// This method checks if the current number of entries has dropped back to the
        /// 'WarningThreshold' (if defined - defining a threshold of exactly zero or
        /// lower will be ignored as "not defined"). In that case the 'ThresholdNormalized'
        /// action (event, callback) will be fired.
        /// </summary>
        private void CheckThresholdOnDequeue()
        {
            // Fires when the count drops back to the threshold, e.g. threshold 10 fires as the
            // count falls from 11 to 10.
            if (_warningThresholdProperty > 0 && _buffer.Count == _warningThresholdProperty)
            {
                FireThreasholdNormalized();
            }
        }

        /// <summary>
        /// Fire the 'ThresholdNormalized' action (if not null).
        /// </summary>
        private void FireThreasholdNormalized()
        {
            if (ThresholdNormalized != null)
            {
                ThresholdNormalized();
            }
        }

        /// <summary>
        /// Execute an action for each element of the queue.
        /// </summary>
        public void ForeachElement(Action<T> action)
        {
            // The action runs under the lock and must not modify this queue.
            lock (SyncRoot)
            {
                foreach (var entry in _buffer)
                {
                    action(entry);
                }
            }
        }

        /// <summary>
        /// Retreives the entry at a specific index.
        /// </summary>
        public T GetElementAt(int index)
        {
            T entry;

            lock (SyncRoot)
            {
                // Valid indices are 0 through Count - 1.
                if (index < 0 || index > _buffer.Count - 1)
                {
                    Log.Error("GetElementAt", "Index is out of the queue's bounds.");
                    throw new ArgumentOutOfRangeException("Bad index: " + index + " - must be greater than zero and smaller than the current count which is " + _buffer.Count);
                }

                // ElementAt walks the queue, so the cost grows with the index.
                entry = _buffer.ElementAt(index);
            }

            return entry;
        }

        /// <summary>
        /// Retreives the last (newest) entry.
        /// </summary>
        public T Last()
        {
            T entry;

            lock (SyncRoot)
            {
                // An empty queue yields default(T) here, while Peek throws.
                if (_buffer.Count < 1)
                {
                    Log.Error("Last", "Queue has length 0");
                    return default(T);
                }

                entry = _buffer.Last();
            }

            return entry;
        }

        /// <summary>
        /// Retreives the first queued entry, which is the next one to be dequeued next.
        /// </summary>
        public T Peek()
        {
            T entry;

            lock (SyncRoot)
            {
                if (_buffer.Count < 1)
                {
                    Log.Error("Last", "Queue has length 0");
                    throw new InvalidOperationException("Length of Queue must be greater than zero to get first entry");
                }

                entry = _buffer.Peek();
            }
            return entry;
        }

        /// <summary>
        /// Clears all entries of the queue.
        /// </summary>
        public void Clear()
        {
            lock (SyncRoot)
            {
                _buffer.Clear();
            }
        }

        /// <summary>
        /// Gets the current list of items.
        /// </summary>
        public List<T> GetList()
        {
            lock (SyncRoot)
            {
                // Returns a copy so callers can iterate without holding the lock.
                return _buffer.ToList<T>();
            }
        }

    }
}
