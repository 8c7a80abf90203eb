using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// Frames kept in timestamp order; GetNextFrame hands out the first frame after a timestamp
    /// and can take it out. A miss is reported as a frame whose result carries code -33513, the
    /// value MediaFrameCacheTests checks.
    /// </summary>
    public class MediaFrameCache
    {
        private static readonly Error CacheMiss = new Error((ErrorCode)(-33513));

        private readonly object _lock = new object();
        private readonly List<MediaFrame> _frames = new List<MediaFrame>();

        public int Count
        {
            get
            {
                lock (_lock)
                {
                    return _frames.Count;
                }
            }
        }

        /// <summary>True once the frame that ends a request (LastFrame) is in the cache.</summary>
        public bool ContainsLastframe
        {
            get
            {
                lock (_lock)
                {
                    return _frames.Any(f => f.LastFrame);
                }
            }
        }

        public void Add(IEnumerable<MediaFrame> frames)
        {
            lock (_lock)
            {
                _frames.AddRange(frames);
                _frames.Sort((a, b) => a.TimeStamp.CompareTo(b.TimeStamp));
            }
        }

        public MediaFrame GetNextFrame(long timestamp, bool remove)
        {
            lock (_lock)
            {
                var index = _frames.FindIndex(f => f.TimeStamp > timestamp);
                if (index < 0)
                {
                    return new MediaFrame(CacheMiss);
                }
                var frame = _frames[index];
                if (remove)
                {
                    _frames.RemoveAt(index);
                }
                return frame;
            }
        }
    }
}
