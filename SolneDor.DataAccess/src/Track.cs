/*
 * Holds statistics for one recording track as a serializable record with no behaviour. It covers
 * size and time-range limits and their current use, frame and dropped-frame counts, and the oldest
 * and newest timestamps. For resolution, codec, frame rate and bitrate it keeps an actual value
 * beside an expected one, and frame rate and bitrate also have thresholds.
 */
namespace SolneDor.DataAccess
{
    using System;

    [Serializable]
    public class Track
    {
        public long MaxSize { get; set; }
        public long MaxTimerange { get; set; }
        public long ActualTimerange { get; set; }
        public long Size { get; set; }
        public long AmountOfFrames { get; set; }
        public long AmountOfDroppedFrames { get; set; }
        public long OldestTimestamp { get; set; }
        public long NewestTimestamp { get; set; }
        public long AgeOfOldestTimestampInTimeRange { get; set; }
        public long PercentageOfTimeUsedInTimeRange { get; set; }

        public int Width { get; set; }
        public int ExpectedWidth { get; set; }

        public int Height { get; set; }
        public int ExpectedHeight { get; set; }

        public int Codec { get; set; }
        public int ExpectedCodec { get; set; }

        public long VideoFramerate { get; set; }
        public long ExpectedVideoFramerate { get; set; }
        public long ThresholdVideoFramerate { get; set; }

        public long VideoBitrate { get; set; }
        public long ExpectedVideoBitrate { get; set; }
        public long ThresholdVideoBitrate { get; set; }
    }
}
