/*
 * Read-only display wrapper around a storage Track that turns its raw byte, millisecond and
 * thousandths fields into sizes, durations, dates, frame rates and percentages. Every property is
 * computed from Track on each read, and PercentTime also uses the server timestamp captured at
 * construction. Non-positive timestamps and ranges are treated as absent and give Unknown text,
 * DateTime.MinValue, TimeSpan.Zero, an empty string or zero.
 */
using System;
using SolneDor.Base;
using SolneDor.Base.Helpers;
using SolneDor.DataAccess;
using SolneDor.TextResources;
using Track = SolneDor.DataAccess.Track;

namespace SolneDor.Controls.ViewModels
{
    public class DeviceManagementInformationTrackViewModel
    {
        /// <summary>
        /// Same time base as the track timestamps; only PercentTime compares against it.
        /// </summary>
        private long _serverTimestamp;

        public DeviceManagementInformationTrackViewModel(Track track, long serverTimestamp)
        {
            Track = track;
            this._serverTimestamp = serverTimestamp;
        }

        public Track Track
        {
            get;
            set;
        }

        public double SizeInGB
        {
            // Divides by 2^30 in float and rounds to four places, so 1610612736 gives 1.5.
            get => Math.Round(this.Track.Size / 1073741824f, 4);
        }

        public string MaximumTimeRangeAsString
        {
            get
            {
                var timeRange = Resource1.Unknown;

                if (this.Track.MaxTimerange > 0)
                {
                    // FromMilliseconds splits the range into the format's five fields; for
                    // example, 90061001 ms gives 1 day, 1 h, 1 min, 1 s and 1 ms.
                    TimeSpan spanOfTime = TimeSpan.FromMilliseconds(this.Track.MaxTimerange);
                    timeRange = string.Format(Resource1.DeviceManagementInformation_PercentTime_Format, spanOfTime.Days, spanOfTime.Hours, spanOfTime.Minutes, spanOfTime.Seconds, spanOfTime.Milliseconds);
                }

                return timeRange;
            }
        }

        public string ActualTimeRangeAsString
        {
            get
            {
                var timeRange = Resource1.Unknown;

                if (this.Track.ActualTimerange > 0)
                {
                    TimeSpan spanOfTime = TimeSpan.FromMilliseconds(this.Track.ActualTimerange);
                    timeRange = string.Format(Resource1.DeviceManagementInformation_PercentTime_Format, spanOfTime.Days, spanOfTime.Hours, spanOfTime.Minutes, spanOfTime.Seconds, spanOfTime.Milliseconds);
                }

                return timeRange;
            }
        }

        public DateTime FirstImageAsDateTime
        {
            get
            {
                if (this.Track.OldestTimestamp <= 0)
                    return DateTime.MinValue;

                return TimeConversion.LongToDateTime(this.Track.OldestTimestamp);
            }
        }

        public DateTime LastImageAsDateTime
        {
            get
            {
                if (this.Track.NewestTimestamp <= 0)
                    return DateTime.MinValue;

                return TimeConversion.LongToDateTime(this.Track.NewestTimestamp);
            }
        }

        public string AgeOfOldestTimestampInTimeRange
        {
            get
            {
                var timeRange = Resource1.Unknown;

                if (this.Track.AgeOfOldestTimestampInTimeRange > 0)
                {
                    TimeSpan spanOfTime = TimeSpan.FromMilliseconds(this.Track.AgeOfOldestTimestampInTimeRange);

                    timeRange = string.Format(Resource1.DeviceManagementInformation_PercentTime_Format, spanOfTime.Days,spanOfTime.Hours,spanOfTime.Minutes,spanOfTime.Seconds,spanOfTime.Milliseconds);
                }

                return timeRange;
            }
        }

        public long PercentageOfTimeUsedInTimeRange
        {
            get
            {
                // The stored value is divided by 1000 and rounded up, so 45001 gives 46; zero and
                // negative results give 0.
                var percentage = Convert.ToInt64(Math.Ceiling(Convert.ToDouble(this.Track.PercentageOfTimeUsedInTimeRange) / 1000.0));
                if (percentage <= 0)
                    return 0;

                return percentage;
            }
        }

        public TimeSpan TimeRange
        {
            get
            {
                if (this.Track.NewestTimestamp <= 0 || this.Track.OldestTimestamp <= 0)
                    return TimeSpan.Zero;

                return LastImageAsDateTime - FirstImageAsDateTime;
            }
        }

        public string TimeRangeAsString
        {
            get
            {
                // Zero covers both missing timestamps and equal ones, and both display as empty
                // text.
                if (this.TimeRange.Equals(TimeSpan.Zero))
                    return String.Empty;
                else
                    return string.Format(Resource1.DeviceManagementInformation_PercentTime_Format, this.TimeRange.Days, this.TimeRange.Hours, this.TimeRange.Minutes, this.TimeRange.Seconds, this.TimeRange.Milliseconds);
            }
        }

        public MediaCodec VideoCodec
        {
            // The stored int is cast to the media contract's codec enum and then parsed; the
            // expected codec uses the same mapping.
            get => MediaCodec.Parse((Lanratra.Media.Contract.Enums.Codec)Track.Codec);
        }

        public MediaCodec ExpectedVideoCodec
        {
            get => MediaCodec.Parse((Lanratra.Media.Contract.Enums.Codec)Track.ExpectedCodec);
        }

        public double VideoFramerate
        {
            get
            {
                // The value is divided by 1000 and rounded to one place, so 29970 gives 30.0;
                // values at int.MaxValue or above give -1.
                if (Track.VideoFramerate < int.MaxValue)
                    return Math.Round(this.Track.VideoFramerate / 1000.0, 1);
                else
                    return -1;
            }
        }

        public double ExpectedVideoFramerate
        {
            get
            {
                if (Track.ExpectedVideoFramerate < int.MaxValue)
                    return Math.Round(this.Track.ExpectedVideoFramerate / 1000.0, 1);
                else
                    return -1;
            }
        }

        public double PercentTime
        {
            get
            {
                long percent = 0;


                // All three conditions must hold, or 0 is returned. The product and division are
                // long integer math, so any fraction is truncated before the final division by
                // 1000 and the rounding to two places.
                if ((this.Track.MaxTimerange > 0) && (this.Track.OldestTimestamp > 0) && (this._serverTimestamp > this.Track.OldestTimestamp))
                {
                    // Ticks are in ms, not percent... multiply by 100 and convert to percent.
                    percent = (this._serverTimestamp - this.Track.OldestTimestamp) * 100 / this.Track.MaxTimerange;
                }

                return Math.Round(percent / 1000.0, 2);
            }
        }
    }
}
