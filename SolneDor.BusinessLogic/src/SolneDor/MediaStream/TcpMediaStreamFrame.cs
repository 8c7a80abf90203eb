/*
 * Builds a single-segment frame from bytes received over TCP.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.MediaStream;

namespace SolneDor.MediaStream
{
    public class TcpMediaStreamFrame : MediaStreamFrame
    {
        /// <summary>
        /// The Constructor
        /// </summary>
        public TcpMediaStreamFrame(byte[] frameData, ushort transactionID, int frameNr, long receiveTime)
        {
            FrameData = frameData;
            TransactionID = transactionID;
            FrameNr = frameNr;
            ReceiveTime = receiveTime;
            // ReadIntX takes size, then offset: the timestamp is 8 bytes at offset 4 and the frame
            // type 4 bytes at offset 12, so FrameData needs at least 16 bytes.
            Timestamp = ByteArraySerializer.ReadIntX(FrameData, 8, 4);
            FrameType = (FrameType)ByteArraySerializer.ReadIntX(FrameData, 4, 12);
            SegmentCount = 1;
        }
    }
}
