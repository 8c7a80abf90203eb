/*
 * Wraps one SolneDor media frame, or a slice of its byte payload, as an Ocularis media and
 * metadata frame. Load must run before any member reads the wrapped frame. Until Append first
 * runs, _skip and _size pick the slice that GetMediaData returns. After that, the slice and each
 * appended frame's data live in an internal stream that DataSize and GetMediaData use instead.
 * Times derive from the wrapped frame's timestamp, and SetNextTime lets the caller supply the
 * following frame's start, which then drives the stop and next times.
 */
using Ocularis;
using SolneDor.Base;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace CayugaAdapter
{
    [ComVisible(true)]
    class CayugaMediaFrameBase : IMediaFrame, IMetadataFrame
    {
        internal string _message { get; set; }
        private MediaFrame _frame;
        internal MemoryStream _allData = null;
        internal int _allDataSize = 0;
        internal int _skip = 0;
        internal int _size = 0;

        public int DataSize
        {
            get
            {
                // Before any Append the size comes from the wrapped frame's DataLength. Afterwards
                // it is the count of bytes written to the stream.
                if (_allData == null)
                    return _frame.DataLength;

                return _allDataSize;
            }
        }

        public byte[] GetMediaData()
        {
            if (_allData == null)
            {
                byte[] data = _frame.FrameData as byte[];

                // Returns a new array holding at most _size bytes starting _skip bytes in. For
                // example, skip 16 and size 320 return bytes 16 through 335.
                byte[] audioData = data.Skip(_skip).Take(_size).ToArray();

                return audioData;
            }

            byte[] buf = new byte[DataSize];

            _allData.Seek(0, SeekOrigin.Begin);
            _allData.Read(buf, 0, buf.Length);

            return buf;
        }

        public Ocularis.MediaCodec MediaCodec
        {
            get
            {
                // Any SolneDor codec not listed here maps to Unknown, which MediaType then treats
                // as metadata for non-audio frames.
                if (_frame.MediaCodec == SolneDor.Base.MediaCodec.H264)
                    return Ocularis.MediaCodec.H264;
                if (_frame.MediaCodec == SolneDor.Base.MediaCodec.H265)
                    return Ocularis.MediaCodec.H265;
                if (_frame.MediaCodec == SolneDor.Base.MediaCodec.MJPEG)
                    return Ocularis.MediaCodec.Mjpeg;
                if (_frame.MediaCodec == SolneDor.Base.MediaCodec.MPEG4)
                    return Ocularis.MediaCodec.Mpeg4;
                if (_frame.MediaCodec == SolneDor.Base.MediaCodec.MxPEG)
                    return Ocularis.MediaCodec.MxPeg;
                if (_frame.MediaCodec == SolneDor.Base.MediaCodec.H263)
                    return Ocularis.MediaCodec.H263;
                if (_frame.MediaCodec == SolneDor.Base.MediaCodec.G711µLaw)
                    return Ocularis.MediaCodec.G711uLaw;
                if (_frame.MediaCodec == SolneDor.Base.MediaCodec.G711aLaw)
                    return Ocularis.MediaCodec.G711aLaw;
                if (_frame.MediaCodec == SolneDor.Base.MediaCodec.G726)
                    return Ocularis.MediaCodec.G726;
                return Ocularis.MediaCodec.Unknown;
            }
        }

        public int MediaFrameID
        {
            get
            {
                return _frameID;
            }
        }

        private int _frameID = -1;
        internal void SetFrameID(int frameID)
        {
            _frameID = frameID;
        }
        internal void Load(MediaFrame obj)
        {
            _frame = obj;
        }

        public long GetStartTimeAsFileTime()
        {
            // TimeConversion turns the wrapped timestamp into a UTC DateTime, which is then
            // converted to a Windows file time.
            return TimeConversion.LongToDateTime(_frame.TimeStamp, TimeZoneInfo.Utc).ToFileTime();
        }

        public DateTime GetStartTime()
        {
            return TimeConversion.LongToDateTime(_frame.TimeStamp, TimeZoneInfo.Utc);
        }

        public DateTime GetStopTime()
        {
            // A next time of 0 means none was set, and DateTime.MinValue is returned instead.
            if (_nextTime != 0)
                return DateTime.FromFileTimeUtc(_nextTime);

            return DateTime.MinValue;
        }

        public long GetStopTimeAsFileTime()
        {
            // A known duration, anything but -1, is added to the timestamp directly. Without one,
            // G.711 audio gets 1000 times its byte count divided by 8000, so 320 bytes add 40.
            // Other audio adds a fixed 64, and any other frame type adds nothing.
            if (_frame.Duration != -1)
                return TimeConversion.LongToDateTime(_frame.TimeStamp + _frame.Duration, TimeZoneInfo.Utc).ToFileTime();
            else if (_frame.FrameType == FrameType.AudioData)
            {
                switch (_frame.MediaCodec)
                {
                    case var codec when codec == SolneDor.Base.MediaCodec.G711µLaw || codec == SolneDor.Base.MediaCodec.G711aLaw:
                        long duration = (1000 * (_allData == null ? _size : this.DataSize)) / (8000);
                        return TimeConversion.LongToDateTime(_frame.TimeStamp + duration, TimeZoneInfo.Utc).ToFileTime();
                    default:
                        return TimeConversion.LongToDateTime(_frame.TimeStamp + 64, TimeZoneInfo.Utc).ToFileTime();
                }
            }
            else
                return TimeConversion.LongToDateTime(_frame.TimeStamp, TimeZoneInfo.Utc).ToFileTime();
        }

        long _nextTime = 0;
        internal void SetNextTime(long nextTime)
        {
            _nextTime = nextTime;
        }

        public long GetNextTimeAsFileTime()
        {
            
            // Prefers the following frame's start given to SetNextTime. When none was set (0), it
            // falls back to this frame's own stop time.
            if (_nextTime != 0)
            {
                return _nextTime;
            }

            return GetStopTimeAsFileTime();

        }

        public bool KeyFrame { get; set; }

        public MediaType MediaType
        {
            get
            {
                // Audio is decided by frame type first. Other frames are video when their codec
                // maps to a known Ocularis codec, and metadata otherwise.
                if (_frame.FrameType == FrameType.AudioData)
                    return MediaType.Audio;
                if (MediaCodec != Ocularis.MediaCodec.Unknown)
                    return MediaType.Video;
                return MediaType.Metadata;
            }
        }

        public CayugaMediaFrameBase()
        {
            KeyFrame = false;
        }

        internal TimeSpan GetDuration()
        {
            // TimeSpan.MinValue signals that no next time has been set, so no duration can be
            // measured.
            if (_nextTime != 0)
                return DateTime.FromFileTimeUtc(_nextTime) - TimeConversion.LongToDateTimeUTC(_frame.TimeStamp);
            else
                return TimeSpan.MinValue;
        }

        internal void Append(CayugaMediaFrameBase frame)
        {
            //first insert ourself!
            if(_allData == null)
            {
                // On the first Append this frame's own slice is copied into the new stream ahead
                // of the appended data, keeping the bytes in order. For example, an own slice of
                // 160 bytes plus an appended 160 gives a DataSize of 320.
                _allData = new MemoryStream();
                byte[] data = _frame.FrameData as byte[];
                byte[] audioData = data.Skip(_skip).Take(_size).ToArray();
                _allData.Write(audioData, 0, audioData.Length);
                _allDataSize += audioData.Length;
            }
            byte[] newData = frame.GetMediaData();
            _allData.Write(newData, 0, newData.Length);
            _allDataSize += newData.Length;
        }

        public long GetUnixStartTime()
        {
            return 0;
        }

        public long GetUnixStopTime()
        {
            return 0;
        }

        public string GetMetaAsText()
        {
            // Writes the box as left, top, right, bottom, with right and bottom computed from
            // width and height. For example, X 10, Y 20, width 30 and height 40 give 10, 20, 40,
            // 60.
            return $"10:metadata: {_box.X}, {_box.Y}, {_box.X + _box.Width}, {_box.Y + _box.Height}, 1";
        }

        internal System.Drawing.RectangleF _box { get; set; }
    }
}
