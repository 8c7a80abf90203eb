/*
 * Clip is a timed span of recorded media or a placeholder gap, ordered by start time so lists of
 * clips can be sorted and binary-searched. Whole hours since the Unix epoch serve as hour IDs that
 * key the per-hour timelines built in ClipLibrary. The static factories build NO_MEDIA clips for a
 * whole hour or any span, and UNKNOWN_TIMELINE clips for a whole hour.
 */
using System;
using System.Diagnostics;

namespace VAPIXDriver
{
    public class Clip : IComparable
    {
        public enum ClipTypeEnum
        {
            UNKNOWN_TIMELINE,
            NO_MEDIA,
            NORMAL,
            // the adapters' spellings of the same types
            None = UNKNOWN_TIMELINE, NoMedia = NO_MEDIA
        }

        public ClipTypeEnum ClipType;
        public string ID;

        public DateTimeOffset StartTimeUTC;
        public DateTimeOffset StopTimeUTC;
        public bool MustExamineTime;
        public bool InProgress;
        public string EventIdentifier;

        public float FrameRateNumerator
        {
            get;
            internal set;
        }

        public float FrameRateDenominator
        {
            get;
            internal set;
        }

        public int MsPerFrame
        {
            get
            {
                // Rounds up: numerator 1 and denominator 30 give 1000/30 = 33.3, returned as 34.
                // With the constructor defaults of 1/1 the result is 1000.
                return (int)Math.Ceiling((1000 * FrameRateNumerator) / FrameRateDenominator);
            }
        }

        internal bool OnBoundary()
        {
            // True only at the top of an hour; milliseconds are not checked, so 10:00:00.500 also
            // counts.
            return StartTimeUTC.Minute == 0 && StartTimeUTC.Second == 0;
        }

        public Clip()
        {
            FrameRateNumerator = 1;
            FrameRateDenominator = 1;
            MustExamineTime = false;
            InProgress = false;
            // MinValue marks a time not yet set; OnBoundary(context) treats the same value in its
            // context as no start time.
            StartTimeUTC = DateTimeOffset.MinValue;
            StopTimeUTC = DateTimeOffset.MinValue;
        }

        /// <summary>
        /// Orders by StartTimeUTC alone, which List.Sort and BinarySearch in ClipLibrary rely on; a
        /// null or non-Clip argument throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is Clip))
                throw new NotImplementedException();

            Clip otherClip = obj as Clip;
            return this.StartTimeUTC.CompareTo(otherClip.StartTimeUTC);
        }

        static DateTimeOffset _dtEpoch = new DateTimeOffset(1970, 1, 1, 0, 0, 0, 0, TimeSpan.Zero);

        public static long GetHourID(DateTimeOffset dtUtc)
        {
            TimeSpan spanFromEnd = dtUtc - _dtEpoch;
            // The cast truncates toward zero, so two and a half hours after the epoch gives hour
            // 2.
            return (long)spanFromEnd.TotalHours;
        }

        internal static DateTimeOffset HourIDToDateTime(long hourID)
        {
            // Returns the start of the hour: hour 2 maps back to 02:00 UTC, so NoVideoClip(hourID)
            // and UnknownVideoClip cover exactly that hour.
            return _dtEpoch.AddHours(hourID);
        }


        internal static Clip NoVideoClip(long hourID)
        {
            return NoVideoClip(Clip.HourIDToDateTime(hourID), Clip.HourIDToDateTime(hourID + 1));
        }

        internal static Clip NoVideoClip(DateTimeOffset dateTimeOffset1, DateTimeOffset dateTimeOffset2)
        {
            return new Clip()
            {
                StartTimeUTC = dateTimeOffset1,
                StopTimeUTC = dateTimeOffset2,
                ClipType = ClipTypeEnum.NO_MEDIA
            };
        }

        internal static Clip UnknownVideoClip(long hourID)
        {
            Clip c = new Clip();
            c.StartTimeUTC = HourIDToDateTime(hourID);
            c.StopTimeUTC = c.StartTimeUTC.AddHours(1);
            c.ClipType = ClipTypeEnum.UNKNOWN_TIMELINE;
            return c;
        }

        public override string ToString()
        {
            return ClipType.ToString() + " from " + StartTimeUTC.ToString() + " to " + StopTimeUTC.ToString();
        }

        internal bool OnBoundary(Recordings.GetClipsContext getClipContext)
        {
            if (OnBoundary())
                return true;

            // A MinValue start in the context means no start was set, so only the top-of-hour test
            // applies.
            if (getClipContext._startTime == DateTimeOffset.MinValue)
                return false;

            TimeSpan span = getClipContext._startTime - StartTimeUTC;
            // Only an exact match counts; any nonzero difference, however small, returns false.
            if (span.TotalSeconds == 0)
            {
                Trace.WriteLine((getClipContext._startTime - StartTimeUTC).TotalSeconds.ToString());
                return true;
            }
            else
                return false;
        }
    }
}
