using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace SolneDor.DVRPluginBase
{
    public static class TimeConverter
    {
        /// <summary>
        /// Ticks of 1970-01-01, the epoch for the millisecond counts; the DateTime kind is
        /// unspecified, so no zone is applied.
        /// </summary>
        private static readonly long Timebase = new DateTime(1970, 1, 1).Ticks;
        /// <summary>
        /// 10000 ticks of 100 ns make one millisecond; 1970-01-01 00:00:01 UTC is 10,000,000 ticks
        /// past the epoch, giving 1000.
        /// </summary>
        private static readonly int Tickfactor = 10000;

        /// <summary>
        /// Returns the Current System Time as long
        /// (milliseconds since 1970-01-01 UTC)
        /// </summary>
        public static long NowAsLong
        {
            get
            {
                return DateTimeToLong(DateTime.Now);
            }
        }

        /// <summary>
        /// Returns the max. Time a record can have
        /// limited to: DateTime.MaxValue as long
        /// (milliseconds since 1970-01-01 UTC)
        /// </summary>
        public static long MaxAsLong
        {
            get
            {
                return DateTimeToLong(DateTime.MaxValue);
            }
        }

        /// <summary>
        /// Checks if the End Time of a Record is 
        /// DateTime.MaxValue + or - 24h
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static bool IsMaxTime(long time)
        {
            //Checks if the given Time is DateTime.MaxValue
            if ((MaxAsLong - time) < 86400000)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Converts a DateTime into long needed for recorder search
        /// depends: 1970-01-01 UTC
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static long DateTimeToLong(DateTime time)
        {
            // Converts to UTC before subtracting, so equal instants give the same count whatever
            // the local zone.
            return (time.ToUniversalTime().Ticks - Timebase) / Tickfactor;
        }

        /// <summary>
        /// Converts a long coming from System.DateTimeToLong() Function
        /// back into a DateTime
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DateTime LongToDateTime(long time)
        {
            // Reads the count as UTC and returns local time, the reverse of DateTimeToLong.
            return new DateTime(Timebase + (time * Tickfactor)).ToLocalTime();
        }

        public static DateTime LongToDateTimeFromLocalTime(long time)
        {
            // Same arithmetic without the conversion to local time, for counts that were already
            // local.
            return new DateTime(Timebase + (time * Tickfactor));
        }

        public static bool CheckValueLongToDateTime(long time)
        {
            long value;
            try { value = checked(Timebase + (time * Tickfactor)); }
            catch (OverflowException) { return false; }
            // Both bounds are exclusive, so the exact minimum and maximum DateTime values are
            // rejected.
            if ((value > DateTime.MinValue.Ticks) && (value < DateTime.MaxValue.Ticks))
                return true;

            return false;
        }

        public static string DateTimeToStringWithMillisec(DateTime time)
        {
            if (DateTimeFormatInfo.CurrentInfo != null)
            {
                string s = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " +
                           DateTimeFormatInfo.CurrentInfo.LongTimePattern;
                // Appends milliseconds after the seconds field, e.g. "h:mm:ss tt" becomes
                // "h:mm:ss.fff tt"; a pattern with no seconds stays unchanged.
                string fs = Regex.Replace(s, @"(:ss|:s)", "$1.fff");
                return time.ToString(fs);
            }
            else
            {
                //Fallback if something went wrong
                return "";
            }
        }
    }
}
