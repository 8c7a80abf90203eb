/*
 * Relabels an unspecified-kind DateTime as UTC without shifting its value; Local and Utc values
 * are returned unchanged.
 */
using System;

namespace MessageTypes
{
    public class TimeUtility
    {
        public static DateTime FixKind(DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Unspecified)
            {
                return DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            }

            return dateTime;
        }
    }
}
