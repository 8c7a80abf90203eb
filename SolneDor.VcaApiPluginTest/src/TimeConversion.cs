/*
 * Converts between DateTime values and a long count of milliseconds since 1970-01-01 UTC,
 * converting to UTC on the way in and back to local time on the way out.
 */
using System;

namespace SolneDor.VcaApiPluginTest
{
    public static class TimeConversion
    {
        static readonly long Timebase = new DateTime(1970, 1, 1).Ticks;
        static readonly int Tickfactor = 10000; // To convert to milliseconds

        public static long NowAsLong => DateTimeToLong(DateTime.Now);
        public static long MaxAsLong => DateTimeToLong(DateTime.MaxValue);

        public static bool IsMaxTime(long time)
        {
            // The one-day margin allows for converting DateTime.MaxValue to UTC, which shifts it
            // by the local offset.
            if (MaxAsLong - time < 24 * 60 * 60 * 1000) //1 day (!due to time zone!)
                return true;
            return false;
        }

        public static long DateTimeToLong(DateTime time)
        {
            // Example: 1970-01-01 00:00:01 UTC is 10,000,000 ticks past Timebase, and dividing by
            // 10000 gives 1000.
            return (time.ToUniversalTime().Ticks - Timebase) / Tickfactor;
        }

        public static DateTime LongToDateTime(long time)
        {
            return new DateTime(Timebase + time * Tickfactor).ToLocalTime();
        }
    }
}
