/*
 * Record-on-motion settings: enable flag, time range ID, and pre- and post-alarm durations.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class RecordOnMotionProperties
    {
        /// <summary>
        /// This one constant feeds both named defaults and both property initializers, so changing
        /// it moves all four values, each 3000 ms.
        /// </summary>
        public const int DEFAULT_PRE_POST_ALARM_DURATION_IN_MILLISECONDS = 3000;
        // The names the video settings give the same defaults.
        public const int RecOnMotionPreDefaultValue = DEFAULT_PRE_POST_ALARM_DURATION_IN_MILLISECONDS;
        public const int RecOnMotionPostDefaultValue = DEFAULT_PRE_POST_ALARM_DURATION_IN_MILLISECONDS;
        public bool RecordOnMotionEnabled { get; set; }
        public long TimeRangeId { get; set; } = -1111;
        public int RecordOnMotionPreAlarm { get; set; } = DEFAULT_PRE_POST_ALARM_DURATION_IN_MILLISECONDS;
        public int RecordOnMotionPostAlarm { get; set; } = DEFAULT_PRE_POST_ALARM_DURATION_IN_MILLISECONDS;
    }
}
