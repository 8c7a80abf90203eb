/*
 * Recording settings shared by standard and alarm recordings: enable flag, maximum duration, frame
 * rate, resolution, quality, bandwidth and encoding values. CreateRecordingConfig copies a subset
 * of these into a RecordingConfig. GetValueForMaxRecordingTime gives the time limit that actually
 * applies.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Description of VsRecording.
    /// </summary>
    [Serializable]
    public class VsRecording
    {
        #region Members
        public bool RecordingEnabled = true;
        public bool TimeBasedRecording = true;
        /// <summary>
        /// 60 * 60 * 24 * 7 * 1000 = 604800000, so the value is in milliseconds.
        /// </summary>
        public long MaxRecordingTime = 60L * 60L * 24L * 7L * 1000L; // 7 Days
        public int Framerate = 2000;
        public CameraResolution ImageSize = new CameraResolution("", "640x480", 640, 480, 12000);
        public int Quality = 50000;
        public int IFrameDistance = 1000;
        public int BandWidth = 4096 * 1024;
        /// <summary>
        /// Stores the numeric value of the bandwidth mode, not the mode object itself.
        /// </summary>
        public int BandwidthControl = BandwidthControlMode.Variable.Value;
        public bool Export = true;

        //obsolete, default to SUBPROFILE_BASELINE_MAIN, visibility for serializing
        public int MPEGProfile = 6;
        public int EncodingInterval = 1000;
        #endregion	

        #region Constructors and Destructors
        public VsRecording()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Only the enable flag, display resolution, frame rate, quality, bandwidth and
        /// MaxRecordingTime are carried over. IFrameDistance, bandwidth control and encoding
        /// interval are not. MaxRecordingTime is copied directly, so TimeBasedRecording does not
        /// affect the result.
        /// </summary>
        public RecordingConfig CreateRecordingConfig()
        {
            RecordingConfig config = new RecordingConfig()
            {
                Enabled = RecordingEnabled,
                Resolution = ImageSize.DisplayResolution,
                Framerate = Framerate,
                Quality = Quality,
                BandWidth = BandWidth,
                MaxRecordingTime = MaxRecordingTime,
            };

            return config;
        }

        /// <summary>
        /// With time-based recording switched off, a fixed large constant replaces
        /// MaxRecordingTime; otherwise the configured value is returned unchanged.
        /// </summary>
        public long GetValueForMaxRecordingTime()
        {
            if (!TimeBasedRecording)
            {
                return 863913600000;
            }
            return MaxRecordingTime;
        }
        #endregion

    }
}
