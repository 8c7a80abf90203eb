using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// One frame sent to or returned by a transcoding channel (TranscodeFramesReq and -Rsp).
    /// MediaType holds the FrameType.
    /// </summary>
    public class TranscodingContentFrame
    {
        public byte[] FrameData;
        public int MediaType;
        public int Attributes;
        public long StartTimestamp;
        public long EndTimestamp;

        public TranscodingContentFrame()
        {
        }

        /// <summary>
        /// Takes a transcoded media frame; the frame ends where its duration ends.
        /// </summary>
        public TranscodingContentFrame(MediaFrame frame)
        {
            FrameData = frame.FrameData as byte[];
            MediaType = (int)frame.FrameType;
            Attributes = frame.Attributes;
            StartTimestamp = frame.TimeStamp;
            EndTimestamp = frame.TimeStamp + frame.Duration;
        }
    }
}
