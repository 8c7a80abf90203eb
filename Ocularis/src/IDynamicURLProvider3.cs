using System;
using System.Runtime.InteropServices;

namespace Ocularis
{
    /// <summary>
    /// Interface to provide dynamic RTSP URLs.
    /// </summary>
    [ComVisible(true)]
    public interface IDynamicURLProvider3
    {
        /// <summary>
        /// Find a dynamic URL for a specific timestamp range. Supply the accompanying RTSP PLAY header necessary to use the URL for playback.
        /// </summary>
        /// <param name="Start">Date of desired video in UTC</param>
        /// <param name="startMS">Millisecond header/precision for start of video. Value must be from 0-999.</param>
        /// <param name="end">Date of desired video in UTC</param>
        /// <param name="endMS">Millisecond header/precision for end of video. Value must be from 0-999.</param>
        /// <returns>RTSP URL and PLAY header. Response must contain the URL to be used for streaming playback by the driver from the date/time indicated, and a prepared PLAY command for establishing the playback range.</returns>
        IDynamicPlaybackURL2 GetRTSPPlaybackURL(DateTime Start, int startMS, DateTime end, int endMS);

        /// <summary>
        /// This method is used when a client has finished viewing video to seek a new URL for playback. This is called "GetNextSeq" in IDynamicURLProvider2.
        /// </summary>
        /// <param name="Current">utc date used for current frame</param>
        /// <param name="CurrentMS">utc milliseconds used for current frame. Value must be from 0-999.</param>
        IDynamicPlaybackURL2 GetNextSeq2(DateTime Current, int CurrentMS);

        /// <summary>
        /// This method is used when a client has finished viewing video to seek a new URL for playback. This is
        /// called "GetPrevSeq" in IDynamicURLProvider2.
        /// </summary>
        /// <param name="Current">utc date used for current frame</param>
        /// <param name="CurrentMS">utc milliseconds used for current frame. Value must be from 0-999.</param>
        IDynamicPlaybackURL2 GetPrevSeq2(DateTime Current, int CurrentMS);// Go backwards
    }

}
