/*
 * Wraps one complete TCP frame with its transaction ID, frame number and receive time. The
 * timestamp is read from 8 bytes at offset 4 of the payload and the frame type from 4 bytes at
 * offset 12. The segment count is always 1.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.MediaStream
{
    public class TcpMediaStreamFrame : MediaStreamFrame
    {
        public TcpMediaStreamFrame(byte[] frameData, ushort transactionID, int frameNr, long receiveTime)
        {
            FrameData = frameData;
            TransactionID = transactionID;
            FrameNr = frameNr;
            ReceiveTime = receiveTime;
            Timestamp = ByteArraySerializer.ReadIntX(FrameData, 8, 4);
            FrameType = (FrameType) ByteArraySerializer.ReadIntX(FrameData, 4, 12);
            SegmentCount = 1;
        }
    }
}
