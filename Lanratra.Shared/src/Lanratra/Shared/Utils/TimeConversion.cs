/*
 * Converts between DateTime values and signed millisecond counts since the Unix epoch, and formats
 * times with milliseconds. The zone-aware pair treats non-UTC input as time in the given zone
 * (local by default) and converts back out of UTC, clamping out-of-range counts to
 * DateTime.MinValue or MaxValue. LongToDateTimeUTC skips zone handling, and
 * CheckValueLongToDateTime tests whether its tick arithmetic stays in range.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Lanratra.Shared.Utils
{
    public static class TimeConversion
    {
        /// <summary>
        /// Epoch in ticks, with Unspecified kind.
        /// </summary>
        private static readonly long Timebase = new DateTime(1970, 1, 1).Ticks;
        private static readonly int Tickfactor = 10000; // 100 nsec = 1 tick  xx ticks = EntryTime(ms)
        public static long NowAsLong { get { return DateTimeToLong(DateTime.Now); } }
        public static long MaxAsLong { get { return DateTimeToLong(DateTime.MaxValue); } }


        /// <summary>
        /// True when time is less than one day (86,400,000 ms) below the local-zone count for
        /// DateTime.MaxValue.
        /// </summary>
        public static bool IsMaxTime(long time)
        { return MaxAsLong - time < 1000 * 60 * 60 * 24; }


        public static long DateTimeToLong(DateTime time)
        { return DateTimeToLong(time, TimeZoneInfo.Local); }

        public static long DateTimeToLong(DateTime time, TimeZoneInfo timeZone)
        {
            DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // UTC-kind values skip conversion, so the zone only applies to Local or Unspecified
            // input.
            DateTime utc = time.Kind == DateTimeKind.Utc ? time : TimeZoneInfo.ConvertTimeToUtc(time, timeZone);
            TimeSpan diff = utc - baseTime;
            // The cast truncates sub-millisecond parts toward zero.
            return (long)diff.TotalMilliseconds;
        }

        public static DateTime LongToDateTime(long time)
        { return LongToDateTime(time, TimeZoneInfo.Local); }

        public static DateTime LongToDateTime(long time, TimeZoneInfo timeZone)
        {
            DateTime result;
            try
            {
                // Counts at the top of the long range map straight to DateTime.MaxValue without
                // building a TimeSpan.
                if (time >= long.MaxValue - 1)
                    if (time > 0) result = DateTime.MaxValue;
                    else result = DateTime.MinValue;
                else
                {
                    DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    TimeSpan diff = TimeSpan.FromMilliseconds(time);
                    result = TimeZoneInfo.ConvertTimeFromUtc(baseTime + diff, timeZone);
                }
            }
            catch (OverflowException)
            {
                // Out-of-range counts are clamped by sign rather than rethrown.
                result = time > 0 ? DateTime.MaxValue : DateTime.MinValue;
            }
            catch (ArgumentOutOfRangeException)
            {
                result = time > 0 ? DateTime.MaxValue : DateTime.MinValue;
            }

            return result;
        }

        public static DateTime LongToDateTimeUTC(long time)
        {
            // One millisecond is 10,000 ticks, so 1000 gives the epoch plus one second, with
            // Unspecified kind and no zone conversion.
            return new DateTime(TimeConversion.Timebase + (time * TimeConversion.Tickfactor));
        }

        public static bool CheckValueLongToDateTime(long time)
        {
            long ticks;
            // Repeats the arithmetic of LongToDateTimeUTC with overflow checking, then requires
            // the ticks to lie strictly between the DateTime bounds.
            try { ticks = checked(TimeConversion.Timebase + (time * TimeConversion.Tickfactor)); }
            catch (OverflowException) { return false; }
            return ticks > DateTime.MinValue.Ticks && ticks < DateTime.MaxValue.Ticks;
        }

        /// <summary>
        /// Formats a timestamp as a string with milliseconds.
        /// </summary>
        /// <param name="time">Timestamp to format.</param>
        /// <returns>Formatted time string using the current culture's patterns.</returns>
        public static string DateTimeToStringWithMillisec(DateTime time)
        {
            string returnValue = string.Empty;

            if ((DateTimeFormatInfo.CurrentInfo != null))
            {
                string dateTime = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
                // Appends fractional seconds after the seconds field, so "HH:mm:ss" becomes
                // "HH:mm:ss.fff".
                dateTime = Regex.Replace(dateTime, "(:ss|:s)", "$1.fff");
                returnValue = time.ToString(dateTime);
            }
            return returnValue;
        }

        public static string LongToDateTimeStringWithMillisec(long time) => DateTimeToStringWithMillisec(LongToDateTime(time));

        /// <summary>
        /// Both values pass through local-zone millisecond counts, so the result is local time
        /// truncated to whole milliseconds.
        /// </summary>
        public static DateTime Minimum(DateTime dateTime1, DateTime dateTime2)
            => LongToDateTime(Math.Min(DateTimeToLong(dateTime1), DateTimeToLong(dateTime2)));
    }
}
