using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace SolneDor.Base
{
    /// <summary>
    /// MediaFrame as sent between server and client via TCP.
    /// </summary>
    public struct MediaFrame
    {

        /// <value>
        /// Framedata
        /// </value>
        public object FrameData;
        /// <summary>
        /// Backing field for TimeStamp.
        /// </summary>
        private long _timeStamp;
        /// <value>
        /// Timestamp
        /// </value>
        public long TimeStamp { get => _timeStamp;
            set {
                // Explicit property version of auto-generated getter/setter to avoid 'property or indexer returns struct type by reference' warning
                _timeStamp = value;
            } }

        private bool _mediaFrameHeaderParsed;
        public bool MediaFrameHeaderParsed { get => _mediaFrameHeaderParsed;
            set {
                // Explicit property version of auto-generated getter/setter to avoid 'property or indexer returns struct type by reference' warning
                _mediaFrameHeaderParsed = value;
            } }


        private int _height;
        public int Height { get => _height;
            set {
                // Explicit property version of auto-generated getter/setter to avoid 'property or indexer returns struct type by reference' warning
                _height = value;
            } }
            

        private int _width;
        public int Width { get => _width;
            set {
                // Explicit property version of auto-generated getter/setter to avoid 'property or indexer returns struct type by reference' warning
                _width = value;
            } }

        private long _duration;

        private int _attributes;
        /// <value>
        /// MediaFrame Type (Jpeg, H264, MediaVS4, etc.)
        /// </value>
        private FrameType _frameType;

        /// <value>
        /// Video/Audio Encoding
        /// </value>
        public MediaCodec MediaCodec;

        /// <value>
        /// Internal Transaction ID at Server
        /// </value>
        public ushort TransactionID;

        private bool _continue;
        /// <value>
        /// Are there more Frames of this type, belonging to this MediaFrame
        /// </value>
        public bool Continue { get {
                // GOP and CACHED_FRAME frames always report Continue as true, whatever was set, so
                // setting it false has no effect for these types.
                if (this.FrameType == FrameType.GOP || this.FrameType == FrameType.CACHED_FRAME)
                    return true;

                return _continue; 
            }
            set { _continue = value; }
        }

        /// <value>
        /// This is the last frame of the stream
        /// </value>
        private bool _lastFrame;
        public bool LastFrame { get { return _lastFrame; } set { _lastFrame = value; } }

        /// <value>
        /// The initial client side timestamp we got to create this package.
        /// </value>
        public long ReceiveTime;

        /// <value>
        /// Is this frame a PreRoll frame.
        /// </value>
        public bool IsPreRoll;
        /// <value>
        /// For VMD and other it might be usefull to know which sequence a frame belongs to.
        /// One example for this is MEDIAVS5. A sequence contains an iFrame and all pFrames till the next iFrame.
        /// </value>
        [XmlIgnore]
        public Guid SequenceId;
        /// <value>
        /// A List containing the needed preRoll frames for the current MediaFrame.
        /// </value>
        public List<MediaFrame> Preroll;

        /// <value>
        /// PrivacyMask in special formats for AFM
        /// </value>
        public VsPrivacyMask PrivacyMask;

        private bool _isPrivacyWarmupFrame;
        public bool IsPrivacyWarmupFrame { get { return _isPrivacyWarmupFrame; } set { _isPrivacyWarmupFrame = value; } }

        /// <value>
        /// Normal byteArray for the Frame. All API Methods should use this animated sample.
        /// </value>
        public byte[] DataArray;

        /// <value>
        /// Some FrameTypes (MediaVS4 in particular) will not send their data in FrameData but in MediaFrameDataArrays. If those are set,
        /// only MediaFrameDataArray1 will be read in DataArray in FrameDone.
        /// </value>
        public ArraySegment<byte> MediaFrameDataArraySegment;
        public ArraySegment<byte> MediaFrameDataArraySegment2;

        private Error _result;

        [XmlIgnore]
        public Error Result
        {
            get
            {
                return _result;
            }
            set
            {
                // Explicit property version of auto-generated getter/setter to avoid 'property or indexer returns struct type by reference' warning
                _result = value;
            }
        }

        /// <summary>
        /// The number of <see cref="Result"/>, written by the XML serializer of SafeOptimizedMediaFrame
        /// in its place, since an Error has no setter for its code. A frame without a result writes 0 (OK).
        /// </summary>
        public int ResultNumber { get => Result != null ? Result.Number : 0; set => Result = new Error(value); }
        private int _audioSampleRate;
        public int AudioSampleRate { get => _audioSampleRate;
            set {
                // Explicit property version of auto-generated getter/setter to avoid 'property or indexer returns struct type by reference' warning
                _audioSampleRate = value;
            } }

        private short _audioBitrate;
        public short AudioBitrate { get => _audioBitrate;
            set {
                // Explicit property version of auto-generated getter/setter to avoid 'property or indexer returns struct type by reference' warning
                _audioBitrate = value;
                }
        }

        /// <summary>
        /// This is -1 unless the constructor that takes a duration was used, the value was
        /// copied in GetCopy, or it was set, as LoadOptimizedMediaFrame does from the XML.
        /// </summary>
        public long Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
            }
        }

        public static bool ResolutionAndCodecEqual(MediaFrame frame1, MediaFrame frame2)
        {
            // Compares width, height and codec only; frame type, timestamp and data are not
            // considered.
            return frame1.Resolution.EqualsOnlyResolution(frame2.Resolution) && frame1.MediaCodec == frame2.MediaCodec; 
        }

        public FrameType FrameType
        {
            get
            {
                return _frameType;
            }
            set
            {
                _frameType = value;
            }
        }

        public int Attributes
        {
            get
            {
                return _attributes;
            }
            set
            {
                _attributes = value;
            }
        }

        /// <summary>
        /// Add a new FrameType to the MediaFrame
        /// </summary>
        /// <param name="frameData">FrameDataObject</param>
        /// <param name="timeStamp">Timestamp</param>
        /// <param name="duration">Framelength</param>
        /// <param name="frameType">FrameType</param>
        /// <param name="attributes">Frame Attributes (not used)</param>
        public MediaFrame(object frameData, long timeStamp, long duration, FrameType frameType, int attributes)
            : this(frameData, timeStamp, frameType, Error.OK)
        {
            // Set after the chained constructor, which first resets duration to -1 and attributes
            // to 0.
            _duration = duration;
            _attributes = attributes;
        }

        /// <summary>
        /// Add a new Video FrameType to the MediaFrame
        /// </summary>
        /// <param name="frameData">FrameDataObject</param>
        /// <param name="timeStamp">Timestamp</param>
        /// <param name="frameType">FrameType</param>
        /// <param name="width"> width</param>
        /// <param name="height">height</param>
        public MediaFrame(object frameData, long timeStamp, FrameType frameType, int width, int height) 
            : this(frameData, timeStamp, frameType, Error.OK)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Add a new FrameType to the MediaFrame
        /// </summary>
        /// <param name="frameData">FrameDataObject</param>
        /// <param name="timeStamp">Timestamp</param>
        /// <param name="frameType">FrameType</param>
        /// <param name="error">ErrorCode</param>
        /// <param name="transactionID">internal transactionID</param>
        public MediaFrame(object frameData, long timeStamp, FrameType frameType, Error error, ushort transactionID )
            : this(frameData, timeStamp, frameType, error)
        {
            TransactionID = transactionID;
        }

        /// <summary>
        /// Add a new FrameType to the MediaFrame
        /// </summary>
        /// <param name="frameData">FrameDataObject</param>
        /// <param name="timeStamp">Timestamp</param>
        /// <param name="frameType">FrameType</param>
        /// <param name="error">ErrorCode</param>
        public MediaFrame(object frameData, long timeStamp, FrameType frameType, Error error)
        {
            // Every other constructor chains here, so these are the defaults for all frames: width
            // and height -1, audio sample rate -1, codec Undefined, and a new empty Preroll list.
            MediaFrameHeaderParsed = false;
            FrameData = frameData;
            TimeStamp = timeStamp;
            _duration = -1;
            _attributes = 0;
            _frameType = frameType;
            Result = error;
            _continue = false;
            _lastFrame = false;
            _isPrivacyWarmupFrame = false;
            MediaCodec = SolneDor.Base.MediaCodec.Undefined;
            AudioBitrate = 0;
            AudioSampleRate = -1;
            MediaFrameDataArraySegment = new ArraySegment<byte>();
            MediaFrameDataArraySegment2 = new ArraySegment<byte>();

            PrivacyMask = null;

            TransactionID = 0;
            Height = -1;
            Width = -1;
            // Result is assigned twice with the same value; the second assignment has no further
            // effect.
            Result = error;
            ReceiveTime = 0;
            SequenceId = Guid.Empty;

            IsPreRoll = false;
            Preroll = new List<MediaFrame>();

            // A raw-image frame type casts FrameData to byte[]; any other object there throws
            // InvalidCastException, while null passes.
            switch (frameType)
            {
                case FrameType.RGB_BYTE_ARRAY:
                case FrameType.Y_PLANE_BYTE_ARRAY:
                case FrameType.YUV_BYTE_ARRAY:
                    DataArray = (byte[])FrameData;
                    break;
                default:
                    DataArray = null;
                    break;
            }
        }

        /// <summary>
        /// These static fields are mutable and share one Preroll list, so any change made through
        /// them is seen by every user of Invalid or CacheMiss.
        /// </summary>
        public static MediaFrame Invalid = new MediaFrame(new Error(ErrorCode.NoImage));
        public static MediaFrame CacheMiss = new MediaFrame(new Error(ErrorCode.ClientArchivecCacheMiss));


        public MediaFrame(object frameData, long timeStamp, FrameType frameType)
            : this(frameData, timeStamp, frameType, Error.OK)
        {
        }

        public MediaFrame(object frameData, long timeStamp, FrameType frameType, Error error, bool continues)
            : this(frameData, timeStamp, frameType, error, continues, false)
        {
        }

        public MediaFrame(Error error)
            :
            this(null, 0, FrameType.UNDEFINED, error)
        {
            
        }


        /// <summary>
        /// Add a new FrameType to the MediaFrame
        /// </summary>
        /// <param name="frameData">FrameDataObject</param>
        /// <param name="timeStamp">Timestamp</param>
        /// <param name="frameType">FrameType</param>
        /// <param name="error">ErrorCode</param>
        /// <param name="continues">MediaFrame consists of more than one FrameType (i.e jpegs)</param>
        /// <param name="lastFrame">Last MediaFrame of a MetadataStream (i.e. VMD)</param>
        public MediaFrame(object frameData, long timeStamp, FrameType frameType, Error error, bool continues, bool lastFrame)
            : this(frameData, timeStamp, frameType, error)
        {
            Continue = continues;
            LastFrame = lastFrame;
        }


        /// <summary>
        /// Builds an empty pseudo frame with an empty byte array. JPEG is only a placeholder type
        /// and is replaced right after by LAST_FRAME_PSEUDO_FRAME or UNDEFINED.
        /// </summary>
        public MediaFrame(bool lastFrame)
            : this(new byte[] { }, 0, FrameType.JPEG, Error.OK)
        {
            if (lastFrame)
            {
                this.FrameType = FrameType.LAST_FRAME_PSEUDO_FRAME;
            }
            else
            {
                this.FrameType = FrameType.UNDEFINED;
            }

            Continue = false;
            LastFrame = lastFrame;
        }

        public void AddPrerollFrame(MediaFrame prerollFrame, bool isPreroll)
        {
            // The frame is a struct copy, so the flag is set only on the stored copy and the
            // caller's instance is unchanged.
            prerollFrame.IsPreRoll = isPreroll;
            Preroll.Add(prerollFrame);
        }

        public static byte[] CreateMediaFrameHeader(MediaFrame mediaFrame)
        {
            int offset;
            // Fixed 16-byte header: a 3-byte ID, a 1-byte version, 4 bytes of size or sample rate,
            // a 1-byte codec, a 1-byte audio bitrate in bytes, 2 bytes of padding, and a 4-byte
            // data length.
            byte[] mediaFrameHeader = new byte[16];
            offset = 0;

            // MediaFrame struct
            //  int  ID
            //  int  Version
            //  SizeA/Width
            //  SizeA/Height
            //  int  Codec
            //  int  Audio Bitrate
            //  int  Audio Samplerate
            //  int  DataLength
            //  WaveFormatEx WaveFormatEx

            ByteArraySerializer.PutIntX(0x5EE7EC, mediaFrameHeader, 3, ref offset); // Media frame ID
            ByteArraySerializer.PutIntX(65, mediaFrameHeader, 1, ref offset); // Header Version

            // Audio is detected by a non-zero AudioBitrate, not by frame type. The sample rate is
            // written as a full 4-byte value.
            if (mediaFrame.AudioBitrate != 0) // Placing audio sample rate instead of width and height, if it's an audio frame
                ByteArraySerializer.PutIntX(mediaFrame.AudioSampleRate, mediaFrameHeader, 4, ref offset);
            else
            {
                ByteArraySerializer.PutIntX((short)mediaFrame.Width, mediaFrameHeader, 2, ref offset);
                ByteArraySerializer.PutIntX((short)mediaFrame.Height, mediaFrameHeader, 2, ref offset);
            }

            // Only one byte is kept, so codec values above 255 would be truncated.
            ByteArraySerializer.PutIntX((short)mediaFrame.MediaCodec.Value, mediaFrameHeader, 1, ref offset);

            // Placing it in bytes
            ByteArraySerializer.PutIntX(mediaFrame.AudioBitrate / 8, mediaFrameHeader, 1, ref offset);

            offset += 2; // Padding: Audiobitrate is longer then 8 bit

            // DataLength counts both segments when they are set, and the appending method then
            // copies from those segments.
            ByteArraySerializer.PutIntX(mediaFrame.DataLength, mediaFrameHeader, 4, ref offset);
            return mediaFrameHeader;
        }

        /// <summary>
        /// Without segments, FrameData must be a byte[] of at least DataLength bytes, or the cast or copy throws. The
        /// old array is replaced, while DataArray and the segments still point at it.
        /// </summary>
        public static void CreateAndAddMediaFrameHeader(ref MediaFrame mediaFrame)
        {
            byte[] mediaFrameHeader = CreateMediaFrameHeader(mediaFrame);
            byte[] dataArray = new byte[mediaFrame.DataLength + mediaFrameHeader.Length];
            Buffer.BlockCopy(mediaFrameHeader, 0, dataArray, 0, mediaFrameHeader.Length);
            ArraySegment<byte> segment1 = mediaFrame.MediaFrameDataArraySegment;
            ArraySegment<byte> segment2 = mediaFrame.MediaFrameDataArraySegment2;
            if (segment1.Count > 0)
            {
                Buffer.BlockCopy(segment1.Array, segment1.Offset, dataArray, mediaFrameHeader.Length, segment1.Count);
                if (segment2.Count > 0)
                    Buffer.BlockCopy(segment2.Array, segment2.Offset, dataArray, mediaFrameHeader.Length + segment1.Count, segment2.Count);
            }
            else
                Buffer.BlockCopy((byte[])mediaFrame.FrameData, 0, dataArray, mediaFrameHeader.Length, mediaFrame.DataLength);
            mediaFrame.FrameData = dataArray;
        }

        public void ChangeFrameData(object newFrameData, FrameType newFrameType)
        {
            FrameData = newFrameData;
            FrameType = newFrameType;
            // Only raw-image types refresh DataArray and set the codec to match; other types clear
            // DataArray and leave MediaCodec unchanged.
            if (FrameType == FrameType.RGB_BYTE_ARRAY || FrameType == FrameType.Y_PLANE_BYTE_ARRAY || FrameType == FrameType.YUV_BYTE_ARRAY)
            {
                DataArray = (byte[])FrameData;
                switch (FrameType)
                {
                    case FrameType.RGB_BYTE_ARRAY:
                        MediaCodec = SolneDor.Base.MediaCodec.RGB24;
                        break;
                    case FrameType.Y_PLANE_BYTE_ARRAY:
                        MediaCodec = SolneDor.Base.MediaCodec.YOnly;
                        break;
                    case FrameType.YUV_BYTE_ARRAY:
                        MediaCodec = SolneDor.Base.MediaCodec.YUV;
                        break;
                }
            }
            else
                DataArray = null;
        }

        public int DataLength
        {
            get
            {
                // Segment length wins over FrameData. The second segment is only added when the
                // first is non-empty.
                if (MediaFrameDataArraySegment.Count > 0) // If only one DataArray is written, DataArraySegment2 will remain empty
                {
                    int length = MediaFrameDataArraySegment.Count;
                    if (MediaFrameDataArraySegment2.Count > 0)
                        length += MediaFrameDataArraySegment2.Count;
                    return length;
                }
                else
                {
                    byte[] frameData = FrameData as byte[];
                    return frameData != null ? frameData.Length : 0;
                }
            }
        }

        public bool IsCompressedImage
        {
            get
            {
                return FrameTypeEvaluator.IsCompressedImage(FrameType);
            }
        }

        public bool IsVideoFrame
        {
            get
            {
                return FrameTypeEvaluator.IsVideoFrame(FrameType);
            }
        }

        public bool IsAudioFrame
        {
            get
            {
                return FrameTypeEvaluator.IsAudioFrame(FrameType);
            }
        }

        public bool IsFullFrame
        {
            get
            {
                return FrameTypeEvaluator.IsFullFrame(FrameType);
            }
        }

        public bool IsUncompressedImage
        {
            get
            {
                return FrameTypeEvaluator.IsUncompressedImage(FrameType);
            }
        }

        public bool IsDirectForwarding
        {
            get
            {
                return FrameTypeEvaluator.IsDirectForwarding(FrameType);
            }
        }


        public long OldestTimestampIncludingPreroll
        {
            get
            {
                // With no preroll frames, a dummy frame carrying this frame's timestamp is the
                // fallback, so the result is never higher than TimeStamp. Only direct preroll
                // frames count, not their own nested preroll.
                return Preroll.DefaultIfEmpty(new MediaFrame(null, TimeStamp, FrameType.UNDEFINED, Error.OK)).Min(a => a.TimeStamp);
            }
        }

        [XmlIgnore]
        public CameraResolution Resolution
        {
            get
            {
                return new CameraResolution(Width, Height);
            }
        }

        // To speed up the thing we do not create new arrays, but make both variables referrence on the same thing
        public void ReferenceByteArray()
        {
            switch (FrameType)
            {
                case FrameType.RGB_BYTE_ARRAY:
                case FrameType.Y_PLANE_BYTE_ARRAY:
                case FrameType.YUV_BYTE_ARRAY:
                    DataArray = (byte[])FrameData;
                    break;
                default:
                    DataArray = null;
                    break;
            }
        }

        /// <summary>
        /// Reads the pair of files written by SafeOptimizedMediaFrame: the metadata from
        /// "&lt;name&gt;_optimzed.xml" and the payload from "&lt;name&gt;_data.bin".
        /// </summary>
        public static MediaFrame LoadOptimizedMediaFrame(string fileName)
        {
            var serializer = new XmlSerializer(typeof(MediaFrame));
            MediaFrame outFrame;
            using (var ms = new MemoryStream(File.ReadAllBytes(fileName + "_optimzed.xml")))
            {
                outFrame = (MediaFrame)serializer.Deserialize(ms);
            }
            outFrame.FrameData = File.ReadAllBytes(fileName + "_data.bin");
            outFrame.ReferenceByteArray();
            return outFrame;
        }

        public MediaFrame GetCopy()
        {
            // Preroll, SequenceId, IsPreRoll, ReceiveTime and IsPrivacyWarmupFrame are not copied;
            // the copy starts with an empty Preroll list, and FrameData stays null unless it is
            // copied below.
            MediaFrame mediaCopy = new MediaFrame(Result)
            {
                FrameType = FrameType,
                Height = Height,
                Width = Width,
                TimeStamp = TimeStamp,
                MediaCodec = MediaCodec,
                TransactionID = TransactionID,
                _duration = Duration,
                _attributes = Attributes,
                Continue = Continue,
                MediaFrameHeaderParsed = MediaFrameHeaderParsed,
                LastFrame = LastFrame,
                AudioBitrate = AudioBitrate,
                AudioSampleRate = AudioSampleRate,
                PrivacyMask = PrivacyMask != null ? PrivacyMask.CreateCopy() : null
            };
            if (FrameData != null)
            {
                switch (FrameType)
                {
                    case FrameType.RGB_BYTE_ARRAY:
                    case FrameType.Y_PLANE_BYTE_ARRAY:
                    case FrameType.YUV_BYTE_ARRAY:
                        // Copies from DataArray, not FrameData, so DataArray must be set and match
                        // FrameData, otherwise this throws or copies other bytes.
                        mediaCopy.FrameData = new byte[DataArray.Length];
                        Array.Copy(DataArray, (byte[])mediaCopy.FrameData, DataArray.Length);
                        mediaCopy.ReferenceByteArray();
                        break;
                    default:
                        byte[] bytes = FrameData as byte[];
                        if (bytes != null)
                        {
                            // Objects that are not byte arrays are left out, so such a copy
                            // carries null FrameData.
                            mediaCopy.FrameData = bytes.Clone();
                        }
                        break;
                }
            }

            if (mediaCopy.FrameData != null)
            {
                // The segments are rebuilt over the copied buffer using the same offset and count,
                // which assumes they pointed into FrameData. If FrameData is not a byte array the
                // cast throws.
                if (MediaFrameDataArraySegment.Offset > 0 || MediaFrameDataArraySegment.Count > 0)
                    mediaCopy.MediaFrameDataArraySegment = new ArraySegment<byte>((byte[])mediaCopy.FrameData, MediaFrameDataArraySegment.Offset, MediaFrameDataArraySegment.Count);
                if (MediaFrameDataArraySegment2.Offset > 0 || MediaFrameDataArraySegment2.Count > 0)
                    mediaCopy.MediaFrameDataArraySegment2 = new ArraySegment<byte>((byte[])mediaCopy.FrameData, MediaFrameDataArraySegment2.Offset, MediaFrameDataArraySegment2.Count);
            }
            return mediaCopy;
        }
        /// <summary>
        /// WARNING: DEVELOPMENT ONLY
        /// 
        /// This method will serialize the mediaframe as well as the frame data without
        /// producing a SerializationException.<para></para><para></para>
        /// If the XmlSerializer is required, this is the way to ensure, that 
        /// the system will not crash afterwards. 
        /// </summary>
        /// <param name="name"></param>
        public void SafeOptimizedMediaFrame(string name)
        {
            if (FrameData != null)
            {
                // The copy's buffer is moved out before serializing so the XML holds only
                // metadata; the bytes go to a separate binary file.
                var copy = this.GetCopy();
                var serial = new XmlSerializer(typeof(MediaFrame));
                var copyData = (byte[])copy.FrameData;

                copy.DataArray = Array.Empty<byte>();
                copy.FrameData = Array.Empty<byte>();
                

                MemoryStream stream = new MemoryStream();
                serial.Serialize(stream, copy);

                // Existing files with these names are overwritten.
                File.WriteAllBytes(name + "_optimzed.xml", stream.ToArray());
                File.WriteAllBytes(name + "_data.bin", copyData);

                stream.Close();
                stream.Dispose();
            }
        }
    }
}
