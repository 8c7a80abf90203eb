/*
 * Holds one camera stream as properties that the adapter fills through internal setters, and
 * returns them through the Ocularis multistream getters. GetMicrophone builds a microphone bound
 * to the parent camera. The classification members read the stored classification sequence.
 */
using Ocularis;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CayugaAdapter
{
    [ComVisible(true)]
    public class CayugaMultiStream : IMultistream
    {
        internal string Name { get; set; }
        internal string ID { get; set; }
        internal string LiveUrl { get; set; }
        internal string PlaybackUrl { get; set; }
        internal string TimelineUrl { get; set; }
        internal int Framerate { get; set; }
        internal CayugaCamera ParentCam { get; set; }
        internal IEnumerable<IStreamClassification> Classifications { get; set; }


        public string GetDisplayName()
        {
            return Name;
        }

        public string GetID()
        {
            return ID;
        }

        public string GetLiveUrl()
        {
            return LiveUrl;
        }

        public string GetPlaybackUrl()
        {
            return PlaybackUrl;
        }

        public string GetTimelineUrl()
        {
            return TimelineUrl;
        }

        public int GetFramerate()
        {
            return Framerate;
        }

        public IMicrophone GetMicrophone()
        {
            // With no parent camera there is no microphone. Otherwise each call returns a new
            // instance, so separate callers never share its playback queue or session state.
            if (ParentCam == null)
                return null;

            CayugaMicrophone microphone = new CayugaMicrophone()
            {
                _lwEntity = ParentCam._lwVideoEntity,
                _parentCamera = ParentCam
            };

            return microphone;
        }

        public IEnumerable<IStreamClassification> GetClassifications()
        {
            return Classifications;
        }

        internal List<int> ClassificationMatches = new List<int>();

        public int ClassificationCount
        {
            get
            {
                // A null sequence counts as zero classifications. Each call copies the sequence
                // into a new list just to count it.
                if (Classifications == null)
                    return 0;

                return Classifications.ToList().Count;
            }
        }

        public IStreamClassification GetClassification(int clsID)
        {
            if (Classifications == null)
                return null;

            // clsID is a zero-based position in the sequence, copied to a list on each call. A
            // value outside 0 to count-1 makes the list indexer throw ArgumentOutOfRangeException.
            return Classifications.ToList()[(int)clsID];
        }

        public bool IsDefault { get; internal set; }

        public bool IsAuto { get; internal set; }

        /// <summary>
        /// These fields back Width and Height and can also be set directly from inside the adapter.
        /// </summary>
        internal int _iWidth;
        internal int _iHeight;
        public int Width
        {
            get
            {
                return _iWidth;
            }
            internal set
            {
                _iWidth = value;
            }
        }

        public int Height
        {
            get
            {
                return _iHeight;
            }
            internal set
            {
                _iHeight = value;
            }
        }

        public int CodecID { get; internal set; }


        public bool IsCacheVersion => false;
    }
}
