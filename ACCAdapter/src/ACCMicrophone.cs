using System;
using System.Linq;
using System.Runtime.InteropServices;

using Ocularis;
using VAPIXDriver;

namespace ACCAdapter
{
    /// <summary>
    /// represents a microphone
    /// </summary>
    [ComVisible(true)]
    public class ACCMicrophone : IMicrophone
    {
        public VapixCamera _cam;
        public ACCAdapterImpl _parent;

        /// <summary>
        /// gives us a uniform place to grab password and look up instance
        /// </summary>
        private string UrlPrefix
        {
            // Credentials go straight into the URL each time, so changes on the parent show up on
            // the next call.
            get { return "accrtsphttp://" +_parent.Username + ":" + _parent.Password + "@" + _parent.Host; }
        }

        /// <summary>
        /// called by all of the playback calls, gets a playback URL in a uniform and useful manner
        /// </summary>
        /// <param name="dtWhenInUTC">in UTC! we need to know what clip would be active at this point</param>
        /// <returns>DynamicPlaybackURL for the start time provided, from an event or the recorded history</returns>
        private Ocularis.DynamicPlaybackURL GetPlaybackUrl(DateTime dtWhenInUTC)
        {
            // The closest clip may not cover the requested instant; only null and NoMedia are
            // treated as missing.
            Clip clip = _cam.Clips.GetClosestClip(dtWhenInUTC);

            // we don't have any events for this time or the clip we found is a "no media" (i.e. past the end of the device's media) return the unknown url
            if (clip == null || clip.ClipType == VAPIXDriver.Clip.ClipTypeEnum.NoMedia)
                return ACCCamera.GetUnknownUrlByHourID(ACCCamera.GetHourID(dtWhenInUTC));
            return new ACCDynamicPlaybackURL(clip, _parent);
        }


        public Ocularis.Codecs.AudioCodec GetCodec()
        {
            throw new NotSupportedException();
        }

        public bool HasLive()
        {
            return true;
        }

        public bool HasPlayback()
        {
            return true;
        }
        public string GetURL()
        {
            // Live and playback share this address; time selection is done through
            // GetDynamicPlaybackURL.
            return UrlPrefix + "/axis-media/media.amp";
        }
        public string GetLiveUrl()
        {
            return GetURL();
        }

        public string GetPlaybackUrl()
        {
            return UrlPrefix + "/axis-media/media.amp";
        }
        /// <summary>
        /// no current way for the camera to record audio, so clips are impossible to access as if the camera had no video
        /// </summary>
        /// <returns>null</returns>
        public string GetTimelineUrl()
        {
            return null;
        }
        public string GetID()
        {
            // Colons in the MAC become underscores to build the ID.
            return _cam.DeviceInfo.DeviceMAC.Replace(':','_') + "_MIC";
        }
        public string GetDisplayName()
        {
            return GetID() + " Microphone";
        }

        public string GetDynamicLiveURL()
        {
            return GetLiveUrl();
        }
        
        /// <summary>
        /// returns a playback URL, when ticks+milliseconds is completed, if there is media
        /// </summary>
        /// <param name="dtWhen">timestamp</param>
        /// <param name="milliseconds">to be added onto timestamp (since it's already cached and you may want to do other offsetting with it)</param>
        /// <returns>playback URL</returns>
        public DynamicPlaybackURL GetDynamicPlaybackURL(DateTime dtWhen, int milliseconds)
        {
            // The ticks are relabelled as UTC without converting, so the caller must already pass
            // UTC.
            DateTime completeTimeStamp = new DateTime(dtWhen.Ticks, DateTimeKind.Utc);
            // e.g. 12:00:00.000 plus 1500 gives 12:00:01.500.
            completeTimeStamp = completeTimeStamp.AddMilliseconds(milliseconds);
            return GetPlaybackUrl(completeTimeStamp);
        }

    }
}
