using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SolneDor.ACSPluginBase
{
    /// <summary>
    /// Converter to convert solnedor time to staqndart net
    /// </summary>
    public static class TimeConverter
    {
        /// <summary>
        /// Ticks of 1970-01-01 00:00; timestamps are milliseconds counted from here in UTC.
        /// </summary>
        private static readonly long Timebase = new DateTime(1970, 1, 1).Ticks;
        /// <summary>
        /// Ticks per millisecond: 1 ms = 10000 ticks of 100 ns.
        /// </summary>
        private static readonly int Tickfactor = 10000;
        //0x2710

        /// <summary>
        /// Returns the Current Time as SolneDorTime
        /// </summary>
        public static long NowAsLong
        {
            get { return DateTimeToLong(DateTime.Now); }
        }

        /// <summary>
        /// Get MaxTime in Absolute Milliseconds (= milliseconds since 1.1.1970 00:00, resolution 1 ms)
        /// </summary>
        /// <remarks>
        /// SolneDor-Time < 253402382400000 on .net-time <=9999.12.31 23:59:59.999
        /// </remarks>
        public static long MaxAsLong { 
            // DateTime.MaxValue is treated as local and shifted to UTC, so the result depends on
            // the machine's time zone.
            get { return DateTimeToLong(DateTime.MaxValue); }
        }

        /// <summary>
        /// Check if the given SOLNEDOR time is greater then the SOLNEDOR time representation of 9999-12-31 23:59:59.999
        /// </summary>
        /// <param name="time">Time</param>
        /// <returns>Time is the max time</returns>
        public static bool IsMaxTime(long time)
        {
            // Anything within one day (86400000 ms) of the maximum counts as max time, absorbing
            // time-zone offsets of up to a day.
            if (MaxAsLong - time < 86400000)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Convert .Net Standart Time Structure to SolneDorTime taking the time zone into account
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static long DateTimeToLong(DateTime time)
        {
            // Integer division truncates sub-millisecond ticks; e.g. 1970-01-01 00:00:01.5004 UTC
            // gives 1500.
            long stime = (time.ToUniversalTime().Ticks - Timebase) / Tickfactor;
            return stime;
        }

        /// <summary>
        /// Convert SolneDorTime to .Net Standart Time Structure taking the time zone into account
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DateTime LongToDateTime(long time)
        {
            // Overflows or throws ArgumentOutOfRangeException for values outside DateTime's range;
            // check with CheckValueLongToDateTime first.
            DateTime dt = new DateTime(Timebase + (time * Tickfactor)).ToLocalTime();
            return dt;
        }

        /// <summary>
        /// Convert SolneDorTime to .Net Standart Time Structure without taking the time zone into account
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DateTime LongToDateTimeFromLocalTime(long time)
        {
            // Result has Kind Unspecified and keeps the UTC clock value as is.
            DateTime dt = new DateTime(Timebase + (time * Tickfactor));
            return dt;
        }

        /// <summary>
        /// Sometimes SolneDorTimes are so messed up, that DateTime would fail. Nonetheless we want to keep the
        /// SolneDorTime anyway... We handle this, by returning false on failure (just displaying the SolneDorTime)
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static bool CheckValueLongToDateTime(long time)
        { 
		    long dt;
		    try { dt = checked(Timebase + (time*Tickfactor)); }
		    catch (OverflowException) { return false; }
		    // Strict bounds reject the exact MinValue and MaxValue ticks.
		    if( (dt>DateTime.MinValue.Ticks) && (dt<DateTime.MaxValue.Ticks) )
		    {
			    return true;
		    }
            return false;
        }

        /// <summary>
        /// Converts a DateTime to a string with the current dateformat appended by milliseconds.
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string DateTimeToStringWithMillisec(DateTime time)
        {
            string TIMEFORMAT = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
            // Appends milliseconds after the seconds field, e.g. "HH:mm:ss" becomes
            // "HH:mm:ss.fff"; patterns without ":s" stay unchanged.
            TIMEFORMAT = Regex.Replace(TIMEFORMAT, "(:ss|:s)", "$1.fff");

            string newTimeString = time.ToString(TIMEFORMAT);

            return newTimeString;
        }
    }
}
