using SolneDor.Base;

namespace SolneDor.BusinessLogic.MediaStream
{
    /// <summary>
    /// Defines the constants that are used to transmit UDP frames
    /// </summary>
    public static class Constants
    {

        /// <summary>
        /// Size of the buffer
        /// </summary>
        public const int UPD_BUFFER_SIZE = 5 * 1024 * 1024;

        /// <summary>
        /// UDP header len
        /// </summary>
        public const int UDP_HEADER_LEN = 26;

        /// <summary>
        /// MAGIC Short Version
        /// </summary>
        public const uint SHORT_MAGIC_V5 = 0xFFDABADA;

        /// <summary>
        /// MAGIC Version 5
        /// </summary>
        public const uint MAGIC_V5 = 0xDABADABA;

        /// <summary>
        /// MAGIC Version 6
        /// </summary>
        public const uint MAGIC_V6 = 0x005EE7EC;

        /// <summary>
        /// Defines the maximum number of old frames (we do not use all)
        /// </summary>
        public const int MAX_OLD_FRAMES = 20;

        /// <summary>
        /// Defines the maximum number of incomplete frames
        /// </summary>
        public const int MAX_INCOMPLETE_CONTENT_FRAMES = 5;

        //constants for Queue priorization

        /// <summary>MAX_QUEUE_LEN_JPEG_FACTOR defines the factor 1/x of queue filling height up to which JPEG frames are discarded</summary>
        public const int MAX_QUEUE_LEN_JPEG_FACTOR = 30;

        /// <summary>MAX_QUEUE_LEN_P_FRAME_FACTOR defines the factor 1/x of queue filling height up to which P frames are discarded</summary>
        public const int MAX_QUEUE_LEN_P_FRAME_FACTOR = 50;

        /// <summary>MAX_QUEUE_LEN_I_FRAME_FACTOR defines the factor 1/x of queue filling height up to which I frames are discarded</summary>
        public const int MAX_QUEUE_LEN_I_FRAME_FACTOR = 65;

        /// <summary>
        ///     Maximum length of the UDP frames queue. Increased from 600 to 1400 to support 4k H.265 streams
        /// </summary>
        public const int MAX_UDP_QUEUE_LEN = 1400;

        /// <summary>
        /// Defines the maximum number of audio frames in the queue.
        /// </summary>
        public const int MAX_AUDIO_QUEUE_LEN = 33;

        /// <summary>Defines the amount of frames which are dropped onece the limit for TCP frames is reached (Size of TCP Frame is not Monitored)</summary>
        public const int TCP_QUEUE_TRIM_SIZE = 35;

        /// <summary>Defines the amount of frames which are dropped onece the limit for UDP frames is reached</summary>
        public const int UDP_QUEUE_TRIM_SIZE = 70;

        /// <summary>
        /// Defines the maximum size of a queue in msec.
        /// </summary>
        public const int MAX_QUEUE_LEN_IN_MSEC = 250;

        public const int CONTENT_FRAME_HEADER_SIZE = 20;

        public const int MEDIAFRAME_HEADER_SIZE = 16;
    }

}
