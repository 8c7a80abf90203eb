/*
 * Translates TimeRange values into millisecond durations and localized display texts; NEVER and
 * any unlisted value map to -1 and to the Never text.
 */
using System;
using SolneDor.TextResources;

namespace SolneDor.Base
{
    public static class TimeRangeExtentions
    {
        /// <summary>
        /// ONE_HOUR gives 1 * 3,600,000 = 3,600,000, ONE_DAY gives 86,400,000 and ONE_WEEK gives 7
        /// * 86,400,000 = 604,800,000. These int products stay below int.MaxValue before they widen
        /// to long.
        /// </summary>
        public static long ToMilliseconds(this TimeRange key)
        {
            switch (key)
            {
                case TimeRange.ONE_HOUR:
                    return new TimeSpan(0,1,0,0).Hours * 60 * 60 * 1000;
                case TimeRange.ONE_DAY:
                    return new TimeSpan(1,0,0,0).Days * 24 * 60 * 60 * 1000;
                case TimeRange.ONE_WEEK:
                    return new TimeSpan(7,0,0,0).Days * 24 * 60 * 60 * 1000;
                case TimeRange.NEVER:
                default:
                    return -1;
            }
        }

        public static string GetLocalizedString(this TimeRange key)
        {
            switch (key)
            {
                case TimeRange.ONE_HOUR:
                    return Resource1.DeviceManagementInformation_TimeRange_OneHour;
                case TimeRange.ONE_DAY:
                    return Resource1.DeviceManagementInformation_TimeRange_OneDay;
                case TimeRange.ONE_WEEK:
                    return Resource1.DeviceManagementInformation_TimeRange_OneWeek;
                case TimeRange.NEVER:
                default:
                    return Resource1.DeviceManagementInformation_TimeRange_Never;
            }
        }
    }
}
