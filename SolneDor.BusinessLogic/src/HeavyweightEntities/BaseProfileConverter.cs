using System.Collections.Generic;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Converts a given VideoSourceEntity into a VideoProfile copy.
    /// </summary>
    internal class BaseProfileConverter
    {

        /// <summary>
        /// Converts a given VideoSourceEntity into a Standard VideoProfile copy.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        internal VideoProfile ConvertStandard(VideoSourceEntity entity)
        {
            // Builds a fresh profile each call; the classification list is copied so later edits
            // to the profile do not change the entity's list.
            VideoProfile profile = new VideoProfile();

            // Settings from the Video tab
            profile.AudioEnabled = entity.BaseProfileAudioEnabled;
            // Bandwidth, quality, frame rate, image size, I-frame distance and bandwidth control
            // come from StandardRecording, which separates this profile from the alarm one.
            profile.BandWidth = entity.StandardRecording.BandWidth;
            profile.Classifications = new List<int>(entity.BaseProfileClassifications);
            profile.Quality = entity.StandardRecording.Quality;

            // Settings from the Transmission tab
            profile.FetchPermanently = entity.BaseProfileFetchPermanently;
            profile.Framerate = entity.StandardRecording.Framerate;
            profile.IFrameDistance = entity.StandardRecording.IFrameDistance;
            profile.ImageSize = entity.StandardRecording.ImageSize;
            profile.IsStandardProfile = entity.BaseProfileIsStandardProfile;
            // Both converters give the same localized name, so the name alone does not tell a
            // standard copy from an alarm copy.
            profile.Name = Resource1.VideoProfileBaseProfileName;
            profile.StreamingMode = entity.StreamingMode;
            profile.Transmission = entity.BaseProfileTransmission;

            // Settings from the Encoding Settings dialog
            profile.BandwidthControl = entity.StandardRecording.BandwidthControl;
            profile.GenericRTSPUrl = entity.GenericRTSPUrl;
            profile.RTSPPort = entity.BaseProfileRTSPPort;
            profile.StreamName = entity.BaseProfileStreamName;

            // These settings are used from the standard profile
            profile.EncodingInterval = entity.StandardRecording.EncodingInterval;
            profile.MPEGProfile = entity.StandardRecording.MPEGProfile;

            // This flag marks the copy as built from the standard recording; ConvertAlarm sets
            // IsBaseProfileAlarmRecording instead.
            profile.IsBaseProfileStandardRecording = true;

            profile.StreamAlias = entity.BaseProfileStreamAlias;

            profile.Multicast = entity.Multicast;

            return profile;
        }

        /// <summary>
        /// Converts a given VideoSourceEntity into an Alarm VideoProfile copy.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        internal VideoProfile ConvertAlarm(VideoSourceEntity entity)
        {
            // Same layout as ConvertStandard, but the recording-specific values come from
            // AlarmRecording.
            VideoProfile profile = new VideoProfile();

            // Settings from the Video tab
            profile.AudioEnabled = entity.BaseProfileAudioEnabled;
            profile.BandWidth = entity.AlarmRecording.BandWidth;
            // Bandwidth control is taken here with the Video tab settings, while ConvertStandard
            // sets it with the encoding settings; the source is the alarm recording either way.
            profile.BandwidthControl = entity.AlarmRecording.BandwidthControl;
            profile.Classifications = new List<int>(entity.BaseProfileClassifications);
            profile.Quality = entity.AlarmRecording.Quality;

            // Settings from the Transmission tab
            profile.FetchPermanently = entity.BaseProfileFetchPermanently;
            profile.Framerate = entity.AlarmRecording.Framerate;
            profile.IFrameDistance = entity.AlarmRecording.IFrameDistance;
            profile.ImageSize = entity.AlarmRecording.ImageSize;
            profile.IsStandardProfile = entity.BaseProfileIsStandardProfile;
            profile.Name = Resource1.VideoProfileBaseProfileName;
            profile.StreamingMode = entity.StreamingMode;
            profile.Transmission = entity.BaseProfileTransmission;

            // Settings from the Encoding Settings dialog
            profile.GenericRTSPUrl = entity.GenericRTSPUrl;
            profile.StreamName = entity.BaseProfileStreamName;
            profile.RTSPPort = entity.BaseProfileRTSPPort;

            // These settings are not tuned in the UI. They are used from the alarm recording
            profile.EncodingInterval = entity.AlarmRecording.EncodingInterval;
            profile.MPEGProfile = entity.AlarmRecording.MPEGProfile;

            // Only the alarm flag is set here, which tells this copy apart from one made by
            // ConvertStandard.
            profile.IsBaseProfileAlarmRecording = true;

            profile.StreamAlias = entity.BaseProfileStreamAlias;

            profile.Multicast = entity.Multicast;

            return profile;
        }
    }
}
