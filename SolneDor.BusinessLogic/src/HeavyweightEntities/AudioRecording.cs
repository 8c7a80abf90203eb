/*
 * Audio recording settings with both flags on. MaxRecordingTime is 1000 * 60 * 60 = 3,600,000,
 * which is one hour in milliseconds.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class AudioRecording
    {
        public bool RecordingEnabled = true;
        public bool TimeBasedRecording = true;

        public long MaxRecordingTime = 1000 * 60 * 60;

        public AudioRecording()
        {
        }
    }
}
