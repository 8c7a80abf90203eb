namespace SolneDor.Media
{
    public class MediaConstants
    {
        /// <summary>
        /// Amount of Direct-show 100-nanosecond units in 1 second
        /// </summary>
        public const double UNITS_PER_SECOND = 10000000;

        /// <summary>
        /// The maximum allowed queue length is: MaxSampleQueueRange,
        /// if streamer has no tracking data and no large JPEG streams
        /// </summary>
        public const int MAXIMUM_SAMPLE_QUEUE_RANGE_BASE = 200;

        /// <summary>
        /// MAXIMUM_SAMPLE_QUEUE_RANGE_BASE + ADDITIONAL_SAMPLE_QUEUE_RANGE_WITH_TRACKING_DATA is the maximum allowed queue length
        /// for media which includes tracking data
        /// </summary>
        public const int ADDITIONAL_SAMPLE_QUEUE_RANGE_WITH_TRACKING_DATA = 2000;

        /// <summary>
        /// Time-out count for pushing a sample into the sample queue
        /// </summary>
        public const int TIME_OUT_FOR_PUSHSAMPLE = 10 * 1000;

        /// <summary>
        /// The pushing function will always accept the sample if
        /// the number of samples in the queue is less or equal to this constant.
        /// </summary>
        public const int MINIMUN_SAMPLES_IN_QUEUE = 1;

        /// <summary>
        /// Maximum age in milliseconds for tracking data to be shown 
        /// </summary>
        public const int MAXIMUM_AGE_IN_MS_TO_SHOW_TRACKINGDATA = 2000;

        /// <summary>
        /// Maximum queuelength for tracking data, when it falls below, tracking data will be simulated for next 2 sec
        /// </summary>
        public const int MAX_TRACKINGDATA_QUEUE_LENGTH = 25;

        /// <summary>
        /// The base time in milliseconds the player thread sleeps before trying again, when it got a null sample
        /// </summary>
        public const int THREAD_SLEEP_BASE_TIME = 12;

        /// <summary>
        /// OK result.
        /// </summary>
        public const int SOK = 0;

        /// <summary>
        /// RTSP clock format.
        /// </summary>
        public const string RTSP_CLOCK_FORMAT = "yyyyMMddTHHmmss.fffZ";

        /// <summary>
        /// Duration of one frame in an AVI stream in milliseconds
        /// </summary>
        public static readonly long AviFrameDuration = 10L;

        /// <summary>
        /// Duration of one millisecond in ticks.
        /// </summary>
        public static readonly long MillisecondTicks = 10000L;

        /// <summary>
        /// Duration of one frame in an AVI stream in ticks
        /// </summary>
        public static readonly long AviFrameDurationTicks = MillisecondTicks * AviFrameDuration;
    }
}
