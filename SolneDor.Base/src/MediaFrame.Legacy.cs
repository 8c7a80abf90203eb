/*
 * MediaFrame carries one media frame's payload together with its timestamp, size, codec, type and
 * error result. Every constructor chains into the four-argument one, which sets defaults and
 * points DataArray at FrameData when the type is a raw RGB, Y-plane or YUV byte array;
 * ChangeFrameData and IsReferenceByteArray redo that aliasing later. The payload may instead be
 * given as one or two ArraySegments, which take precedence in DataLength and in header building.
 * CreateAndAddMediaFrameHeader prepends a 16-byte header to the payload, and GetCopy makes a deep
 * copy. SafeOptimizedMediaFrame and LoadOptimizedMediaFrame store a frame as an XML metadata file
 * plus a raw data file and read it back.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using SolneDor.Base;

/// <summary>
/// Used to transfer frames
/// </summary>
[Serializable]
public struct MediaFrame
{
    #region Fields on Value out ...

    /// <summary>
    /// Value of the bitmap.
    /// </summary>
    public object FrameData;

    public long TimeStamp;

    /// <summary>
    /// Backing field for Duration; it stays -1 unless the duration constructor or the setter
    /// supplies a value.
    /// </summary>
    private long DurationProperty;
    /// <summary>
    /// Backing field for Attributes; it is 0 unless the duration constructor or the setter sets it.
    /// </summary>
    private int AttributesProperty;
    /// <summary>
    /// Backing field shared by Result and ResultNumber.
    /// </summary>
    private Error FrameError;
    private FrameType FrameTypeProperty;

    public bool Continue;
    public bool MediaFrameHeaderParsed;

    private bool LastFrameProperty;
    private bool IsPrivacyWarmupFrameProperty;
    #endregion


    //Video
    public int Height;
    public int Width;

    //Audio
    public short AudioBitrate; // Bitrate in kbit

    /// <summary>
    /// Holds the same array reference as FrameData for the three raw byte-array frame types, and
    /// null otherwise. It is refreshed only by the constructor, ChangeFrameData and
    /// IsReferenceByteArray, so assigning FrameData directly leaves it stale.
    /// </summary>
    public byte[] DataArray;
    public MediaCodec MediaCodec;
    public ushort TransactionID;
    public long ReceiveTime;
    public VsPrivacyMask PrivacyMask;



    /// <summary>
    /// When Count is above 0, these segments replace FrameData as the payload in DataLength and
    /// CreateAndAddMediaFrameHeader. The second segment counts only while the first is non-empty.
    /// </summary>
    public ArraySegment<byte> MediaFrameDataArraySegment;
    public ArraySegment<byte> MediaFrameDataArraySegment2;

    static Logger Log = LoggerFactory.GetLogger(typeof(MediaFrame));
    /// <summary>
    /// These are frames that carry only an error: a null payload, type undefined and timestamp 0.
    /// </summary>
    public static MediaFrame Invalid = new MediaFrame(new Error(ErrorCode.NoImage));
    public static MediaFrame CacheMiss = new MediaFrame(new Error(ErrorCode.ClientArchivecCacheMiss));

    #region creation and copy
    /// <summary>
    /// The chained constructor first sets Duration to -1 and Attributes to 0, and these lines then
    /// overwrite them.
    /// </summary>
    public MediaFrame(object frameData, long timeStamp, long duration, FrameType frameType, int attributes)
        : this(frameData, timeStamp, frameType, Error.OK)
    {
        DurationProperty = duration;
        AttributesProperty = attributes;
    }

    public MediaFrame(object frameData, long timeStamp, FrameType frameType, int width, int height)
        : this(frameData, timeStamp, frameType, Error.OK)
    {
        Width = width;
        Height = height;
    }

    public MediaFrame(object frameData, long timeStamp, FrameType frameType, Error error, ushort transactionID)
        : this(frameData, timeStamp, frameType, error)
    {
        TransactionID = transactionID;
    }

    /// <summary>
    /// All other constructors run this one first, so its defaults apply unless a caller overrides
    /// them afterwards.
    /// </summary>
    public MediaFrame(object frameData, long timeStamp, FrameType frameType, Error error)
    {
        MediaFrameHeaderParsed = false;
        // framedata und timestamp
        FrameData = frameData;
        TimeStamp = timeStamp;
        // Duration
        DurationProperty = -1;

        // Attribute
        AttributesProperty = 0;
        FrameTypeProperty = frameType;
        FrameError = error;
        Continue = false;
        LastFrameProperty = false;
        IsPrivacyWarmupFrameProperty = false;
        MediaCodec = MediaCodec.Undefined;
        AudioBitrate = 0;
        MediaFrameDataArraySegment = new ArraySegment<byte>();
        MediaFrameDataArraySegment2 = new ArraySegment<byte>();
        PrivacyMask = null;
        TransactionID = 0;
        // Width and Height stay -1 until a caller supplies them, for example through the
        // width/height constructor.
        Height = -1;
        Width = -1;
        FrameError = error;
        ReceiveTime = 0;
        // For raw byte-array types the cast needs a byte[] or null, and any other object throws
        // InvalidCastException. No copy is made, so DataArray and FrameData share one array.
        switch (frameType)
        {
            case FrameType.RGBByteArray:
            case FrameType.YPlaneByteArray:
            case FrameType.YUVByteArray:
                DataArray = (byte[])FrameData;
                break;
            default:
                DataArray = null;
                break;
        }
    }

    public MediaFrame(Error error)
        : this(null, 0, FrameType.undefined, error)
    { }
    #endregion

    #region Properties

    public MediaFrame(object frameData, long timeStamp, FrameType frameType, Error error, bool Continue, bool lastFrame)
        : this(frameData, timeStamp, frameType, error)
    {
        this.Continue = Continue;
        LastFrameProperty = lastFrame;
    }

    public bool LastFrame
    {
        get { return LastFrameProperty; }
        set { LastFrameProperty = value; }
    }

    public bool IsPrivacyWarmupFrame
    {
        get { return IsPrivacyWarmupFrameProperty; }
        set { IsPrivacyWarmupFrameProperty = value; }
    }

    /// <summary>
    /// Gets duration if VideoFrame is valid.
    /// </summary>
    public long Duration { get { return DurationProperty; } set { DurationProperty = value; } }

    public FrameType FrameType
    {
        get { return FrameTypeProperty; }
        set { FrameTypeProperty = value; }
    }
    public int Attributes { get { return AttributesProperty; } set { AttributesProperty = value; } }
    /// <summary>
    /// XmlSerializer skips Result. The error is instead written and read back as ResultNumber.
    /// </summary>
    [XmlIgnore]
    public Error Result { get { return FrameError; } set { FrameError = value; } }
    /// <summary>
    /// The number of Result, written by the XML serializer in its place, since an Error has no
    /// setter for its code. A frame without a result writes 0 (OK).
    /// </summary>
    public int ResultNumber { get { return FrameError != null ? FrameError.Number : 0; } set { FrameError = new Error(value); } }

    /// <summary>
    /// This reads back the file pair written by SafeOptimizedMediaFrame. Private fields come back
    /// only through the public setters, such as Duration, Attributes, FrameType and ResultNumber.
    /// </summary>
    public static MediaFrame LoadOptimizedMediaFrame(string fileName)
    {
        var ms = new MemoryStream(File.ReadAllBytes(fileName + "_optimzed.xml"));
        ms.Seek(0, SeekOrigin.Begin);
        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(MediaFrame));
        var outFrame = (MediaFrame)serializer.Deserialize(ms);
        // The XML held an empty payload, so the bytes come from the separate file.
        // IsReferenceByteArray then points DataArray at them again in place of the deserialized
        // empty array.
        outFrame.FrameData = File.ReadAllBytes(fileName + "_data.bin");
        outFrame.IsReferenceByteArray();
        return outFrame;
    }

    public static byte[] CreateMediaFrameHeader(MediaFrame mediaFrame)
    {
        // The header is always 16 bytes, and any field left unwritten keeps the zero that the new
        // array starts with.
        byte[] buffer = new byte[16]; // 3 + 1 + 2 + 2 + 1 + 1 + 2 (2 + 4) bytes
        int offset = 0;
        // The first four bytes are fixed values, three bytes and then one byte, and do not depend
        // on the frame.
        ByteArraySerializer.PutIntX(6219756, buffer, 3, ref offset);
        ByteArraySerializer.PutIntX(65, buffer, 1, ref offset); // 41
        ByteArraySerializer.PutIntX((short)mediaFrame.Width, buffer, 2, ref offset);
        ByteArraySerializer.PutIntX((short)mediaFrame.Height, buffer, 2, ref offset);
        // The codec value is cast to short but written into a single byte.
        ByteArraySerializer.PutIntX((short)mediaFrame.MediaCodec.Value, buffer, 1, ref offset);
        // Audio bitrate is divided with integer division; a bitrate of 128 is written as 16.
        ByteArraySerializer.PutIntX(mediaFrame.AudioBitrate / 8, buffer, 1, ref offset);
        offset = offset + 2; // 2 reserved bytes
        // The last four bytes hold the payload length in bytes, taken from DataLength, so segments
        // count when they are set.
        ByteArraySerializer.PutIntX(mediaFrame.DataLength, buffer, 4, ref offset);
        return buffer;
    }

    /// <summary>
    /// The frame is passed by ref because MediaFrame is a struct, and only the caller's variable
    /// sees the new FrameData. Calling this a second time would add a second header in front of the
    /// first.
    /// </summary>
    public static void CreateAndAddMediaFrameHeader(ref MediaFrame mediaFrame)
    {
        byte[] headerBuffer = CreateMediaFrameHeader(mediaFrame);
        // The new buffer is header plus payload. This requires FrameData to be a byte array
        // holding at least DataLength bytes. When segments are set, the copy reads from the
        // segment arrays at their offsets.
        byte[] dataBuffer = new byte[mediaFrame.DataLength + headerBuffer.Length];
        // With a 1000-byte payload the new buffer is 1016 bytes: the header at 0..15 and the
        // payload from 16.
        Buffer.BlockCopy(headerBuffer, 0, dataBuffer, 0, headerBuffer.Length);
        if (mediaFrame.MediaFrameDataArraySegment.Count > 0)
        {
            Buffer.BlockCopy(mediaFrame.MediaFrameDataArraySegment.Array, mediaFrame.MediaFrameDataArraySegment.Offset, dataBuffer, headerBuffer.Length, mediaFrame.MediaFrameDataArraySegment.Count);
            if (mediaFrame.MediaFrameDataArraySegment2.Count > 0)
            {
                Buffer.BlockCopy(mediaFrame.MediaFrameDataArraySegment2.Array, mediaFrame.MediaFrameDataArraySegment2.Offset, dataBuffer, headerBuffer.Length + mediaFrame.MediaFrameDataArraySegment.Count, mediaFrame.MediaFrameDataArraySegment2.Count);
            }
        }
        else
        {
            Buffer.BlockCopy(mediaFrame.FrameData as byte[], 0, dataBuffer, headerBuffer.Length, mediaFrame.DataLength);
        }
        // DataArray and both segments are left as they were, so DataLength still reports the
        // segment total while the first segment is non-empty.
        mediaFrame.FrameData = dataBuffer;
    }


    public int DataLength
    {
        get
        {
            // The segment total wins over FrameData. With segments of 100 and 20 bytes the result
            // is 120 whatever FrameData holds.
            if (MediaFrameDataArraySegment.Count > 0)
            {
                int dataLen = MediaFrameDataArraySegment.Count;
                if (MediaFrameDataArraySegment2.Count > 0)
                {
                    dataLen += MediaFrameDataArraySegment2.Count;
                }
                return dataLen;
            }
            byte[] dataArray = this.FrameData as byte[];
            // A payload that is not a byte array, such as a null FrameData, counts as length 0.
            if (dataArray == null)
            {
                return 0;
            }
            return dataArray.Length;
        }
    }

    /// <summary>
    /// Width, Height and the segments are not touched here. MediaCodec is set only for the three
    /// raw types and keeps its old value for every other type.
    /// </summary>
    public void ChangeFrameData(object newFrameData, FrameType newFrameType)
    {
        this.FrameData = newFrameData;
        this.FrameType = newFrameType;
        if (FrameType == FrameType.RGBByteArray
            || FrameType == FrameType.YPlaneByteArray
            || FrameType == FrameType.YUVByteArray
            )
        {
            this.DataArray = (byte[])FrameData;
            switch (FrameType)
            {
                case FrameType.RGBByteArray:
                    MediaCodec = MediaCodec.RGB24;
                    break;
                case FrameType.YPlaneByteArray:
                    MediaCodec = MediaCodec.YOnly;
                    break;
                case FrameType.YUVByteArray:
                    MediaCodec = MediaCodec.YUV;
                    break;
                default:
                    break;
            }
        }
        else
        {
            this.DataArray = null;
        }


    }



    #region Is ...

    /// <summary>
    /// Gets if the frame contains an image encoded in an compression format ( ex. JPEG, mpeg4).
    /// </summary>
    public bool IsCompressedImage
    {
        get
        {
            // MessageJpeg counts here but not in IsVideoFrame, and Bitmap counts in IsVideoFrame
            // but not here.
            if ((this.FrameTypeProperty == FrameType.GrandeyeJpeg
                        || this.FrameTypeProperty == FrameType.Jpeg
                        || this.FrameTypeProperty == FrameType.MessageJpeg
                        || this.FrameTypeProperty == FrameType.MobotixJpeg
                        || this.FrameTypeProperty == FrameType.Mpeg4BFrame
                        || this.FrameTypeProperty == FrameType.Mpeg4IFrame
                        || this.FrameTypeProperty == FrameType.Mpeg4PFrame
                        || this.FrameTypeProperty == FrameType.Mxpeg))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Gets if the frame contains an image.
    /// </summary>
    public bool IsVideoFrame
    {
        get
        {
            if ((this.FrameTypeProperty == FrameType.Bitmap
                        || this.FrameTypeProperty == FrameType.GrandeyeJpeg
                        || this.FrameTypeProperty == FrameType.Jpeg
                        || this.FrameTypeProperty == FrameType.MobotixJpeg
                        || this.FrameTypeProperty == FrameType.Mpeg4BFrame
                        || this.FrameTypeProperty == FrameType.Mpeg4IFrame
                        || this.FrameTypeProperty == FrameType.Mpeg4PFrame
                        || this.FrameTypeProperty == FrameType.Mxpeg))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Gets true, if the frame contains sound
    /// </summary>
    public bool IsAudioFrame
    {
        get
        {
            if (this.FrameTypeProperty == FrameType.Audio)
                return true;
            return false;
        }
    }


    public bool IsFullFrame
    {
        get
        {
            // B-frames, P-frames and SEI data are never full frames. Any other video type counts,
            // such as Jpeg, Mxpeg, Bitmap or an MPEG-4 I-frame.
            if (this.FrameTypeProperty == FrameType.Mpeg4BFrame
                || this.FrameTypeProperty == FrameType.Mpeg4PFrame
                || this.FrameTypeProperty == FrameType.Mpeg4Sei)
            {
                return false;
            }
            if (!IsVideoFrame)
            {
                return false;
            }
            return true;
        }
    }

    public bool IsUncompressedImage
    {
        get
        {
            if (this.FrameTypeProperty == FrameType.Bitmap)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Besides returning whether the type is a raw byte-array type, this call resets DataArray to
    /// FrameData or to null.
    /// </summary>
    public bool IsReferenceByteArray()
    {
        if (FrameType == FrameType.RGBByteArray
            || FrameType == FrameType.YPlaneByteArray
            || FrameType == FrameType.YUVByteArray
            )
        {
            DataArray = (byte[])FrameData;
            return true;
        }
        DataArray = null;
        return false;

    }

    /// <summary>
    /// Create the copy of the frame
    /// </summary>
    /// <returns></returns>
    public MediaFrame GetCopy()
    {
        // The copy starts from the error-only constructor, so ReceiveTime and IsPrivacyWarmupFrame
        // keep that constructor's defaults. The Error object itself is shared between the original
        // and the copy.
        MediaFrame copyFrame = new MediaFrame(this.FrameError);
        copyFrame.FrameType = this.FrameType;
        copyFrame.Height = this.Height;
        copyFrame.Width = this.Width;
        copyFrame.TimeStamp = this.TimeStamp;
        copyFrame.MediaCodec = this.MediaCodec;
        copyFrame.TransactionID = this.TransactionID;
        copyFrame.DurationProperty = this.Duration;
        copyFrame.AttributesProperty = this.AttributesProperty;
        copyFrame.Continue = this.Continue;
        copyFrame.MediaFrameHeaderParsed = this.MediaFrameHeaderParsed;
        copyFrame.LastFrameProperty = this.LastFrameProperty;
        copyFrame.AudioBitrate = this.AudioBitrate;
        if (this.PrivacyMask != null)
        {
            copyFrame.PrivacyMask = this.PrivacyMask.Copy;
        }
        if (this.FrameData != null)
        {
            switch (FrameType)
            {
                case FrameType.RGBByteArray:
                case FrameType.YPlaneByteArray:
                case FrameType.YUVByteArray:
                    {
                        // Raw types are copied from DataArray, not from FrameData, so the two must
                        // still point at the same array.
                        copyFrame.FrameData = new byte[this.DataArray.Length];
                        Array.Copy(this.DataArray, (byte[])copyFrame.FrameData, this.DataArray.Length);
                        copyFrame.IsReferenceByteArray();
                    }
                    break;
                default:
                    {
                        // A byte[] payload is cloned into a new array. Any other kind of payload
                        // leaves the copy's FrameData null, and the copy then gets no segments.
                        byte[] dataBytes = this.FrameData as byte[];
                        if (dataBytes != null)
                        {
                            copyFrame.FrameData = dataBytes.Clone();
                        }
                    }
                    break;
            }
        }
        if (copyFrame.FrameData != null)
        {
            // A default segment has offset 0 and count 0, so this detects one that was set. The
            // new segment keeps the old offset and count but indexes the copy's FrameData array,
            // whatever array the original segment used.
            if (this.MediaFrameDataArraySegment.Offset > 0 || this.MediaFrameDataArraySegment.Count > 0)
            {
                copyFrame.MediaFrameDataArraySegment = new ArraySegment<byte>(copyFrame.FrameData as byte[], MediaFrameDataArraySegment.Offset, MediaFrameDataArraySegment.Count);
            }
            if (this.MediaFrameDataArraySegment2.Offset > 0 || this.MediaFrameDataArraySegment2.Count > 0)
            {
                copyFrame.MediaFrameDataArraySegment2 = new ArraySegment<byte>(copyFrame.FrameData as byte[], MediaFrameDataArraySegment2.Offset, MediaFrameDataArraySegment2.Count);
            }
        }
        return copyFrame;
    }

    #endregion

    /// <summary>
    /// The method works on a copy, so emptying the payload for serialization leaves this frame
    /// unchanged. The payload must be a byte array for the cast below.
    /// </summary>
    public void SafeOptimizedMediaFrame(string name)
    {
        if (this.FrameData != null)
        {
            var copy = GetCopy();
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(MediaFrame));
            var data = (byte[])copy.FrameData;
            // The payload is emptied so that the XML holds only metadata. The raw bytes go to the
            // separate "_data.bin" file, which LoadOptimizedMediaFrame reads back.
            copy.DataArray = new byte[0];
            copy.FrameData = new byte[0];
            var ms = new MemoryStream();
            serializer.Serialize(ms, copy);
            File.WriteAllBytes(name + "_optimzed.xml", ms.ToArray());
            File.WriteAllBytes(name + "_data.bin", data);
        }
    }
    #endregion
}
