/*
 * Extends the shared recording settings with alarm timing (pre-alarm and post-event time) and the
 * index of the stream used for alarm recording.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Summary description for VsAlarmRecording.
    /// </summary>
    [Serializable]
    public class VsAlarmRecording : VsRecording
    {

        #region Members
        public long PreAlarmTime;
        public long PostEventTime = 100000;
        public long AlarmRecordingStreamIndex;
        #endregion

        #region Constructors and Destructors
        public VsAlarmRecording()
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Only index 0 counts as the default alarm recording stream; every other value, including
        /// negative ones, returns false.
        /// </summary>
        public bool IsDefaultAlarmRecordingStream()
        {
            return (AlarmRecordingStreamIndex == 0);
        }

        #endregion

    }
}
