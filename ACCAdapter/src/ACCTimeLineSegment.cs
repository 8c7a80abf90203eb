/*
 * Exposes one device clip collection as a timeline segment. Its validity bounds are the
 * collection's start and stop times as file times, and clips are wrapped anew from the collection
 * on each request.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

using VAPIXDriver;
using Ocularis;
using static VAPIXDriver.ClipLibrary;

namespace ACCAdapter
{
    /// <summary>
    /// A time line is a list of segments logicall broken up by time, one list per camera
    /// </summary>
    /// <remarks>
    /// the clips hold the actual data
    /// </remarks>
    [ComVisible(true)]
    public class ACCTimeLineSegment : ITimelineInfo
    {
        public long _validStart, _validStop, _hourID;
        public List<ITimelineClip> _clips = new List<ITimelineClip>();

        private ClipCollection _vapixSegment;

        public ACCTimeLineSegment() { }
        public ACCTimeLineSegment(ClipCollection coll)
        {
            _vapixSegment = coll;
        }

        public long Validity_Start()
        {
            return _vapixSegment.StartTimeUTC.ToFileTime();
        }

        public long Validity_End()
        {
            return _vapixSegment.StopTimeUTC.ToFileTime();
        }

        public int ClipCount()
        {
            return _vapixSegment._clips.Count;
        }

        public ITimelineClip GetClip(int clipOffset)
        {
            // Each call creates a fresh wrapper, so two calls for the same offset return different
            // objects.
            return new ACCClip(_vapixSegment._clips[clipOffset]);
        }

        /// <summary>
        /// Finds the given clip by reference in _clips and returns a new wrapper for the next
        /// offset in the underlying collection. Returns null when the clip is absent or is the last
        /// entry of _clips.
        /// </summary>
        internal ACCClip NextClip(ACCClip aCCClip)
        {
            for (int i=0; i<_clips.Count; i++)
            {

                if (_clips[i] == aCCClip && i != _clips.Count - 1)
                {
                    return GetClip(i + 1) as ACCClip;
                }
            }
            return null;
        }
    }
}
