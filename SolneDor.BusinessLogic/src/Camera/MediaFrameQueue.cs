using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// FIFO Queue with limited capacity. 
    /// </summary>
    /// <remarks>
    /// Sizes limits in Number, Bytes and time can be configured.
    /// </remarks>
    public class MediaFrameQueue: IDisposable
    {
        /// <summary>
        /// Default upper bound for QueueSizeInMS; used by every new instance unless
        /// MaxBufferSizeInMS is set afterwards.
        /// </summary>
        public static int MaxBufferSizeInMSDefaultValue = 30000;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public MediaFrameQueue()
        {
            SyncRoot = new object();
            MaxNumberElement = int.MaxValue;
            // Limit in kilobytes, compared against QueueSizeInKilobyte; 131072 KB is 128 MB.
            MaxBufferSizeInKilobyte = 131072;
            MaxBufferSizeInMS = MaxBufferSizeInMSDefaultValue;
            // -1 disables the warning checks, which only fire for values above zero.
            _maxWarningThresholdProperty = -1;
            _minWarningThresholdProperty = -1;
            _buffer = new Queue<MediaFrame>();
        }

        #region Public Methods
        /// <summary>
        /// Clears the entire <see cref="System.Collections.Queue" />
        /// and will do an <see cref="Monitor.PulseAll"/> on the Buffer.
        /// </summary>
        public void Clear()
        {
            // PulseAll wakes producers blocked in Add so they recheck the limits against the now
            // empty queue.
            lock (SyncRoot)
            {
                _buffer.Clear();
                Monitor.PulseAll(SyncRoot);
            }
        }

        /// <summary>
        /// Add a <see cref="MediaFrame"/> to the <see cref="Queue"/>.
        /// </summary>
        /// <param name="frame"></param>
        public void Add(MediaFrame frame)
        {
            lock (SyncRoot)
            {
                // Limits are compared with ">", so a queue sitting exactly at a limit still
                // accepts one more frame. QueueSizeInKilobyte and QueueSizeInMS re-enter SyncRoot,
                // which Monitor allows because this thread already holds it.
                while ((_buffer.Count > MaxNumberElement
                        || QueueSizeInKilobyte > MaxBufferSizeInKilobyte
                        || QueueSizeInMS > MaxBufferSizeInMS)
                       && !_isDisposed)
                {
                    // Queue is too full - wait until there is room again.
                    Monitor.Wait(SyncRoot, 1000);
                }

                // After Dispose the frame is dropped silently instead of being enqueued.
                if (_isDisposed)
                {
                    return;
                }

                _buffer.Enqueue(frame);

                CheckThresholdOnEnqueue();

                // Wakes consumers waiting in Take for a frame.
                Monitor.PulseAll(SyncRoot);
            }
        }

        /// <summary>
        /// Remove a <see cref="MediaFrame"/> from the <see cref="Queue"/>.
        /// </summary>
        /// <returns><see cref="MediaFrame"/></returns>
        public MediaFrame Take()
        {
            lock (SyncRoot)
            {
                while (_buffer.Count == 0 && !_isDisposed)
                {
                    // Queue is empty - wait until there is something to return.
                    Monitor.Wait(SyncRoot, 1000);
                }

                // After Dispose, Take never blocks or throws; it hands back an error frame marked
                // LastFrame so the consumer loop can end.
                if (_isDisposed)
                {
                    var error = new Error(ErrorCodes.MediaFrameQueueDisposed);
                    var frame = new MediaFrame(error);
                    frame.LastFrame = true;
                    return frame;
                }

                // The count is checked before the dequeue, so the min warning fires when the queue
                // holds threshold frames just before one is taken.
                CheckThresholdOnDequeue();                
                var result = _buffer.Dequeue();
                // Wakes producers in Add that may now fit under the limits.
                Monitor.PulseAll(SyncRoot);
                return result;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Check the current size against the thresholds
        /// </summary>
        private void CheckThresholdOnDequeue()
        {
            if (_minWarningThresholdProperty > 0 && _buffer.Count == _minWarningThresholdProperty)
            {
                MinWarningThresholdExceeded();
            }
        }

        /// <summary>
        /// Check the current size against the thresholds
        /// </summary>
        private void CheckThresholdOnEnqueue()
        {
            // Fires once, when the count first goes one above the threshold; e.g. threshold 50
            // fires on reaching 51 frames, not again at 52.
            if (_maxWarningThresholdProperty > 0 && _buffer.Count == _maxWarningThresholdProperty + 1)
            {
                FireMaxWarningThresholdExceeded();
            }          
        }

        private void FireMaxWarningThresholdExceeded()
        {
            if (MaxWarningThresholdExceeded != null)
            {
                MaxWarningThresholdExceeded();
            }
        }

        private void FireMinWarningThresholdExceeded()
        {
            if (MinWarningThresholdExceeded != null)
            {
                MinWarningThresholdExceeded();
            }
        }
        #endregion

        #region Public Properties
        public int MaxWarningThreshold
        {
            get
            {
                return _maxWarningThresholdProperty;
            }
            set
            {
                _maxWarningThresholdProperty = value;
            }
        }

        /// <summary>
        /// Maximal count of <see cref="MediaFrame"></see> allowed in the Buffer
        /// </summary>
        public int MaxNumberElement { get; set; }

        /// <summary>
        /// Maximal size of all <see cref="MediaFrame"></see> in the Queue in Kilobyte
        /// </summary>
        public int MaxBufferSizeInKilobyte { get; set; }

        /// <summary>
        /// Maximal size of all <see cref="MediaFrame"></see> in the Queue in Milliseconds
        /// </summary>
        public int MaxBufferSizeInMS { get; set; }

        /// <summary>
        /// Count of maintained <see cref="MediaFrame"></see> in the Queue
        /// </summary>
        public int Count
        {
            get { return _buffer.Count; }
        }

        /// <summary>
        /// Size of all <see cref="MediaFrame"></see> in the Queue in Kilobyte
        /// </summary>
        public long QueueSizeInKilobyte
        {
            get
            {
                long size = 0;
                lock (SyncRoot)
                {
                    foreach (var frame in _buffer)
                    {
                        size += frame.DataLength;
                    }
                }
                // Integer division drops the remainder, so up to 1023 bytes of data count as 0 KB.
                return size / 1024L;
            }
        }

        /// <summary>
        /// Size of all <see cref="MediaFrame"></see> in the Queue in Milliseconds
        /// </summary>
        public long QueueSizeInMS
        {
            get
            {
                lock (SyncRoot)
                {
                    // A span needs two frames; one frame or an empty queue has no duration.
                    if (_buffer.Count < 2)
                    {
                        return 0;
                    }
                    var first = _buffer.First();
                    var last = _buffer.Last();

                    // negative size can occurre when the <see cref="MediaFrame"></see> are more than one day away from each other
                    long size = Math.Abs(last.TimeStamp - first.TimeStamp);

                    // Span between oldest and newest frame, in the TimeStamp unit; compared with
                    // MaxBufferSizeInMS in Add.
                    return size;
                }            
            }
        }
        #endregion

        #region IDisposable Members

        public void StartLog()
        {
            _statistikLogTimer = new Timer(LogStatistik, null, Timeout.Infinite, Timeout.Infinite);
            // Logs at once and then every 5000 ms on a thread pool thread.
            _statistikLogTimer.Change(0, 5000);
        }

        public void StopLog()
        {
            // Throws if StartLog has not been called, because the timer is created there.
            _statistikLogTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void LogStatistik(object state)
        {
            try
            {
                // Exceptions are caught and logged so a failure in the timer callback cannot
                // escape on the pool thread.
                string message = "Element in Queue: " + _buffer.Count + " Queue length in ms: " + QueueSizeInMS +
                                 " Queue length in Megabyte: " + (QueueSizeInKilobyte / 1024);
                Log.Info("LogStatistik", message);
            }
            catch (Exception ex)
            {
                Log.Info("LogStatistik", "Exception: " + ex);
            }
        }

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MediaFrameQueue));
        public Action MaxWarningThresholdExceeded;
        public Action MinWarningThresholdExceeded;
        public Action ThresholdNormalized;
        public object SyncRoot;
        private Queue<MediaFrame> _buffer;
        private int _maxWarningThresholdProperty;
        private int _minWarningThresholdProperty;
        private System.Threading.Timer _statistikLogTimer;

        public void Dispose()
        {
            // The timer exists only after StartLog.
            if (_statistikLogTimer != null)
            {
                _statistikLogTimer.Change(Timeout.Infinite, Timeout.Infinite);
                _statistikLogTimer.Dispose();
            }

            lock (SyncRoot)
            {
                // Set under the lock and pulsed so threads waiting in Add and Take wake and leave
                // their loops.
                _isDisposed = true;
                Monitor.PulseAll(SyncRoot);
            }
        }

        private bool _isDisposed = false;

        #endregion
    }
}
