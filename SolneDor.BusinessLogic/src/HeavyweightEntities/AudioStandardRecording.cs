/*
 * Standard audio recording settings that add a time range ID, which defaults to -1111.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class AudioStandardRecording : AudioRecording
    {
        public long TimeRangeID = -1111;

        public AudioStandardRecording()
        {
        }
    }
}
