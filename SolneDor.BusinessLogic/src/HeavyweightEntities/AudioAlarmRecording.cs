/*
 * Alarm variant of AudioRecording that keeps its base recording defaults.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class AudioAlarmRecording : AudioRecording
    {
        public AudioAlarmRecording()
        {
        }
    }
}
