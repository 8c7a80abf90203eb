using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.MediaStream
{
    public class MediaStreamFrame
    {
        protected static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MediaStreamFrame));

        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        /// <value>The Timestamp.</value>
        public long Timestamp { get; protected set; }

        /// <summary>
        /// Gets or sets the type of the frame.
        /// </summary>
        /// <value>
        /// The type of the frame.
        /// </value>
        public FrameType FrameType { get; set; }

        /// <summary>
        /// Gets the transaction ID to relate the grabbed image.
        /// </summary>
        /// <value>The transaction ID to relate the grabbed image.</value>
        public ushort TransactionID { get; protected set; }

        /// <summary>
        /// Gets the frame number.
        /// </summary>
        /// <value>The grame number.</value>
        public int FrameNr { get; protected set; }

        /// <summary>
        /// Gets the frame data.
        /// </summary>
        /// <value>The frame data.</value>
        public byte[] FrameData { get; protected set; }

        /// <summary>
        /// Gets the received data from till in microseconds.
        /// </summary>
        public long ReceiveTime { get; protected set; }

        /// <summary>
        /// Gets the number of segments which make up the frame
        /// </summary>
        public int SegmentCount { get; protected set; }

        /// <summary>
        /// Returns if the frame has a valid v6 header.
        /// </summary>
        /// <value>	<c>true</c> if this instance is multi content frame; otherwise, <c>false</c>.</value>
        public bool IsMultiContentFrame
        {
            get
            {
                // The first 3 bytes select the header family; the same indicator value is written
                // by ImageStreamHelper.
                uint contentHeaderIndicator = (uint)ByteArraySerializer.ReadIntX(FrameData, 3, 0);
                switch (contentHeaderIndicator)
                {
                    case 6219756u:
                        {
                            const int levelPos = 3;
                            int contentHeader = (int)ByteArraySerializer.ReadIntX(FrameData, 1, levelPos);
                            // The upper nibble of the fourth byte holds the hierarchy level, the
                            // lower one the header version; level 2 marks a multi-content frame.
                            int hierarchyLevel = (contentHeader & 0xf0) >> 4;
                            int headerVersion = (contentHeader & 0x0f);

                            if (hierarchyLevel == 2)
                            {
                                return true;
                            }

                            // Level 3 is the expected single-content level; any other value is
                            // logged but still read as single content.
                            if (hierarchyLevel != 3)
                            {
                                string errorString =
                                    $"Received an none v6 content frame with wrong header hierarchy, expected 3, received {hierarchyLevel}";
                                Log.Error(nameof(IsMultiContentFrame), errorString);
                            }

                            if (headerVersion != 1)
                            {
                                Log.Error(nameof(IsMultiContentFrame), "TCPMediaStream: wrong header version level");
                            }

                            break;
                        }
                    // This indicator is accepted silently as a single-content frame.
                    case 4292524762u:
                        break;
                    default:
                        // Unknown indicators are only logged and read as single content; the frame
                        // is not rejected here.
                        Log.Warn(nameof(IsMultiContentFrame), "Received an none v6 and none v5 content frame. Skip.");
                        break;
                }
                return false;
            }
        }
    }
}
