using System;
using System.Collections;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.MediaStream
{
    public class UdpMediaStreamFrame : MediaStreamFrame
    {
        private const int RATIO_FACTOR_CONSTANT = 1000;

        /// <summary>
        /// Counters are static and shared by all frames; ValidFrames and InvalidFrames add the
        /// per-period count to TotalInvalidFrames.
        /// </summary>
        private static long TotalInvalidFrames = 0;     // falsche Frames seit Programmstart
        private static long ValidFramesProperty = 0;           // gueltige Frames Anzahl seit der letzten Statistikausgabe, wird mit in der Statistik ausgegeben und danach auf 0 gesetzt. 
        private static long InvalidFramesProperty = 0;         // falsche Frames Anzahl seit der letzten Statistikausgabe, wird mit in der Statistik ausgegeben und danach auf 0 gesetzt. 
        private static long RatioFactorProperty = RATIO_FACTOR_CONSTANT;
        private static int InvalidFramesRatioProperty = 0;

        private bool _framesIsCounted;
        private ArrayList _segmentInfos;
        private readonly List<SegmentInfo> _receivedSegments = new List<SegmentInfo>();

        private uint _frameSizeProperty;                // frame-size minimum
        private uint _sumProperty;                  // segment-size minimum
        private bool _isIllegalProperty;           // true, when invalid data read

        public static long ValidFrames // valide frames, currently not in use for public
        {
            get { return TotalInvalidFrames + ValidFramesProperty; }
        }
        public static long InvalidFrames  // invalide frames, currently not in use for public
        {
            get { return TotalInvalidFrames + InvalidFramesProperty; }
        }

        /// <summary>
        /// Runs every 1000 counted frames. Example: 950 valid and 50 invalid gives 50 * 1000 / 950
        /// = 52 per mille; a period with no valid frames reports 1000.
        /// </summary>
        private static void UpdateStatistics()
        {
            if ((ValidFramesProperty + InvalidFramesProperty) % RatioFactorProperty == 0)
            {
                if (ValidFramesProperty != 0)
                {
                    InvalidFramesRatioProperty = (int)(((InvalidFramesProperty * RATIO_FACTOR_CONSTANT) / ValidFramesProperty));
                }
                else
                {
                    InvalidFramesRatioProperty = RATIO_FACTOR_CONSTANT; // es gab nur falsche Frames
                }

                Log.Info("UpdateStatistics", string.Format("UDP-Frames Statistic: valid frames: {0} invalid frames: {1}",
                                                           ValidFrames, InvalidFrames));
                Log.Info("UpdateStatistics", string.Format("UDP-Frames Statistic: invalid frames ratio in promille last periode: {0}",
                                                           InvalidFramesRatioProperty));
                ValidFramesProperty = 0;
                // Only invalid counts are carried over into the total; valid counts are simply
                // reset for the next period.
                TotalInvalidFrames += InvalidFramesProperty;
                InvalidFramesProperty = 0;

            }
        }


        /// <summary>
        /// Indicates that all frame segments were received.
        /// </summary>
        public bool IsReady { get; private set; }

        /// <summary>
        /// </summary>
        /// <param name="data"></param>
        /// <param name="frameNr"></param>
        public UdpMediaStreamFrame(byte[] data, uint frameNr)
        {
            FrameNr = (int)frameNr;
            AddContentFrameSegment(data);
            TransactionID = (ushort)ByteArraySerializer.ReadIntX(data, 2, 12);	//atcTransactionID
            if (FrameData != null)
            {
                Timestamp = ByteArraySerializer.ReadIntX(FrameData, 8, 4); 	//timestampService              
                FrameType = (FrameType)ByteArraySerializer.ReadIntX(FrameData, 4, 12); 	//frameType
            }
        }
        /// <summary>
        /// The finalizer counts a frame that was never counted, so incomplete frames still enter
        /// the statistics.
        /// </summary>
        ~UdpMediaStreamFrame()
        {
            Delete();
        }

        /// <summary>
        /// _framesIsCounted makes sure each frame is counted at most once, whether Delete is called
        /// explicitly or from the finalizer.
        /// </summary>
        public void Delete()
        {
            if (!_framesIsCounted)
            {
                if (_isIllegalProperty)
                {
                    IncInvalidFrames();
                }
                else
                {
                    IncValidFrames();
                }
            }

            FrameData = null;
            if (_segmentInfos != null)
            {
                _segmentInfos.Clear();
            }

            _segmentInfos = null;
            _receivedSegments.Clear();
        }

        public void AddContentFrameSegment(byte[] data)
        {
            // Segments arriving after completion, or after the frame was marked illegal, count as
            // invalid and are dropped.
            if (IsReady)
            {
                IncInvalidFrames();
                return;
            }

            if (_isIllegalProperty)
            {
                IncInvalidFrames();
                return;
            }

            // Segment header: total frame size at bytes 18–21, this segment's offset at bytes
            // 22–25, and payload from byte 26.
            var theFrameSize = (uint)ByteArraySerializer.ReadIntX(data, 4, 18);
            var theOffset = (uint)ByteArraySerializer.ReadIntX(data, 4, 22);
            var segmentSize = (uint)(data.Length - 26); // process this data as the segment

            /* do all the checks before bytes are copied */
            if (theFrameSize > 100000000)
            {
                _isIllegalProperty = true;
                IncInvalidFrames();
                return;
            }
            if (segmentSize > theFrameSize)
            {
                _isIllegalProperty = true;
                IncInvalidFrames();
                return;
            }
            // Widened to ulong so a large offset cannot wrap around and pass the bounds check.
            // Example: offset 0xFFFFFFF0 plus size 0x20 would wrap to 0x10 in uint.
            if ((ulong)theOffset + segmentSize > theFrameSize)
            {
                _isIllegalProperty = true;
                IncInvalidFrames();
                return;
            }

            var segmentInfo = new SegmentInfo(segmentSize, theOffset);
            // The first segment fixes the frame size and allocates the buffer; later segments must
            // report the same size.
            if (SegmentCount == 0)
            {
                 // neuen frame anlegen
                _frameSizeProperty = theFrameSize;

                FrameData = new byte[theFrameSize];

                SegmentCount++;
                if (Log.IsDebugEnabled())
                {
                    var estimateCount = (int)(theFrameSize / segmentSize) + 1;
                    // Segment bookkeeping only exists when debug logging is on; without it the
                    // debug checks later are skipped for this frame.
                    _segmentInfos = new ArrayList(estimateCount);
                    _segmentInfos.Add(segmentInfo);
                }
            }
            else
            {
                // bestehenden frame erweitern
                if (_frameSizeProperty != theFrameSize)
                {
                    IncInvalidFrames();
                    _isIllegalProperty = true;
                    return;
                }
                foreach (var received in _receivedSegments)
                {
                    if (theOffset < (ulong)received.Offset + received.Size && received.Offset < (ulong)theOffset + segmentSize)
                    {
                        return; // don't store duplicates or overlapping segments
                    }
                }
                SegmentCount++;
                if (Log.IsDebugEnabled() && _segmentInfos != null) // Only enter this block in debug mode, because this check eats a lot of performance.
                {
                    for (var idx = _segmentInfos.Count - 1; idx >= 0; idx--)
                    {
                        var info = _segmentInfos[idx] as SegmentInfo;
                        if (info != null && segmentInfo.Offset == info.Offset)
                        {
                            // A duplicate offset returns before the data is copied and before
                            // _sumProperty grows; duplicates are also rejected above when debug
                            // logging is off.
                            return; // packet already in the list 
                        }
                        if (info != null && segmentInfo.Offset < info.Offset)
                        {
                            if (idx == 0)
                            {
                                // oben angekommen
                                _segmentInfos.Insert(0, segmentInfo);
                                break;
                            }
                            continue;
                        }
                        _segmentInfos.Insert(idx + 1, segmentInfo);
                        break;
                    }
                }
            }
            // Completion is judged by the byte total; overlapping or duplicated segments are not
            // added, so the frame size is reached only when every byte is covered.
            _receivedSegments.Add(segmentInfo);
            _sumProperty += segmentSize;

            /* copy data */
            Array.Copy(data, 26, FrameData, theOffset, segmentSize); // die segmente in den frame schreiben

            if (_sumProperty != _frameSizeProperty)
            {
                /* not ready */
                return;
            }
            if (Log.IsDebugEnabled() && _segmentInfos != null) // Only enter this block in debug mode, because this check eats a lot of performance.
            {
                var sum = 0u;
                // The segments, sorted by offset, must tile the frame with no gap: each offset has
                // to equal the sum of the sizes before it.
                for (var i = 0; i < _segmentInfos.Count; i++)
                {
                    var info = _segmentInfos[i] as SegmentInfo;
                    if (info != null && info.Offset != sum)
                    {
                        Log.Error("AddContentFrameSegment", "UDP ContentFrame-Check failed. Offsets an Sizes inconsistent");
                        IncInvalidFrames();
                        IsReady = true;
                        return;
                    }
                    if (info != null)
                    {
                        sum += info.Size;
                    }
                }
            }
            IncValidFrames();
            IsReady = true;
        }

        private void IncValidFrames()
        {
            // Locks only this instance, while the counters it updates are static and shared by
            // every frame.
            lock (this)
            { 
                ValidFramesProperty++; // total received frames
                UpdateStatistics();
                _framesIsCounted = true;
            }
        }

        private void IncInvalidFrames()
        {
            lock (this)
            { 
                InvalidFramesProperty++; // total invalid frames
                UpdateStatistics();
                _framesIsCounted = true;
            }
        }

    }
}
