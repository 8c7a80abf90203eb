using System;
using System.Runtime.InteropServices;

using Ocularis;
using VAPIXDriver;

namespace ACCAdapter
{
    /// <summary>
    /// a single clip on an ACC time line
    /// </summary>

    [ComVisible(true)]
    public class ACCClip : Ocularis.ITimelineClip, IComparable
    {
        /// <summary>
        /// Parameterless constructor leaves the wrapped clip null, so Start, Stop and MetaData
        /// throw until a clip is set; IsRecording alone checks for null.
        /// </summary>
        public ACCClip() { }
        /// <summary>Constructor. Wraps the given vapix clip.</summary>
        public ACCClip(Clip clip)
        {
            _vapixClip = clip;
        }

        public long _start, _stop;
        public string _meta;
        public int _mode;
        public ACCTimeLineSegment _parentSegment; // may be null

        Clip _vapixClip;

        /// <summary>
        /// start of the clip in UTC 
        /// </summary>
        /// <returns>number of 100 nanoseconds since 1601-01-01-00:00:00:000 UTC</returns>
        public long Start()
        {
            // ToFileTime gives 100 ns ticks since 1601 UTC, e.g. 1601-01-01 00:00:01 UTC becomes
            // 10000000.
            return _vapixClip.StartTimeUTC.ToFileTime();
        }

        /// <summary>
        /// end of the clip in UTC 
        /// </summary>
        /// <returns>UTC time of the end of the clip has in/out points, in number of 100 nanoseconds since 1601-01-01-00:00:00:000 UTC</returns>
        public long Stop()
        {
            return _vapixClip.StopTimeUTC.ToFileTime();
        }

        public bool IsRecording
        {
            get
            {
                return _vapixClip != null && _vapixClip.InProgress;
            }
        }
        /// <summary>
        /// meta data of the clip
        /// </summary>
        /// <returns>event identifier of the clip</returns>
        public string MetaData()
        {
            return _vapixClip.EventIdentifier;
        }

        /// <summary>
        /// Always reports alarm mode whatever the wrapped clip holds.
        /// </summary>
        public int Mode()    // 0=search, 1=alarm
        {
            return 1;
        }
        
        /// <summary>
        /// Orders clips by the public _start field, not by Start(); clips built from a vapix clip
        /// keep _start at zero unless it is set.
        /// </summary>
        public int CompareTo(object obj)
        {
           if (!(obj is ACCClip))
               throw new System.ArgumentException("obj");
           return _start.CompareTo((obj as ACCClip)._start);
        }

        public VAPIXDriver.Clip VapixClip
        {
            get
            {
                return _vapixClip;
            }
        }
    }
}
