/*
 * Builds the playback URL for one recorded clip. Clips without media get a placeholder scheme, and
 * all others get an RTSP-over-HTTP recording URL. The clip's frame interval is appended when the
 * URL string is requested.
 */
using System.Runtime.InteropServices;

using Ocularis;
using VAPIXDriver;

namespace ACCAdapter
{
    /// <summary>
    /// provides the url to playback vapix clips with
    /// </summary>
    [ComVisible(true)]
    public class ACCDynamicPlaybackURL : DynamicPlaybackURL
    {
        internal ACCClip _clip;

        public ACCDynamicPlaybackURL() { }

        public ACCDynamicPlaybackURL(Clip clip, ACCAdapterImpl adapter)
        {
            this.clip = clip;
            _clip = new ACCClip(clip);

            _start = clip.StartTimeUTC.UtcDateTime;
            _stop = clip.StopTimeUTC.UtcDateTime;
           
            // A NoMedia clip gets only the placeholder URL, so no recording request is built for
            // it.
            if (clip.ClipType == VAPIXDriver.Clip.ClipTypeEnum.NoMedia)
            {
                URL = "nomedia://";
            }
            else
            {
                // The adapter's credentials and host are embedded directly, and the clip ID
                // selects the recording.
                URL = "axrtsphttp://" + adapter.Username + ":" + adapter.Password + "@" + adapter.Host + "/axis-media/media.amp?recordingid=" + clip.ID+ "&pull=1";
            }
        }

        public override string GetUrlString()
        {
            // The frame interval comes from the wrapped clip first and falls back to the raw clip;
            // with neither, the base string is returned unchanged.
            string sRet = base.ToString();
            if (_clip != null && _clip.VapixClip != null)
                sRet += "MSPerFrame=" + _clip.VapixClip.MsPerFrame + "\r\n";
            else if (clip != null)
                sRet += "MSPerFrame=" + clip.MsPerFrame + "\r\n";
            return sRet;
        }

        private Clip clip;
    }
}
