/*
 * Holds one timeline clip's start, stop, mode and metadata and returns them through the interface
 * getters.
 */
using System;
using System.Runtime.InteropServices;
using Ocularis;

namespace CayugaAdapter
{
    [ComVisibleAttribute(true)]
    public class CayugaTimelineClip : ITimelineClip
    {
        internal long _start = 0;
        internal long _stop = 0;
        internal int _mode = 0;
        internal string _metadata = "";
        internal int _indexID = 0;

        public string MetaData()
        {
            return _metadata;
        }

        public int Mode()
        {
            return _mode;
        }

        public long Start()
        {
            return _start;
        }

        public long Stop()
        {
            return _stop;
        }

        public int CompareTo(object obj)
        {
            // Orders clips by their start value, so sorting a list of clips puts the earliest
            // start first.
            return _start.CompareTo((obj as CayugaTimelineClip)._start);
        }
    }
}
