using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SolneDor.DVRPluginAPI;

namespace SolneDor.DVRBrinozo
{
    /// <summary>
    /// Sends the archive frames of one channel to the plugin, from the start timestamp on, in the playback
    /// direction and paced by their timestamps at the playback speed. Frames the SDK hands in wait in
    /// ReceivedCache; sent ones, and those behind the start, are held in DeliveredCache, so that a session
    /// restarted inside the held frames is served again without a new SDK connection.
    /// </summary>
    public class ArchiveDeliverThread
    {
        /// <summary>
        /// Frames held behind the playback position; the farthest behind go first.
        /// </summary>
        private const int MaxDeliveredFrames = 1000;

        private readonly DVRPluginBrinozo _plugin;
        private readonly int _channelIndex;
        private readonly object _lock = new object();
        private Thread _thread;
        private bool _paused = true;
        private string _sessionID = "";
        private long _speed = 1;
        private long _position;

        public FrameCache ReceivedCache { get; } = new FrameCache();
        public FrameCache DeliveredCache { get; } = new FrameCache();
        public long NumberOfFramesSent { get; private set; }
        public long DroppedFrames { get; private set; }
        public long TimestampFirstDeliveredFrame { get; private set; } = -1;
        public long TimestampLastDeliveredFrame { get; private set; } = -1;

        public ArchiveDeliverThread(DVRPluginBrinozo plugin, int channelIndex)
        {
            _plugin = plugin;
            _channelIndex = channelIndex;
        }

        private bool Forward
        {
            get { return _speed >= 0; }
        }

        private bool IsAhead(MediaFrame frame)
        {
            return Forward ? frame.Timestamp >= _position : frame.Timestamp <= _position;
        }

        /// <summary>
        /// Starts, or restarts, delivery for a session from timestamp. A negative speed plays backwards.
        /// </summary>
        public void Start(string sessionID, long timestamp, long speed)
        {
            lock (_lock)
            {
                _sessionID = sessionID;
                _speed = speed;
                _position = timestamp;
                NumberOfFramesSent = 0;
                DroppedFrames = 0;
                TimestampFirstDeliveredFrame = -1;
                TimestampLastDeliveredFrame = -1;
                // Frames held from the last session are sorted again around the new start.
                DeliveredCache.MoveAllTo(ReceivedCache);
                MediaFrame frame;
                while ((frame = ReceivedCache.Peek(Forward)) != null && !IsAhead(frame))
                {
                    ReceivedCache.Remove(frame);
                    Hold(frame);
                }
                _paused = false;
                if (_thread == null)
                {
                    _thread = new Thread(DeliverFrames) { IsBackground = true, Name = "Brinozo DVR Archive Deliver Thread " + _channelIndex };
                    _thread.Start();
                }
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Stops sending and keeps the frames.
        /// </summary>
        public void Pause()
        {
            lock (_lock)
            {
                _paused = true;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Ends the thread and drops the frames.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                _paused = true;
                _thread = null;
                ReceivedCache.Clear();
                DeliveredCache.Clear();
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// A frame behind the playback position is not sent; it is held and counted as dropped.
        /// </summary>
        public void AddFrame(MediaFrame frame)
        {
            lock (_lock)
            {
                if (IsAhead(frame))
                    ReceivedCache.Add(frame);
                else
                {
                    Hold(frame);
                    DroppedFrames++;
                }
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Whether timestamp lies within the frames held.
        /// </summary>
        public bool IsInCache(long timestamp)
        {
            lock (_lock)
            {
                var ends = new[] { DeliveredCache.Peek(true), DeliveredCache.Peek(false), ReceivedCache.Peek(true), ReceivedCache.Peek(false) }
                    .Where(frame => frame != null).Select(frame => frame.Timestamp).ToList();
                return ends.Count > 0 && ends.Min() <= timestamp && timestamp <= ends.Max();
            }
        }

        private void Hold(MediaFrame frame)
        {
            DeliveredCache.Add(frame);
            if (DeliveredCache.GetNumberOfFrames() > MaxDeliveredFrames)
                DeliveredCache.Remove(DeliveredCache.Peek(Forward));
        }

        private void DeliverFrames()
        {
            var clock = new Stopwatch();
            while (true)
            {
                MediaFrame frame;
                string sessionID;
                lock (_lock)
                {
                    if (_thread != Thread.CurrentThread)
                        return;
                    frame = _paused ? null : ReceivedCache.Peek(Forward);
                    if (frame == null)
                    {
                        Monitor.Wait(_lock);
                        continue;
                    }
                    if (NumberOfFramesSent == 0)
                        clock.Restart();
                    else
                    {
                        long wait = Math.Abs(frame.Timestamp - TimestampFirstDeliveredFrame) / Math.Max(1, Math.Abs(_speed)) - clock.ElapsedMilliseconds;
                        if (wait > 0)
                        {
                            Monitor.Wait(_lock, (int)Math.Min(wait, int.MaxValue));
                            continue;
                        }
                    }
                    ReceivedCache.Remove(frame);
                    Hold(frame);
                    if (NumberOfFramesSent++ == 0)
                        TimestampFirstDeliveredFrame = frame.Timestamp;
                    TimestampLastDeliveredFrame = _position = frame.Timestamp;
                    sessionID = _sessionID;
                }
                // A handler answering ChannelDeactivated ends this session's delivery.
                if (_plugin.SendArchiveFrame(_channelIndex, sessionID, frame.Codec, frame.FrameType, frame.Width, frame.Height, frame.Data, frame.Timestamp) == DVRError.ChannelDeactivated)
                    Pause();
            }
        }
    }
}
