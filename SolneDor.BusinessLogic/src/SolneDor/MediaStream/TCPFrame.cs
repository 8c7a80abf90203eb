namespace SolneDor.MediaStream
{
    /// <summary>
    /// container for a frame
    /// </summary>
    public class TCPFrame
    {
        /// <summary>
        /// frame data
        /// </summary>
        public byte[] FrameData;

        /// <summary>
        /// key transaction ID
        /// </summary>
        public ushort TransactionID;


        /// <summary>
        /// number in the video server
        /// </summary>
        public int FrameNr;


        /// <summary>
        /// time the frame was receive
        /// </summary>
        public long ReceiveTime;

        /// <summary>
        /// create a frame struct
        /// </summary>
        /// <param name="frameData">framedata </param>
        /// <param name="transactionID"> transaction id</param>
        /// <param name="frameNr">frame number</param>
        /// <param name="receiveTime">the time the frame is received</param>
        public TCPFrame(byte[] frameData, ushort transactionID, int frameNr, long receiveTime)
        {
            // FrameData keeps the reference that is passed in, with no copy. ReceiveTime is 0 for
            // frames from the socket reader.
            FrameData = frameData;
            TransactionID = transactionID;
            FrameNr = frameNr;
            ReceiveTime = receiveTime;
        }
    }
}
