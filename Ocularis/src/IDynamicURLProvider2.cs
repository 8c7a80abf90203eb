using System;
using System.Runtime.InteropServices;

namespace Ocularis
{
    /// <summary>
    /// Interface that dynamically provides URLs.
    /// </summary>
    [ComVisible(true)]
    public interface IDynamicURLProvider2
    {
        /// <summary>
        /// This function allows retrieving the next sequence after a given date ( go 2s later )
        /// </summary>
        /// <param name="time">The current seek time</param>
        /// <param name="millisecond">The millisecond precision</param>
        IDynamicPlaybackURL GetNextSeq(DateTime time, int millisecond);

        /// <summary>
        /// This function allows retrieving the previous sequence after a given date (go 2s ago)
        /// </summary>
        IDynamicPlaybackURL GetPrevSeq(DateTime time, int millisecond);

        /// <summary>
        /// This function allows retrieving the first URL that points at the first frame played on this camera
        /// </summary>
        IDynamicPlaybackURL GetFirstURL();

        /// <summary>
        /// This function allows retrieving the URL that will point to the last known frame on the camera ( live )
        /// </summary>
        IDynamicPlaybackURL GetLastURL();

        /// <summary>
        /// This function marks the given URL as no longer being recorded ( effectively what ever happens between the start
        /// of the URL and Now() is new and recorded. For playback this signals that the DVR should bail out and restore the server for sequence URLs
        /// until we are back at live
        /// </summary>
        void StopRecording(IDynamicPlaybackURL oldUrl);

        /// <summary>
        /// This function tells the caller whether the recording is still going on ( effectively we are not playing back DVR content)
        /// </summary>
        bool IsRecording();

        //These are reserved for later - not used as of today
        /// <summary>
        /// This function starts monitoring the live status. Reserved for future use - not used by drivers nor core as of today.
        /// This function reports audit messages for a live stream that start and expire.
        /// </summary>
        void StartLiveStatusMonitoring();

        /// <summary>
        /// This function stops monitoring the live status. Reserved for future use - not used by drivers nor core as of today.
        /// This function reports audit messages for a live stream that start and expire.
        /// </summary>
        void StopLiveStatusMonitoring();

        /// <summary>
        /// This function retrieves a collection of URLs meant to be used for constructing a archived video event clip list.
        /// Target timestamps may be set outside of archive timestamps, following the same semantics of GetDynamicPlaybackURL.
        /// </summary>
        /// <param name="tStart">Start timestamp for event clip in UTC</param>
        /// <param name="msStart">Start timestamp millisecond precision</param>
        /// <param name="tStop">Stop timestamp for event clip in UTC</param>
        /// <param name="msStop">Stop timestamp millisecond precision</param>
        IClipList GetClips(DateTime tStart, int msStart, DateTime tStop, int msStop);
    }
}
