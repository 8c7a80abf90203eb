using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SolneDor.Base
{
    /// <summary>
    /// Methods for conversion between different time formats.
    /// Note that these methods are expected to be fast, will be called very often and need to be threadsafe.
    /// </summary>
    public static class TimeConversion
    {
        /// <summary>
        /// DateTime(1970,1,1) here has Kind Unspecified, so LongToDateTimeUTC applies no time zone.
        /// </summary>
        private static readonly long Timebase = new DateTime(1970, 1, 1).Ticks;
        /// <summary>
        /// There are 10000 ticks per millisecond.
        /// </summary>
        private static readonly int Tickfactor = 10000;

        /// <summary>
        /// Output format for Pseudo ISO date and time.<br/>
        /// Compromise between human readable, yet guaranteed parseable.
        /// </summary>
        public const string STRING_FORMAT_PSEUDO_ISO = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Gets a time for now.
        /// </summary>
        public static long NowAsLong => DateTimeToLong(DateTime.Now);



        /// <summary>
        /// Gets a time for ever.
        /// </summary>
        public static long MaxAsLong => DateTimeToLong(DateTime.MaxValue);

        /// <summary>
        /// IsMaxTime
        /// </summary>
        /// <param name="time">time</param>
        /// <returns>True or false</returns>
        public static bool IsMaxTime(long time)
        {
            // Anything within one day of MaxAsLong counts as "forever", so a value rounded or
            // converted in a time zone still matches.
            return MaxAsLong - time < 24 * 60 * 60 * 1000; // 1 day
        }

        /// <summary>
        /// Convert a date and time in string format into milliseconds since 1970-01-01 UTC.<br/>
        /// Note that the reverse operation ToString(LongToDateTime, CultureInfo.InvariantCulture) can in general not be performed using this method.
        /// </summary>
        /// <param name="dateAndTime">The date and time string to convert.</param>
        /// <returns>Milliseconds since 1970-01-01 UTC.</returns>
        /// <exception cref="ArgumentNullException">dateAndTime is null</exception>        
        public static long StringToLong(in string dateAndTime)
        {
            // Tried in order: pseudo ISO, sortable "s", current culture, default thread culture,
            // invariant, en-US. The first success wins, so an ambiguous "01/02/2020" follows the
            // earliest culture that accepts it.
            bool success = DateTime.TryParseExact(dateAndTime, STRING_FORMAT_PSEUDO_ISO, CultureInfo.InvariantCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out DateTime converted);
            success = success || DateTime.TryParseExact(dateAndTime, "s", CultureInfo.InvariantCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out converted); // yyyy-MM-ddTHH:mm:ss
            success = success || DateTime.TryParse(dateAndTime, CultureInfo.CurrentCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out converted);
            success = success || DateTime.TryParse(dateAndTime, CultureInfo.DefaultThreadCurrentCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out converted);
            success = success || DateTime.TryParse(dateAndTime, CultureInfo.InvariantCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out converted);
            success = success || DateTime.TryParse(dateAndTime, CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out converted);
            if (!success)
            {
                // Last resort; en-GB parsing throws a FormatException if this also fails, and a
                // null input throws ArgumentNullException.
                converted = DateTime.Parse(dateAndTime, CultureInfo.GetCultureInfo("en-GB"), DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal);
            }
            return DateTimeToLong(converted);
        }

        /// <summary>
        /// Converts a date and time to milliseconds since 1970-01-01 UTC using local time zone.<br/>
        /// Note: For DateTime.MinValue the value '-1' is returned. This is to handle nonexistent metadata like d_date_from and d_date_until
        /// </summary>
        /// <param name="time">Date and time</param>
        /// <returns>Milliseconds since 1970-01-01 UTC.</returns>
        public static long DateTimeToLong(DateTime time)
        {
            return DateTimeToLong(time, TimeZoneInfo.Local);
        }
        /// <summary>
        /// Converts a date and time to milliseconds since 1970-01-01 UTC using a given time zone.<br/>
        /// Note: For DateTime.MinValue the value '-1' is returned. This is to handle nonexistent metadata like d_date_from and d_date_until
        /// </summary>
        /// <param name="time">Date and time</param>
        /// <param name="timeZone">Time zone.</param>
        /// <returns>Milliseconds since 1970-01-01 UTC.</returns>
        public static long DateTimeToLong(DateTime time, TimeZoneInfo timeZone)
        {
            // MinValue is the marker for a missing value and maps to -1, not to a real millisecond
            // count.
            if (time == DateTime.MinValue) return -1;

            DateTime begin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Fractions are truncated toward zero; for example 1970-01-01 01:00:00 local in UTC+1
            // gives 0.
            DateTime utc = time.Kind == DateTimeKind.Utc ? time : TimeZoneInfo.ConvertTimeToUtc(time, timeZone);
            return (long)(utc - begin).TotalMilliseconds;
        }


        /// <summary>
        /// Converts milliseconds since 1970-01-01 UTC to a local date and time.
        /// </summary>
        /// <param name="time">Milliseconds since 1970-01-01 UTC.</param>
        /// <returns>Date and time.</returns>
        public static DateTime LongToDateTime(long time)
        {
            return LongToDateTime(time, TimeZoneInfo.Local);
        }

        /// <summary>
        /// Converts milliseconds since 1970-01-01 UTC to a date and time using the given time zone.
        /// </summary>
        /// <param name="time">Milliseconds since 1970-01-01 UTC.</param>
        /// <param name="timeZone">Time zone.</param>
        /// <returns>Date and time.</returns>
        public static DateTime LongToDateTime(long time, TimeZoneInfo timeZone)
        {
            try
            {
                // long.MaxValue and long.MaxValue - 1 are treated as "forever".
                if (time >= long.MaxValue - 1L)
                {
                    return DateTime.MaxValue;
                }
                DateTime begin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                TimeSpan time2 = TimeSpan.FromMilliseconds((double)time);
                // Values outside the DateTime range throw and fall into the catches below, which
                // clamp to Max or Min.
                return TimeZoneInfo.ConvertTimeFromUtc(begin + time2, timeZone);
            }
            catch (OverflowException)
            {
                return (time > 0) ? DateTime.MaxValue : DateTime.MinValue;
            }
            catch (ArgumentOutOfRangeException)
            {
                return (time > 0) ? DateTime.MaxValue : DateTime.MinValue;
            }
        }

        /// <summary>
        /// Converts milliseconds since 1970-01-01 to a UTC date and time. Does not handle invalid values.
        /// </summary>
        /// <param name="time">Milliseconds since 1970-01-01.</param>
        /// <returns>Date and time.</returns>
        public static DateTime LongToDateTimeUTC(long time)
        {
            // No range check: an overflowing or out-of-range result throws;
            // CheckValueLongToDateTime tests this beforehand.
            return new DateTime(Timebase + (time * Tickfactor));
        }

        /// <summary>
        /// Checks if long value received from db is a valid date time
        /// </summary>
        /// <param name="time">long value which is supposed to be a valid date time</param>
        public static bool CheckValueLongToDateTime(long time)
        {
            long TimebaseAndTimeTickfactor;
            try { TimebaseAndTimeTickfactor = checked(Timebase + (time * Tickfactor)); }
            catch (OverflowException) { return false; }
            return TimebaseAndTimeTickfactor > DateTime.MinValue.Ticks && TimebaseAndTimeTickfactor < DateTime.MaxValue.Ticks;
        }

        /// <summary>
        /// Converts a date and time to a formatted string.
        /// </summary>
        /// <param name="time">Date and time.</param>
        /// <returns>Date and time as string.</returns>
        public static string DateTimeToStringWithMillisec(DateTime time)
        {
            string format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " +
                DateTimeFormatInfo.CurrentInfo.LongTimePattern;

            // Adds milliseconds after the seconds in the culture pattern, for example "HH:mm:ss"
            // becomes "HH:mm:ss.fff".
            format = Regex.Replace(format, "(:ss|:s)", "$1.fff");

            return time.ToString(format);
        }

        /// <summary>
        /// Relay on DateTimeToStringWithMillisec.
        /// Converts milliseconds since 1970-01-01 UTC to a date and time string.
        /// </summary>
        /// <param name="time">Milliseconds since 1970-01-01 UTC.</param>
        /// <returns>Date and time as string.</returns>
        public static string LongToDateTimeStringWithMillisec(long time)
        {
            return DateTimeToStringWithMillisec(LongToDateTime(time));
        }

        /// <summary>
        /// Get min (earlier) among 2 given DateTimes
        /// </summary>
        /// <param name="dateTime1">First given DateTime</param>
        /// <param name="dateTime2">Second given DateTime</param>
        /// <returns>The earlier DateTime.</returns>
        public static DateTime Minimum(DateTime dateTime1, DateTime dateTime2)
        {
            // Goes through local milliseconds, so the result is local time truncated to the
            // millisecond; MinValue is returned directly and so always counts as earliest.
            if (dateTime1 == DateTime.MinValue || dateTime2 == DateTime.MinValue) return DateTime.MinValue;
            return LongToDateTime(Math.Min(DateTimeToLong(dateTime1), DateTimeToLong(dateTime2)));
        }

    }
}
