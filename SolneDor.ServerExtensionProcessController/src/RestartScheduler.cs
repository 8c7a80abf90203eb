using System;
using System.Threading;
using SolneDor.Base;

namespace SolneDor.ServerExtensionProcessController
{
    /// <summary>
    /// Computes the next restart time and arms a caller-owned timer for it. Only the hour, minute
    /// and second of the given time are used; the date part is ignored.
    /// </summary>
    internal class RestartScheduler
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(RestartScheduler));

        /// <summary>
        /// Schedules next restart on specified day of week and hour
        /// </summary>
        /// <param name="timer"> Timer for restart </param>
        /// <param name="day"> Day for restart </param>
        /// <param name="time"> Time for restart </param>
        /// <returns> Schedule Date and Time </returns>
        public static DateTime ScheduleWeekly(System.Threading.Timer timer, DayOfWeek day, DateTime time)
        {
            var duetime = TimeSpan.Zero;
            DateTime t = DateTime.Now;
            DateTime d = new DateTime(t.Year, t.Month, t.Day, time.Hour, time.Minute, time.Second);
            // If today's time has already passed, start the search tomorrow. Otherwise a restart
            // could be scheduled for a moment that is already over.
            if (d < t)
            {
                d = d.AddDays(1);
            }
            // Steps forward at most six days to reach the requested weekday. Example: it is Wed
            // 10:00 and the target is Mon 03:00. Wed 03:00 has passed, so the search starts at Thu
            // 03:00 and ends at Mon 03:00.
            while (d.DayOfWeek != day)
            {
                d = d.AddDays(1);
            }
            if (Log.IsInfoEnabled())
            {
                Log.Info("ScheduleWeekly", "Scheduling next restart to [" + d.ToString("ddd, dd.MM.yyyy HH:mm:ss") + "]");
            }
            duetime = d - DateTime.Now;
            // A period of -1 fires the timer once, so the caller must schedule again after each
            // restart.
            timer.Change((long)duetime.TotalMilliseconds, -1);
            return d;
        }


        /// <summary>
        /// Schedules next restart on specified day in month and hour
        /// </summary>
        /// <param name="timer"> Timer for restart </param>
        /// <param name="dayInMonth">Day in a Month on which the restart should happen, if exceeds Month than set to last day of month.</param>
        /// <param name="time">Time of the restart</param>
        /// <returns> Schedule Date and Time </returns>
        public static DateTime ScheduleMonthly(System.Threading.Timer timer, int dayInMonth, DateTime time)
        {
            var duetime = TimeSpan.Zero;
            DateTime t = DateTime.Now;
            // Falls back to 28, a day that exists in every month, if the month length cannot be
            // read.
            int lastDayInMonth = 28;
            try
            {
                lastDayInMonth = DateTime.DaysInMonth(t.Year, t.Month);
            }
            catch (Exception ex)
            {
                Log.Error("ScheduleMonthly", "DateTime.DaysInMonth crashed. Params: [year=" + t.Year.ToString() + ",month={1}]" + t.Month.ToString());
                Log.Error("ScheduleMonthly", ex.Message);
            }
            // Clamps the day to the month's length. Example: day 31 in April becomes 30.
            int dayThisMonth = dayInMonth;
            if (lastDayInMonth < dayInMonth)
                dayThisMonth = lastDayInMonth;

            DateTime d = new DateTime(t.Year, t.Month, dayThisMonth, time.Hour, time.Minute, time.Second);
            // If this month's date has passed, use the same day next month, clamped again for that
            // month. Example: day 31 on Jan 31 after the hour becomes Feb 28, or Feb 29 in a leap
            // year.
            if (d < t)
            {
                DateTime thisDateNextMonth = t.AddMonths(1);
                lastDayInMonth = DateTime.DaysInMonth(thisDateNextMonth.Year, t.AddMonths(1).Month);

                if (lastDayInMonth < dayInMonth)
                    dayInMonth = lastDayInMonth;

                d = new DateTime(thisDateNextMonth.Year, t.AddMonths(1).Month, dayInMonth, time.Hour, time.Minute, time.Second);
            }

            if (Log.IsInfoEnabled())
            {
                Log.Info("ScheduleMonthly", "Scheduling next restart to [" + d.ToString("ddd, dd.MM.yyyy HH:mm:ss") + "]");
            }
            duetime = d - DateTime.Now;
            timer.Change((long)duetime.TotalMilliseconds, -1);
            return d;
        }


    }
}
