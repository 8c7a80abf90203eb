/*
 * Concatenates the payloads of several frames into one composite media frame. Compose is called
 * once per source frame, in order, and then EndCompose or EndComposeNoNext sets the stop and next
 * times. The codec and start time come from the first composed frame. The gap between the first
 * two frames' start times serves as the frame length for the stop time.
 */
using Ocularis;
using System;
using System.IO;

namespace CayugaAdapter
{
    class CayugaMediaFrame : IMediaFrame
    {
        internal MemoryStream _allData = new MemoryStream();
        internal int _size = 0;
        internal int _frameCount = 0;
        internal long _previousStartTime = 0;
        internal long _startTime = 0;
        internal long _endTime = 0;
        internal long _nextTime = 0;
        internal long _frameSpace = 0;
        internal void Compose(IMediaFrame frame)
        {
            byte[] newData = frame.GetMediaData();
            _allData.Write(newData, 0, newData.Length);
            _size += newData.Length;
            // On the second call the count is still 1 and _previousStartTime holds the first
            // frame's start, so the gap is measured there. With a single frame the spacing stays
            // 0.
            if (_frameCount == 1)
            {
                _frameSpace = frame.GetStartTimeAsFileTime() - _previousStartTime;
            }
            _previousStartTime = frame.GetStartTimeAsFileTime();
            if (_frameCount == 0)
            {
                MediaCodec = frame.MediaCodec;
                _startTime = _previousStartTime;
            }
            _frameCount++;
        } 

        internal void EndCompose(long nextFrameTimeAsFileTime)
        {
            _nextTime = nextFrameTimeAsFileTime;
            // The stop time is the last frame's start plus the measured spacing, capped at the
            // next frame's start. For example, last start 1000, spacing 400 and next 1300 give
            // 1300.
            _endTime = Math.Min(_previousStartTime + _frameSpace, _nextTime);

            bool bIsIFrameContainingCamera =
                   MediaCodec == MediaCodec.Mpeg4
                || MediaCodec == MediaCodec.Mjpeg
                || MediaCodec == MediaCodec.MxPeg;
            //for cameras that provide only one i-frame overall
            bool bIsCameraWithOnlyOneIFrame = (MediaCodec == MediaCodec.Mjpeg || MediaCodec == MediaCodec.Mpeg4 || MediaCodec == MediaCodec.MxPeg ||
                                               MediaCodec == MediaCodec.H264 || MediaCodec == MediaCodec.H265)
                                              && _frameCount == 1;

            // For these codecs, or a lone H.264 or H.265 frame, the composite lasts until the next
            // frame starts and the spacing estimate is ignored.
            if (bIsIFrameContainingCamera || bIsCameraWithOnlyOneIFrame )
            {
                _endTime = _nextTime;
            }
        }

        internal void EndComposeNoNext(long timestamp)
        {
            // A timestamp of -1 with nothing composed yet gives stop time 0 and next time -1. Any
            // other input ignores the timestamp: the current UTC file time becomes the next time
            // and caps the stop time.
            if (timestamp == -1 && _previousStartTime == 0)
            {
                _endTime = 0;
                _nextTime = timestamp;
            }
            else
            {
                _nextTime = DateTime.UtcNow.ToFileTime();
                _endTime = Math.Min(_previousStartTime + _frameSpace, _nextTime);
            }
        }

        #region IMediaFrame Members

        public int DataSize
        {
            get
            {
                return _size;
            }
        }

        public byte[] GetMediaData()
        {
            // Rewinds before reading so each call returns every composed byte. The read leaves the
            // position at the end, so later Compose writes still append.
            byte[] buf = new byte[DataSize];
            _allData.Seek(0, SeekOrigin.Begin);
            _allData.Read(buf, 0, buf.Length);
            return buf;
        }

        public long GetNextTimeAsFileTime()
        {
            return _nextTime;
        }

        public long GetStartTimeAsFileTime()
        {
            return _startTime;
        }

        public long GetStopTimeAsFileTime()
        {
            return _endTime;
        }

        #endregion

        #region IMediaFrame Members

        public MediaType MediaType
        {
            get;
            internal set;
        }

        public MediaCodec MediaCodec
        {
            get;
            internal set;
        }
        #endregion

        #region IMediaFrame Members

        public int MediaFrameID
        {
            get;
            internal set;
        }

        #endregion
    }
}
