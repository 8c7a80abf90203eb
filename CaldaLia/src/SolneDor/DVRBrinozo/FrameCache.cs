using System.Collections.Generic;

namespace SolneDor.DVRBrinozo
{
    /// <summary>
    /// Archive frames of one channel, kept in timestamp order.
    /// </summary>
    public class FrameCache
    {
        private readonly List<MediaFrame> _frames = new List<MediaFrame>();

        public int GetNumberOfFrames()
        {
            return _frames.Count;
        }

        public void Add(MediaFrame frame)
        {
            int i = _frames.Count;
            while (i > 0 && _frames[i - 1].Timestamp > frame.Timestamp)
                i--;
            _frames.Insert(i, frame);
        }

        /// <summary>
        /// The earliest frame, or the latest one; null when empty.
        /// </summary>
        public MediaFrame Peek(bool earliest)
        {
            if (_frames.Count == 0)
                return null;
            return earliest ? _frames[0] : _frames[_frames.Count - 1];
        }

        public void Remove(MediaFrame frame)
        {
            _frames.Remove(frame);
        }

        public void Clear()
        {
            _frames.Clear();
        }

        /// <summary>
        /// Moves every frame to target and leaves this cache empty.
        /// </summary>
        public void MoveAllTo(FrameCache target)
        {
            foreach (var frame in _frames)
                target.Add(frame);
            _frames.Clear();
        }
    }
}
