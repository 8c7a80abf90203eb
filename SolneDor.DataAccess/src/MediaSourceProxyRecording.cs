using SolneDor.Base;
using System;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// This object contents the access infos to a single video
    /// </summary>
    public class MediaSourceProxyRecording : IRecording
    {
        /// <summary>
        /// The constructor is internal, so only this assembly creates instances. Start and stop are
        /// kept as raw long values.
        /// </summary>
        internal MediaSourceProxyRecording(Guid installationID, long entityID, long recordingID, bool isAlarmRecording, long start, long stop)
        {
            InstallationID = installationID;
            EntityID = entityID;
            RecordingID = recordingID;
            IsAlarmRecording = isAlarmRecording;
            StartAsLong = start;
            StopAsLong = stop;
        }

        /// <summary>
        /// Start of the recording
        /// </summary>
        public long StartAsLong { get; internal set; }

        /// <summary>
        /// Stop of the recording
        /// </summary>
        public long StopAsLong { get; internal set; }

        /// <summary>
        /// The InstallationID the cam / video belongs to
        /// </summary>
        public Guid InstallationID { get; set; }

        /// <summary>
        /// The EntityID the cam / video belongs to
        /// </summary>
        public long EntityID { get; set; }

        /// <summary>
        /// The RecordingID represents this video without knowing the exact access infos
        /// </summary>
        public long RecordingID { get; internal set; }

        /// <summary>
        /// Is this the video recorded because of an alarm (true) or is this a standard recording (false)
        /// </summary>
        public bool IsAlarmRecording { get; internal set; }

        /// <summary>
        /// Start of the recording
        /// </summary>
        public DateTime Start
        {
            // This is converted again on every read and is not cached, so a change to StartAsLong
            // shows up here at once.
            get { return TimeConversion.LongToDateTime(StartAsLong); }
        }

        /// <summary>
        /// Stop of the recording
        /// </summary>
        public DateTime Stop
        {
            // This is derived from StopAsLong in the same way as Start, so the two always use the
            // same time conversion.
            get { return TimeConversion.LongToDateTime(StopAsLong); }
        }
    }
}
