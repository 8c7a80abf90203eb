/*
 * Builds the bytes of one outgoing frame: a 26-byte stream header, then a 20-byte content header,
 * then the frame's raw bytes. CreateImageStreamBytes calls the other two methods. It builds the
 * content header first so that its length can be added to the payload length written into the
 * stream header. Every field goes through ByteArraySerializer.PutIntX with an explicit byte count
 * and a shared offset that each call advances.
 */
using System;
using SolneDor.Base;

namespace SolneDor.MediaStream
{
    /// <summary>
    /// hepler to create image stream bytes (part of an frame)
    /// </summary>
    public class ImageStreamHelper
    {
        public static byte[] CreateContentFrameHeaderBytes(MediaFrame mediaFrame)
        {
            // Layout is 3 magic bytes, 1 header-info byte, 8 timestamp bytes, 4 format bytes and 4
            // length bytes, which fills exactly 20.
            byte[] buf = new byte[20];

            //magic
            int offset = 0;
            ByteArraySerializer.PutIntX(6219756, buf, 3, ref offset);

            //Signaturbytes nicht im Header enthalten (4)

            //Headerinfo (version | type)
            int headerinfo = 0x31;	//2.byte version, 4. byte: type => Framedata
            ByteArraySerializer.PutIntX(headerinfo, buf, 1, ref offset);

            //Timestamp
            if(!(mediaFrame.TimeStamp >= 1))
            {
                // A TimeStamp below 1, such as 0 or a negative value, counts as unset and is
                // replaced by the current local time.
                ByteArraySerializer.PutIntX(TimeConversion.DateTimeToLong(DateTime.Now), buf, 8, ref offset);
            }
            else
            {
                ByteArraySerializer.PutIntX(mediaFrame.TimeStamp, buf, 8, ref offset);
            }

            //format
            ByteArraySerializer.PutIntX((int)mediaFrame.FrameType, buf, 4, ref offset);

            //length
            byte[] b = mediaFrame.FrameData as byte[];

            // When FrameData is null or not a byte array, the length field is skipped and keeps
            // the zero the new array starts with.
            if(b != null)
            {
                ByteArraySerializer.PutIntX(b.Length, buf, 4, ref offset);
            }

            return buf;
        }

        public static byte[] CreateImageStreamHeaderBytes(int payloadLength, ulong sessionID, ushort transactionID, int frameNumber)
        {
            // The fields below take 3+1+8+2+4+4 = 22 bytes, so the last 4 of the 26 stay zero.
            byte[] buf = new byte[26];

            //magic
            int offset = 0;
            ByteArraySerializer.PutIntX(6219756, buf, 3, ref offset);

            //Protokoll Header (version | session)
            int headerinfo = 0x11;	//1. byte (ProtokollVersion), 4. byte: 0=session
            // The high nibble of 0x11 is 1, the protocol version the socket reader checks with
            // (byte & 0xF0) >> 4.
            ByteArraySerializer.PutIntX(headerinfo, buf, 1, ref offset);

            //SessionID
            ByteArraySerializer.PutIntX((long)sessionID, buf, 8, ref offset);

            //transaction id
            ByteArraySerializer.PutIntX(transactionID, buf, 2, ref offset);

            //Framenumber
            ByteArraySerializer.PutIntX(frameNumber, buf, 4, ref offset);

            //Length
            ByteArraySerializer.PutIntX(payloadLength, buf, 4, ref offset);

            return buf;
        }

        public static byte[] CreateImageStreamBytes(MediaFrame mediaFrame, ulong sessionID, ushort transactionID, int frameNumber)
        {
            //get "ContentHeader"
            byte[] contentframeHeaderBytes = CreateContentFrameHeaderBytes(mediaFrame);

            //payload
            byte[] payload = mediaFrame.FrameData as byte[];

            int payloadLength = 0;


            if(payload != null)
            {
                // The length counts the content header too. A 1000-byte frame gives 1020 here and
                // a 1046-byte result. An empty byte array still gives 20, so a header-only frame
                // is built.
                payloadLength = payload.Length + contentframeHeaderBytes.Length;
            }

            //Protokoll Header (senderID, hierarchy | sessionTransactionID, magic | Length)
            byte[] streamHeader = CreateImageStreamHeaderBytes(payloadLength, sessionID, transactionID, frameNumber);


            if(payloadLength > 0)
            {
                byte[] buf = new byte[payloadLength + streamHeader.Length];
                int bufPos = 0;
                // Header
                Buffer.BlockCopy(streamHeader, 0, buf, 0, streamHeader.Length);
                bufPos += streamHeader.Length;

                //ContentFrameHeader
                Buffer.BlockCopy(contentframeHeaderBytes, 0, buf, bufPos, contentframeHeaderBytes.Length);
                bufPos += contentframeHeaderBytes.Length;

                // Payload (as comes in mediaFrame)
                Buffer.BlockCopy((byte[])mediaFrame.FrameData, 0, buf, bufPos, mediaFrame.DataLength);

                return buf;
            }
            // Reached only when FrameData is not a byte array, since any byte array makes the
            // length at least 20.
            return null;

        }


    }

}
