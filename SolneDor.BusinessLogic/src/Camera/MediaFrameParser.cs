/*
 * Decodes the binary headers of media frames in place, filling in codec, size, audio parameters
 * and array segments that point at the payload inside FrameData. ParseMediaFrameHeader is the
 * entry point and dispatches on frame type. High-priority video is checked for the 3-byte mark to
 * choose between the header parser and the plain JPEG parser, audio goes to the audio parser, a
 * GOP end gets a one-byte segment, and other video goes to the header parser. When the mark is
 * present, a 4-byte prefix (the mark plus a hierarchy byte) shifts every field offset by 4. The
 * JPEG size scanners read dimensions straight from the JPEG markers.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// Parser for DM media
    /// </summary>
    public static class MediaFrameParser
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MediaFrameParser));

        /// <summary>
        /// Compared against the integer read from the first 3 bytes of the frame to detect the
        /// 4-byte prefix.
        /// </summary>
        private const uint SolneDor6MediaFrameHeaderMark = 6219756;
        /// <summary>
        /// Width (2 bytes), height (2), codec byte and the rest of the fixed header take 8 bytes
        /// after the prefix, so the payload length field follows at startPos + 8.
        /// </summary>
        private const int SolneDor6MediaFrameBaseHeaderSize = 8;
        /// <summary>
        /// The hierarchy sits in the upper nibble of the fourth byte. For example, 0x4A gives (0x4A
        /// &amp; 0xF0) &gt;&gt; 4 = 4, which matches the expected value.
        /// </summary>
        private const uint HeaderHierarchyMask = 0xF0;
        private const int HeaderHierarchyBitOffset = 4;
        private const uint ExpectedHeaderHierarchy = 4;

        public static bool ParseMediaFrameHeader(ref MediaFrame mediaFrame, string cameraName = "")
        {
            // Once a frame is marked as parsed, repeat calls return true without touching its data
            // again.
            if (mediaFrame.MediaFrameHeaderParsed)
                return true;

            // Container frames built from several frames have no header of their own to parse.
            if (mediaFrame.FrameType == FrameType.MediaGopAndFramesAndPreRolls)
                return true;

            bool result = true;

            try
            {
                // VideoFrame
                if (mediaFrame.FrameType == FrameType.VideoBaseHighPriority)
                {
                    // Build 4270+ send the header at a diffrent position
                    // If MediaFrameHeader is used the SolneDor6MediaFrameHeaderStartCode is at byte 0
                    if (CheckForSolneDor6MediaFrameHeader(ref mediaFrame))
                    {
                        // This is the only branch where a false from ParseVideoFrameData ends the
                        // method early. It skips the parsed flag at the end, so a later call
                        // parses the frame again.
                        bool successful = ParseVideoFrameData(ref mediaFrame, cameraName);
                        if (!successful)
                            return false;
                    }
                    else
                    {
                        ParseSolneDor5JpegVideoFrameData(ref mediaFrame);
                    }
                }
                // AudioFrame
                else if (mediaFrame.FrameType == FrameType.AudioBase)
                {
                    ParseAudioFrameData(ref mediaFrame);
                }
                else if (mediaFrame.FrameType == FrameType.MediaGopEnd)
                {
                    // The segment covers only byte 0. If FrameData is not a byte array the throw
                    // lands in the catch below, and the method returns false.
                    mediaFrame.MediaFrameDataArraySegment = new ArraySegment<byte>(mediaFrame.FrameData as byte[] ?? throw new InvalidOperationException(), 0, 1);
                }
                else if (mediaFrame.IsVideoFrame)
                {
                    // The return value is not used here, so this path reports true unless an
                    // exception is thrown.
                    ParseVideoFrameData(ref mediaFrame, cameraName);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any parser end up here and become a false result; the parsed
                // flag is still set below.
                Log.Warn("ParseMediaFrameHeader", "Exception parsing the Media Frame Header. Exception: " + ex);
                result = false;
            }

            // Set after both success and exception, so a frame that failed with an exception is
            // not parsed again.
            mediaFrame.MediaFrameHeaderParsed = true;
            return result;
        }

        /// <summary>
        /// Returns true when FrameData is not a byte array, including null. Such frames then go to
        /// ParseVideoFrameData, which returns early on null data.
        /// </summary>
        public static bool CheckForSolneDor6MediaFrameHeader(ref MediaFrame newMediaFrame)
        {
            // Exit if data is a Image
            byte[] frameData = newMediaFrame.FrameData as byte[];
            if (frameData == null)
                return true;

            uint mark = (uint) ByteArraySerializer.ReadIntX(frameData, 3, 0);
            if (mark == SolneDor6MediaFrameHeaderMark)
                return true;

            return false;
        }

        /// <summary>
        /// Audio header layout after the optional prefix: sample rate (4 bytes) at startPos, codec
        /// byte at +4, bits per sample at +5, payload length (4 bytes) at +8 and the payload from
        /// +12. Exceptions are logged here and not rethrown.
        /// </summary>
        private static void ParseAudioFrameData(ref MediaFrame newMediaFrame)
        {
            int arraySize = 0;
            short bitrate = 0;
            int sampleRate = 0;
            try
            {
                byte[] frameData = newMediaFrame.FrameData as byte[];

                int startPos = 0;
                int offset = 0;
                // The ref offset moves forward by 3 and then by 1, so the hierarchy is read from
                // byte 3.
                uint mark = (uint)ByteArraySerializer.ReadIntX(frameData, 3, ref offset);
                uint hierachy = (uint)ByteArraySerializer.ReadIntX(frameData, 1, ref offset);
                uint modType = (hierachy & HeaderHierarchyMask) >> HeaderHierarchyBitOffset;

                if (mark == SolneDor6MediaFrameHeaderMark)
                {
                    startPos = 4;

                    // A wrong hierarchy is only logged; parsing continues with the 4-byte offset.
                    if (modType != ExpectedHeaderHierarchy)
                        Log.Error("ParseAudioFrameData", "Header hierachy wrong, expected 4 but parsed " + hierachy);
                }

                // AudioCodecType
                byte[] codecTypeArr = new byte[2];
                if (frameData != null)
                {
                    // The byte goes into the low half of a 2-byte array with a zero high half. On
                    // a little-endian machine BitConverter then yields the byte value, 0 to 255.
                    codecTypeArr[0] = frameData[4 + startPos];
                    short audioCodecType = BitConverter.ToInt16(codecTypeArr, 0);

                    // BitsPerSample
                    byte[] bitPerSample = new byte[2];
                    bitPerSample[0] = frameData[5 + startPos];
                    // The byte is multiplied by 8, so 16 gives 128. A zero is replaced by the
                    // codec's default in the switch below.
                    bitrate = (short)(BitConverter.ToInt16(bitPerSample, 0) * 8);

                    // Samplingrate
                    sampleRate = ByteArraySerializer.ReadInt4(frameData, startPos);
                    // A zero sample rate falls back to 8000.
                    if (sampleRate == 0)
                        sampleRate = 8000;

                    arraySize = ByteArraySerializer.ReadInt4(frameData, 8 + startPos);
                    // The ArraySegment constructor throws when the length runs past the buffer.
                    // The catch below then logs arraySize as read.
                    newMediaFrame.MediaFrameDataArraySegment = new ArraySegment<byte>(frameData, 12 + startPos, arraySize);

                    switch (audioCodecType)
                    {
                        case 0:
                            newMediaFrame.MediaCodec = MediaCodec.Unknown;
                            bitrate = CheckBitrate(bitrate, 32);
                            break;
                        case 1:
                            newMediaFrame.MediaCodec = MediaCodec.G711µLaw;
                            bitrate = CheckBitrate(bitrate, 64);
                            break;
                        case 2:
                            newMediaFrame.MediaCodec = MediaCodec.G726;
                            bitrate = CheckBitrate(bitrate, 32);
                            break;
                        case 3:
                            newMediaFrame.MediaCodec = MediaCodec.AAC;
                            bitrate = CheckBitrate(bitrate, 128);
                            break;
                        case 4:
                            newMediaFrame.MediaCodec = MediaCodec.PCM;
                            bitrate = CheckBitrate(bitrate, 128);
                            break;
                        case 9:
                            newMediaFrame.MediaCodec = MediaCodec.G711aLaw;
                            bitrate = CheckBitrate(bitrate, 64);
                            break;
                        default:
                            // Unknown codec numbers keep the bitrate as read, including 0, because
                            // CheckBitrate is not called for them.
                            newMediaFrame.MediaCodec = MediaCodec.Unknown;
                            break;
                    }
                }

                // When FrameData is not a byte array, both values stay 0.
                newMediaFrame.AudioBitrate = bitrate;
                newMediaFrame.AudioSampleRate = sampleRate;
            }
            catch (Exception e)
            {
                Log.Error("ParseAudioFrameData", "FrameSize:" + arraySize + " Exception: " + e.Message + e.StackTrace);
            }
        }

        /// <summary>
        /// Replaces only a zero bitrate with the default; any other value, negative included, is
        /// returned as is.
        /// </summary>
        private static short CheckBitrate(short bitrate, short defaultBitrate)
        {
            if (bitrate == 0)
                return defaultBitrate;

            return bitrate;
        }

        /// <summary>
        /// Parse the Mediaframe header
        /// </summary>
        /// <param name="newMediaFrame">MediaFrame</param>
        /// <param name="cameraName"></param>
        /// <returns></returns>
        private static bool ParseVideoFrameData(ref MediaFrame newMediaFrame, string cameraName)
        {
            // A last frame that is not video carries nothing to parse and counts as success.
            if (newMediaFrame.LastFrame && !newMediaFrame.IsVideoFrame)
                return true;

            if (newMediaFrame.FrameData == null)
                return true;

            // Exit if data is a Image
            byte[] frameData = newMediaFrame.FrameData as byte[];
            // When FrameData is not a byte array the header block is skipped, but the MJPEG check
            // below still runs on the frame's existing codec and segment.
            if (frameData != null)
            {
                int arraySize = frameData.Length;

                // Seetecheader Gr#ße ohne Slice (dh. nur MF_SIZE_V30)
                // -> es existieren maximal 2 Slice
                int startPos = 0;
                int offset = 0;
                uint mark = (uint)ByteArraySerializer.ReadIntX(frameData, 3, ref offset);
                uint hierachy = (uint)ByteArraySerializer.ReadIntX(frameData, 1, ref offset);
                uint modType = (hierachy & HeaderHierarchyMask) >> HeaderHierarchyBitOffset;

                if (mark == SolneDor6MediaFrameHeaderMark)
                {
                    startPos = 4;

                    if (modType != ExpectedHeaderHierarchy)
                        Log.Error("ParseVideoFrameData", "Header hierachy wrong, expected 4 but parsed " + hierachy);
                }

                // videoCodecType holt bitwise nur das erste Byte (siehe MF_VIDEOCODECTYPE_MASK)
                byte[] decTypeArr = new byte[2];
                // Only one byte holds the codec; it is widened through the same zero-padded 2-byte
                // trick as in the audio parser.
                decTypeArr[0] = frameData[4 + startPos];
                short videoCodecType = BitConverter.ToInt16(decTypeArr, 0);

                switch (videoCodecType)
                {
                    // A codec of 0 or any number not listed becomes Unknown, which returns true
                    // below without setting size or segments.
                    case 0:
                        newMediaFrame.MediaCodec = MediaCodec.Unknown;
                        break;
                    case 5:
                        newMediaFrame.MediaCodec = MediaCodec.MPEG4;
                        break;
                    case 6:
                        newMediaFrame.MediaCodec = MediaCodec.H264;
                        break;
                    case 7:
                        newMediaFrame.MediaCodec = MediaCodec.H263;
                        break;
                    case 8:
                        newMediaFrame.MediaCodec = MediaCodec.H263VCS;
                        break;
                    case 10:
                        newMediaFrame.MediaCodec = MediaCodec.MJPEG;
                        break;
                    case 11:
                        newMediaFrame.MediaCodec = MediaCodec.MxPEG;
                        break;
                    case 20:
                        newMediaFrame.MediaCodec = MediaCodec.H265;
                        break;
                    default:
                        newMediaFrame.MediaCodec = MediaCodec.Unknown;
                        break;
                }

                // Im Unknown Fall machen wir OHNE Bildinfo weiter
                // WICHTIG: Diese If Abfrage MUSS vor ScaleData laufen!
                if (newMediaFrame.MediaCodec == MediaCodec.Unknown ||
                    newMediaFrame.MediaCodec == MediaCodec.Undefined)
                    return true;

                short width = ByteArraySerializer.ReadInt2(frameData, startPos);
                short height = ByteArraySerializer.ReadInt2(frameData, 2 + startPos);

                // H# Korrektur Hacki Hack Hack
                if (newMediaFrame.MediaCodec == MediaCodec.H263VCS && height == 292)
                    height = 288;

                // Es wird immer davon ausgegangen, dass width % 4 == 0 ist
                //Tritt dieser Fall jedoch dennoch auf, so sorgen wir für gerade Teilbarkeit
                if (width % 4 != 0)
                {
                    // The remainder is added to the width. For example, 642 has remainder 2 and
                    // becomes 644.
                    short multiplyValue = (short)(width % 4);
                    width += multiplyValue;

                    Log.Debug("ParseVideoFrameData", "Image width can not be divided by 4. It was adjusted to " + width);
                }

                newMediaFrame.Width = width;
                newMediaFrame.Height = height;

                // The values are stored before this check, so on false the frame keeps the invalid
                // size.
                if (width <= 0 || height <= 0)
                {
                    Log.Error("ParseVideoFrameData", "Invalid image resolution: " + width + ", " + height);
                    return false;
                }

                int pos = startPos + SolneDor6MediaFrameBaseHeaderSize;

                // frameSize der Original-Datei aus einem Buffer lesen
                // gibt nur ab Build >= 3880 vollständige Daten-Frames ab jeder
                //  0 = frameSize
                //  4 = sliceSize1
                //  8 = sliceSize2
                int dataLength = ByteArraySerializer.ReadInt4(frameData, pos);
                pos += 4;
                int offset1 = pos;

                // Testlog GrößenParser

                Log.Debug("ParseVideoFrameData", "dataLength: " + dataLength);

                pos += dataLength;
                int dataLength2 = 0;
                int offset2 = 0;
                // A second slice exists only when bytes remain. Its length is read at pos and its
                // data follows 4 bytes later, and the end of that slice must land exactly on the
                // buffer length or an error is logged.
                if (pos < arraySize)
                {
                    dataLength2 = ByteArraySerializer.ReadInt4(frameData, pos);
                    pos += 4;
                    offset2 = pos;

                    // Testlog GrößenParser
                    Log.Debug("ParseVideoFrameData", "dataLength2: " + dataLength2);

                    pos += dataLength2;
                    if (pos != arraySize)
                        Log.Error("ParseVideoFrameData", "Error reconstructing Frame");
                }

                // The ArraySegment constructor throws when the first slice runs past the buffer;
                // that exception is caught in ParseMediaFrameHeader.
                newMediaFrame.MediaFrameDataArraySegment = new ArraySegment<byte>(frameData, offset1, dataLength);

                // The second segment is assigned only for a positive length, so otherwise the
                // frame's earlier value is left as it was.
                if (dataLength2 > 0)
                    newMediaFrame.MediaFrameDataArraySegment2 = new ArraySegment<byte>(frameData, offset2, dataLength2);
            }
            // For MJPEG, the size read from the JPEG markers takes precedence over the header
            // size.
            if (newMediaFrame.MediaCodec == MediaCodec.MJPEG)
            {
                short width = 0;
                short height = 0;

                // The scan starts at the segment's offset but may run to the end of the underlying
                // array. If the data there does not start with FF D8, width and height stay 0 and
                // the check below returns false.
                GetSizeFromJpeg(newMediaFrame.MediaFrameDataArraySegment.Array, newMediaFrame.MediaFrameDataArraySegment.Offset, ref width, ref height);

                if (height <= 0 || width <= 0 || height > 8192 || width > 8192)
                {
                    Log.Info("ParseVideoFrameData", "JPEG Size corrupt. DM Size: " + newMediaFrame.Width + " x " + newMediaFrame.Height + " JPEG size: " + width + " x " + height + " Camera: " + cameraName);
                    return false;
                }

                // Beim JPEG korrigieren wir die Gr#ße
                if ((height != newMediaFrame.Height) || (width != newMediaFrame.Width))
                {
                    Log.Info("ParseVideoFrameData", "DM Video Size and JPEG Size differ. DM Size: " + newMediaFrame.Width + " x " + newMediaFrame.Height + " JPEG size: " + width + " x " + height + " Camera: " + cameraName);
                    newMediaFrame.Height = height;
                    newMediaFrame.Width = width;
                }

                if ((newMediaFrame.Width > 8192) || (newMediaFrame.Height > 8192))
                {
                    Log.Info("ParseVideoFrameData", "Drop corrupt JPEG Frame with : " + newMediaFrame.Width + " x " + newMediaFrame.Height + " Camera: " + cameraName);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Handles frames with no prefixed header by treating the whole buffer as one JPEG. The
        /// segment spans the full buffer.
        /// </summary>
        private static void ParseSolneDor5JpegVideoFrameData(ref MediaFrame newMediaFrame)
        {
            // Exit if data is a Image
            var frameData = newMediaFrame.FrameData as byte[];
            if (frameData != null)
            {
                int arraySize = frameData.Length;
                newMediaFrame.MediaCodec = MediaCodec.MJPEG;

                // These defaults survive only when the buffer does not start with FF D8. In that
                // case GetSizeFromJpeg returns -1 before resetting them.
                short width = 640;
                short height = 480;
                GetSizeFromJpeg(frameData, ref width, ref height);

                newMediaFrame.Width = width;
                newMediaFrame.Height = height;

                // A JPEG that starts with FF D8 but has no 0xC0 marker leaves 0 x 0. That is
                // logged, and no segment is set.
                if (width <= 0 || height <= 0)
                {
                    Log.Error("ParseVideoFrameData", "Invalid image resolution: " + width + ", " + height);
                    return;
                }

                var pos = 0;
                newMediaFrame.MediaFrameDataArraySegment = new ArraySegment<byte>(frameData, pos, arraySize);
            }
        }

        /// <summary>
        /// Reads a big-endian 16-bit value; for example, bytes 0x01, 0xE0 give 480.
        /// </summary>
        private static int GetInt2(byte[] b, int offset)
        {
            byte b1 = b[offset];
            byte b2 = b[offset + 1];
            int largeInt = b1 * 256 + b2;
            return largeInt;
        }

        /// <summary>
        /// Returns -1 when the data does not start with FF D8, leaving width and height untouched.
        /// Returns 0 when a 0xC0 marker was found and the size read from it. Returns -2 with width
        /// and height zeroed when the scan ends without one.
        /// </summary>
        public static int GetSizeFromJpeg(byte[] jpg, ref short width, ref short height)
        {
            if (jpg == null || jpg.Length < 2 || jpg[0] != 0xff || jpg[1] != 0xd8)
                return -1;

            int pos = 2;
            width = 0;
            height = 0;

            // Each segment is FF, a marker byte and a big-endian length that counts its own 2
            // bytes, so the next marker is at pos + 2 + length. For example, FF E0 00 10 at pos 2
            // moves pos to 20.
            while (pos + 3 < jpg.Length)
            {
                // Stops at the first byte that is not FF, where no further marker is expected.
                if (jpg[pos] != 0xff)
                    break;

                // Only 0xC0 is matched; any other marker is skipped as an ordinary segment.
                if (jpg[pos + 1] == 0xc0)
                {
                    // The size needs bytes up to pos + 8: length (2) and precision (1) come first,
                    // then height at +5 and width at +7.
                    if (pos + 8 >= jpg.Length)
                        break;

                    height = (short)GetInt2(jpg, pos + 5);
                    width = (short)GetInt2(jpg, pos + 7);
                    return 0;
                }
                else
                {
                    int segmentLength = GetInt2(jpg, pos + 2);
                    pos += segmentLength + 2;
                }
            }
            return -2;
        }

        /// <summary>
        /// Same marker walk as the public overload, but it starts at an offset into a larger buffer
        /// and reports nothing back. When the data does not start with FF D8, width and height are
        /// left unchanged; when no 0xC0 marker is found they end as 0.
        /// </summary>
        private static void GetSizeFromJpeg(byte[] jpg, int offset, ref short width, ref short height)
        {
            if (jpg == null || offset < 0 || offset + 1 >= jpg.Length)
                return;

            if (jpg[offset] != 0xff || jpg[offset + 1] != 0xd8)
                return;

            int pos = offset + 2;
            width = 0;
            height = 0;

            while (pos + 3 < jpg.Length)
            {
                if (jpg[pos] != 0xff)
                    break;

                // Found the size!
                if (jpg[pos + 1] == 0xc0)
                {
                    if (pos + 8 >= jpg.Length)
                        return;

                    height = (short)GetInt2(jpg, pos + 5);
                    width = (short)GetInt2(jpg, pos + 7);
                    return;
                }
                // Skip segment
                int segmentLength = GetInt2(jpg, pos + 2);
                pos += segmentLength + 2;
            }
        }
    }
}
