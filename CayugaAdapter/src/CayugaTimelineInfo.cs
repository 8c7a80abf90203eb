/*
 * Collects timeline clips in the order AddClip receives them and reports a validity window from
 * its start and end fields, so callers can walk the clips by index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ocularis;

namespace CayugaAdapter
{
    [ComVisibleAttribute(true)]
    public class CayugaTimelineInfo : ITimelineInfo
    {
        internal long _validStart = 0;
        internal long _validEnd = 0;
        internal DateTimeOffset _lastPickupTime = DateTimeOffset.MinValue;
        private List<ITimelineClip> _clips = new List<ITimelineClip>();

        public int ClipCount()
        {
            return _clips.Count;
        }

        public ITimelineClip GetClip(int clipOffset)
        {
            // The index must lie in 0..ClipCount()-1; otherwise the list throws
            // ArgumentOutOfRangeException.
            return _clips[clipOffset];
        }

        public long Validity_End()
        {
            return _validEnd;
        }

        public long Validity_Start()
        {
            return _validStart;
        }

        internal void AddClip(CayugaTimelineClip clip)
        {
            _clips.Add(clip);
        }
    }
}
