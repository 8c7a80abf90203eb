using System;

namespace SolneDor.Base
{
    public static class DateTimeExtensions
    {

        /// <summary>
        /// The time as timestamp, see TimeConversion.DateTimeToLong.
        /// </summary>
        public static long DateTimeToLong(this DateTime date)
        {
            return TimeConversion.DateTimeToLong(date);
        }

        /// <summary>
        /// Gets DateTime of the first day of the month in the current DateTime instance
        /// </summary>
        public static DateTime GetFirstOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// Gets DateTime of the last day of the month in the current DateTime instance
        /// </summary>
        public static DateTime GetLastOfMonth(this DateTime date)
        {
            DateTime firstOfMonth = GetFirstOfMonth(date);
            firstOfMonth = firstOfMonth.AddMonths(1);
            return firstOfMonth.AddDays(-1);

        }


    }
}
