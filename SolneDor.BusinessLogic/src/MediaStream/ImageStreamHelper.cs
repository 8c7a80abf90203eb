using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.MediaStream
{
    /// <summary>
    /// Class with methods to create a image stream header
    /// </summary>
    public static class ImageStreamHelper
    {
        /// <summary>
        /// Returns the content frame header bytes.
        /// </summary>
        /// <param name="mediaFrame">The media frame.</param>
        /// <returns>content frame header bytes</returns>
        public static byte[] CreateContentFrameHeaderBytes(MediaFrame mediaFrame)
        {
            // content header indicator + content level + class type + header version + time stamp + frame type + content frame length
            byte[] headerBytes = new byte[20];
            // Layout: 3 indicator bytes, 1 level/version byte, 8 timestamp bytes, 4 type bytes, 4
            // length bytes, 20 in all.
            var index = 0;

            // content header indicator ($VE^)
            ByteArraySerializer.PutIntX(6219756, headerBytes, 3, ref index);

            // content level + class type + header version ($01)
            ByteArraySerializer.PutIntX(49, headerBytes, 1, ref index);

            // time stamp
            if (mediaFrame.TimeStamp < 1)
            {
                // A timestamp below 1 counts as missing and the current local time is written
                // instead.
                ByteArraySerializer.PutIntX(TimeConversion.DateTimeToLong(DateTime.Now), headerBytes, 8, ref index);
            }
            else
            {
                ByteArraySerializer.PutIntX(mediaFrame.TimeStamp, headerBytes, 8, ref index);
            }

            // content type
            var frameType = (int)mediaFrame.FrameType;
            ByteArraySerializer.PutIntX(frameType, headerBytes, 4, ref index);

            // content length
            if (mediaFrame.FrameData is byte[] frameData)
            {
                // When the frame data is not a byte array the length field stays zero.
                ByteArraySerializer.PutIntX(frameData.Length, headerBytes, 4, ref index);
            }

            return headerBytes;
        }

        /// <summary>
        /// Returns the image stream header bytes.
        /// </summary>
        /// <param name="payloadLength">The payload length.</param>
        /// <param name="sessionID">The session ID.</param>
        /// <param name="transactionID">The transaction ID.</param>
        /// <param name="frameNumber">The frame number.</param>
        public static byte[] CreateImageStreamHeaderBytes(int payloadLength, UInt64 sessionID, UInt16 transactionID, int frameNumber)
        {
            // $VE^ + $11 + SessionID + TransactionID + FrameNumber + PayloadLength
            byte[] headerBytes = new byte[26];
            // Layout: 3 indicator, 1 version, 8 session, 2 transaction, 4 frame number, 4 payload
            // length, 26 bytes in all.
            var index = 0;
            ByteArraySerializer.PutIntX(6219756, headerBytes, 3, ref index);   //Version 17 => $VE^ $11
            ByteArraySerializer.PutIntX(17, headerBytes, 1, ref index);
            ByteArraySerializer.PutIntX((long)sessionID, headerBytes, 8, ref index);
            ByteArraySerializer.PutIntX((long)transactionID, headerBytes, 2, ref index);
            ByteArraySerializer.PutIntX(frameNumber, headerBytes, 4, ref index);
            ByteArraySerializer.PutIntX(payloadLength, headerBytes, 4, ref index);
            return headerBytes;
        }

        /// <summary>
        /// Returns the image stream bytes.
        /// </summary>
        /// <param name="mediaFrame">The media frame.</param>
        /// <param name="sessionID">The session ID.</param>
        /// <param name="transactionID">The transaction ID.</param>
        /// <param name="frameNumber">The frame number.</param>
        /// <returns>image stream</returns>
        public static byte[] CreateImageStreamBytes(MediaFrame mediaFrame, UInt64 sessionID, UInt16 transactionID, int frameNumber)
        {
            var contentFrameheaderBytes = CreateContentFrameHeaderBytes(mediaFrame);
            var headerLength = 0;
            var frameData = mediaFrame.FrameData as byte[];
            if (frameData != null)
            {
                // The payload length covers the 20-byte content header plus the frame data, e.g.
                // 1000 data bytes give 1020.
                headerLength = frameData.Length + contentFrameheaderBytes.Length;
            }

            var headerBytes = CreateImageStreamHeaderBytes(headerLength, sessionID, transactionID, frameNumber);
            // Without byte-array frame data no stream is built and null is returned.
            if (headerLength > 0)
            {
                var streamBytes = new byte[headerLength + headerBytes.Length];
                var position = 0;

                //Merge headers
                Buffer.BlockCopy(headerBytes, 0, streamBytes, 0, headerBytes.Length);
                position = position + headerBytes.Length;

                Buffer.BlockCopy(contentFrameheaderBytes, 0, streamBytes, position, contentFrameheaderBytes.Length);
                position = position + contentFrameheaderBytes.Length;

                //Copy content to the header
                Buffer.BlockCopy(mediaFrame.FrameData as byte[], 0, streamBytes, position, mediaFrame.DataLength);

                return streamBytes;
            }
            return null;
        }
    }
}
