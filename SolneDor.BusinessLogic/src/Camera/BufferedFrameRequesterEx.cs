using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// Reads archive frames packet by packet through its owner's ReadMultipleFrames, keeps them
    /// in a queue and hands them out through NewFrameEvent at the playback speed (1 = real time).
    /// A packet whose last frame is not marked LastFrame makes it ask for the next packet.
    /// </summary>
    public class BufferedFrameRequesterEx : IBufferedFrameRequester, IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(BufferedFrameRequesterEx));

        /// <summary>Bytes asked for in one packet.</summary>
        private const long PacketVolume = 512 * 1024;
        /// <summary>Frames kept after delivery for ReadFrameFromCache.</summary>
        private const int HistoryLength = 250;
        /// <summary>Longest wait between two frames, in milliseconds.</summary>
        private const int MaxFrameDistance = 2000;

        private readonly IMediaAgent _owner;
        private readonly string _name;
        private readonly object _lock = new object();
        private readonly LinkedList<MediaFrame> _queue = new LinkedList<MediaFrame>();
        private readonly List<MediaFrame> _history = new List<MediaFrame>();
        private readonly Thread _deliveryThread;

        private List<FrameType> _mediaTypes = new List<FrameType>();
        private int _track;
        private long _from;
        private long _to;
        private long _milliFps;
        private bool _endReached;
        private bool _paused = true;
        private bool _disposed;
        private long _lastDeliveredTimestamp = long.MinValue;
        private DateTime _lastDeliveryTime = DateTime.MinValue;

        public BufferedFrameRequesterEx(IMediaAgent owner, string name)
        {
            _owner = owner;
            _name = name;
            RequestedPacketTransactionID = -1;
            PlaybackSpeed = 1;
            _deliveryThread = new Thread(DeliveryLoop) { IsBackground = true, Name = "BufferedFrameRequesterEx " + name };
            _deliveryThread.Start();
        }

        /// <summary>
        /// Called before a synchronized playback of several cameras starts. Each requester here paces its own
        /// frames by its playback timestamp and keeps no synchronizer shared between requesters, so there is
        /// nothing to reset.
        /// </summary>
        public static void ClearGlobalSynchronizer()
        {
        }

        public Action<MediaFrame> NewFrameEvent { get; set; }
        public bool HardSynchronisation { get; set; }
        public float PlaybackSpeed { get; set; }
        public bool DirectDelivery { get; set; }
        public float CurrentPlaybackSpeed { get; private set; }
        public DetailedAlarmviewType DetailedAlarmviewType { get; set; }
        public bool Loop { get; set; }
        public long PlaybackTimestamp { get; set; }
        public long SynchronizedRunningTimestamp { get; private set; }
        public long SynchronizedFrameTimestamp { get; private set; }
        public int RequestedPacketTransactionID { get; private set; }

        private bool Backward => _to < _from;

        public Error RequestFrames(List<FrameType> mediaTypes, int track, long from, long to, ushort transactionID, long milliFPS)
        {
            lock (_lock)
            {
                _queue.Clear();
                _mediaTypes = mediaTypes ?? new List<FrameType>();
                _track = track;
                _from = from;
                _to = to;
                _milliFps = milliFPS;
                _endReached = false;
                _paused = false;
                _lastDeliveredTimestamp = long.MinValue;
                RequestedPacketTransactionID = transactionID;
                Monitor.PulseAll(_lock);
            }
            return RequestPacket(from);
        }

        private Error RequestPacket(long from)
        {
            var transactionID = RequestedPacketTransactionID;
            if (transactionID < 0)
            {
                return Error.OK;
            }
            var result = _owner.ReadMultipleFrames(_mediaTypes, _track, from, _to, PacketVolume, (ushort)transactionID, _milliFps);
            if (result.Error != Error.OK)
            {
                Log.Warn(nameof(RequestPacket), _name + ": ReadMultipleFrames returned " + result.Error);
            }
            return result.Error;
        }

        public void ReceiveFramePacket(MediaFrameList multipleFrames)
        {
            if (multipleFrames?.MediaFrames == null)
            {
                return;
            }

            long? next = null;
            lock (_lock)
            {
                if (multipleFrames.TransactionID != RequestedPacketTransactionID)
                {
                    return;
                }

                var frames = multipleFrames.MediaFrames;
                var ordered = Backward ? Enumerable.Reverse(frames).ToList() : frames;
                foreach (var frame in ordered)
                {
                    if (frame.DataLength > 0)
                    {
                        _queue.AddLast(frame);
                    }
                }

                if (frames.Count == 0 || frames.Any(f => f.LastFrame) || frames.Any(f => f.Result != Error.OK))
                {
                    _endReached = true;
                }
                else
                {
                    var edge = Backward ? frames.Min(f => f.TimeStamp) - 1 : frames.Max(f => f.TimeStamp) + 1;
                    if (Backward ? edge < _to : edge > _to)
                    {
                        _endReached = true;
                    }
                    else
                    {
                        next = edge;
                    }
                }
                Monitor.PulseAll(_lock);
            }

            if (next.HasValue)
            {
                RequestPacket(next.Value);
            }
        }

        public MediaFrame ReadFrameFromCache(GotoMode gotoMode, long timestamp, ushort transactionID)
        {
            lock (_lock)
            {
                var known = _history.Concat(_queue).OrderBy(f => f.TimeStamp).ToList();
                MediaFrame? found = null;
                switch (gotoMode)
                {
                    case GotoMode.Exact:
                        found = known.Where(f => f.TimeStamp == timestamp).Select(f => (MediaFrame?)f).FirstOrDefault();
                        break;
                    case GotoMode.Forward:
                        found = known.Where(f => f.TimeStamp > timestamp).Select(f => (MediaFrame?)f).FirstOrDefault();
                        break;
                    case GotoMode.Backward:
                        found = known.Where(f => f.TimeStamp < timestamp).Select(f => (MediaFrame?)f).LastOrDefault();
                        break;
                }

                if (found == null)
                {
                    return new MediaFrame(new Error(ErrorCode.FTFrameRequesterFrameNotFound));
                }
                var frame = found.Value.GetCopy();
                frame.TransactionID = transactionID;
                return frame;
            }
        }

        public void Pause()
        {
            lock (_lock)
            {
                _paused = true;
                CurrentPlaybackSpeed = 0;
                Monitor.PulseAll(_lock);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _paused = true;
                _queue.Clear();
                RequestedPacketTransactionID = -1;
                CurrentPlaybackSpeed = 0;
                Monitor.PulseAll(_lock);
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _disposed = true;
                _queue.Clear();
                _history.Clear();
                NewFrameEvent = null;
                Monitor.PulseAll(_lock);
            }
        }

        private void DeliveryLoop()
        {
            while (true)
            {
                MediaFrame frame;
                Action<MediaFrame> handler;
                lock (_lock)
                {
                    while (!_disposed && (_paused || _queue.Count == 0 || !IsDue(_queue.First.Value)))
                    {
                        if (!_paused && _queue.Count == 0 && _endReached)
                        {
                            _endReached = false;
                            CurrentPlaybackSpeed = 0;
                            if (Loop && RequestedPacketTransactionID >= 0)
                            {
                                var from = _from;
                                ThreadPool.QueueUserWorkItem(_ => RequestPacket(from));
                            }
                        }
                        Monitor.Wait(_lock, WaitTime());
                    }
                    if (_disposed)
                    {
                        return;
                    }

                    frame = _queue.First.Value;
                    _queue.RemoveFirst();
                    _history.Add(frame);
                    if (_history.Count > HistoryLength)
                    {
                        _history.RemoveAt(0);
                    }
                    _lastDeliveredTimestamp = frame.TimeStamp;
                    _lastDeliveryTime = DateTime.UtcNow;
                    PlaybackTimestamp = frame.TimeStamp;
                    SynchronizedFrameTimestamp = frame.TimeStamp;
                    SynchronizedRunningTimestamp = frame.TimeStamp;
                    CurrentPlaybackSpeed = PlaybackSpeed;
                    handler = NewFrameEvent;
                }

                try
                {
                    handler?.Invoke(frame);
                }
                catch (Exception ex)
                {
                    Log.Warn(nameof(DeliveryLoop), _name + ": frame handler failed: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The first frame after a request, and every frame in direct delivery or at an unlimited
        /// speed, is due at once; others wait their timestamp distance divided by the speed.
        /// </summary>
        private bool IsDue(MediaFrame frame)
        {
            return WaitTime(frame) <= 0;
        }

        private int WaitTime()
        {
            return _queue.Count == 0 || _paused ? 200 : Math.Max(1, WaitTime(_queue.First.Value));
        }

        private int WaitTime(MediaFrame frame)
        {
            var speed = PlaybackSpeed;
            if (DirectDelivery || _lastDeliveredTimestamp == long.MinValue || speed == float.MaxValue || speed == float.MinValue || speed == 0)
            {
                return 0;
            }
            var distance = Math.Min(Math.Abs(frame.TimeStamp - _lastDeliveredTimestamp) / Math.Abs(speed), MaxFrameDistance);
            var elapsed = (DateTime.UtcNow - _lastDeliveryTime).TotalMilliseconds;
            return (int)Math.Ceiling(distance - elapsed);
        }
    }
}
