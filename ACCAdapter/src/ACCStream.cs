using VAPIXDriver;
using Ocularis;

namespace ACCAdapter
{
    /// <summary>
    /// IStreams that we provide to ocularis 
    /// </summary>
    /// <remarks>
    /// These are basically hard coded as to what streams we check for, but are a generic enough structure that I did not want to 
    /// put them in a static structure.
    /// </remarks>
    internal class ACCStream : IMultistream
    {
        /// <summary>
        /// Plain holder filled by its creator; every getter returns the field as set, or null if
        /// never set.
        /// </summary>
        internal string _id;
        internal string _name;
        internal string _liveUrl;
        internal string _playbackUrl;
        internal string _timelineUrl;

        #region IDevice Members

        /// <summary>
        /// The ID is what callers use to tell streams apart, so it should be unique per camera.
        /// </summary>
        public string GetID()
        {
            return _id;
        }

        public string GetDisplayName()
        {
            return _name;
        }

        #endregion

        #region IStreamer Members

        public string GetLiveUrl()
        {
            return _liveUrl;
        }

        #endregion

        #region IBrowseable Members

        public string GetPlaybackUrl()
        {
            return _playbackUrl;
        }

        public string GetTimelineUrl()
        {
            return _timelineUrl;
        }

        #endregion
    }
}
