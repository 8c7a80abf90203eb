using System;
using System.Runtime.InteropServices;

namespace Ocularis
{
    /// <summary>
    /// Dynamic URL that changes according to the state of the camera.
    /// </summary>
    [ComVisible(true)]
    abstract public class DynamicPlaybackURL : IDynamicPlaybackURL
    {
        /// <summary>
        /// URL itself
        /// </summary>
        private string _url;

        /// <summary>
        /// Start of the URL in the Archive Time ( UTC )
        /// </summary>
        public DateTime _start;

        /// <summary>
        /// Stop time of the URL which is allowed to be played ( UTC )
        /// </summary>
        public DateTime _stop;

        /// <summary>
        /// Flag that signals whether a URL has been set.
        /// </summary>
        private Boolean _urlValid;

        /// <summary>
        /// Constructor that sets an empty dynamic URL.
        /// </summary>
        public DynamicPlaybackURL()
        {
            // Placeholder until URL is assigned; _urlValid stays false, so ToString emits only
            // this line.
            _url = "unknown://";
        }

        /// <summary>
        /// Virtual method that creates the URL on request. This depends on the actual state
        /// of the camera as well as the playback controls.
        /// This method is implemented in the actual plugin.
        /// </summary>
        abstract public string GetUrlString();

        /// <summary>
        /// Returns or sets the generic URL.
        /// </summary>
        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
                // Any assignment, even of null, marks the URL as set and adds the validity window.
                _urlValid = true;
            }
        }

        public override string ToString()
        {
            if (!_urlValid)
            {
                return _url + "\r\n";
            }

            // Times print as FILETIME, 100 ns ticks since 1601 UTC, so one second past that epoch
            // prints 10000000; a time before 1601, such as an unassigned field, throws.
            return _url + "\r\nValid_Start=" + _start.ToFileTimeUtc() + "\r\nValid_Stop=" + _stop.ToFileTimeUtc() + "\r\n";
        }
    }
}
