/*
 * Models a weekly schedule as per-day sorted lists of switching times, in milliseconds since
 * midnight, plus a separate list for holidays. IsInRange decides whether a moment lies inside an
 * active range. TimeToChangeState walks forward day by day to the next switching time. AddRange
 * inserts a new start/stop pair while keeping a day's list sorted. Holiday detection comes from
 * Calendar, and on a holiday the holiday row replaces the weekday row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class WeeklyTimeRange : ITimeRange
    {
        #region Protected Methods

        protected override string GetName()
        {
            return "WeeklyTimeRange<" + ID + ">";
        }

        #endregion Protected Methods

        #region Private Fields

        private const string CLASS_NAME = "WeeklyTimeRange";

        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(WeeklyTimeRange));
        #endregion Private Fields

        #region Public Constructors

        public WeeklyTimeRange()
        {
            Type = EntityType.TimeTable;
            MediaID = 19;
            // Eight rows: seven weekdays indexed by DayToInt and a final holiday row. Each row
            // starts as an empty array so lookups never meet null.
            Ranges = new long[8][];

            for (var day = 0; day < Ranges.Length; day++)
            {
                Ranges[day] = new long[0];
            }
        }

        #endregion Public Constructors

        #region Public Fields

        public const long MIN_VALUE = 0;              // The smallest value for a time range (0 milliseconds)
        /// <summary>
        /// 86400000 ms, one full day. It is the upper bound for range values and is also used in
        /// TimeToChangeState to carry an offset past midnight.
        /// </summary>
        public const long MAX_VALUE = 1000 * 60 * 60 * 24;		// The greatest value for a time range (24 hours)

        /// <summary>
        /// Switching times per day in milliseconds, structured as ranges[day][n]. <br/>
        /// * The first index is the day, 0 = Monday ... 6 = Sunday, the last entry holds the holiday ranges. <br/>
        /// * In the second index, even positions are range starts and odd positions are range ends.
        /// </summary>
		public long[][] Ranges;
        
        /// <summary>
        /// Die zusätzlichen Calendar-IDs der WeeklyTimeRange
        /// </summary>
        public List<long> CalendarIds = new List<long>();

        #endregion Public Fields

        #region Public Methods

        /// <summary>
        /// Convert a day to a int in range 0 ... 6 (0 = Monday, ..., 6 = Sunday)
        /// </summary>
        /// <param name="day"></param>
        /// <returns></returns>
        public static int DayToInt(DayOfWeek day)
        {
            // The value stays -1 only when day is not one of the seven defined DayOfWeek members.
            var intDay = -1;

            switch (day)
            {
                case DayOfWeek.Monday:
                    intDay = 0;
                    break;
                case DayOfWeek.Tuesday:
                    intDay = 1;
                    break;
                case DayOfWeek.Wednesday:
                    intDay = 2;
                    break;
                case DayOfWeek.Thursday:
                    intDay = 3;
                    break;
                case DayOfWeek.Friday:
                    intDay = 4;
                    break;
                case DayOfWeek.Saturday:
                    intDay = 5;
                    break;
                case DayOfWeek.Sunday:
                    intDay = 6;
                    break;
            }

            return intDay;
        }

        public override bool IsInRange(DateTime time, List<Calendar> calendars)
        {
            // Keeps only the time of day, in milliseconds since midnight; the date itself is
            // dropped.
            var t = new TimeSpan(0, time.Hour, time.Minute, time.Second, time.Millisecond);
            var day = DayToInt(time.DayOfWeek);
            var oTime = (long)t.TotalMilliseconds;
            // If any calendar marks the date as a holiday, the holiday row is used. An empty
            // calendar list always selects the weekday row.
            var weekDayRange = calendars.Any(c => c.IsHolidate(time)) ? Ranges[Ranges.Length - 1] : Ranges[day];

            // Finds the first switching time later than now; its index parity gives the state.
            // Example: row [28800000, 61200000] (08:00 to 17:00). At 12:00 the first larger entry
            // is index 1 (odd), so the result is true. At 07:00 it is index 0, so false. After
            // 17:00 nothing is larger, so false. At exactly 08:00 index 1 is hit, so starts are
            // inclusive and ends exclusive.
            for (var i = 0; i < weekDayRange.Length; i++)
            {
                if (weekDayRange[i] > oTime)
                {
                    return (i % 2 != 0);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the milliseconds from time to the first switching time at or after it, or -1
        /// when none remains. It relies on the row being sorted ascending.
        /// </summary>
        protected long CheckDay(long time, long[] ranges)
        {
            foreach (long range in ranges)
            {
                if (range >= time)
                {
                    return range - time;
                }
            }

            return -1;
        }

        public override DateTime TimeToChangeState(DateTime time, Calendar calendar)
        {
            //Figure out what day of the week we're on          
            var day = DayToInt(time.DayOfWeek);
            var t = new TimeSpan(0, time.Hour, time.Minute, time.Second, time.Millisecond);
            var oTime = (long)t.TotalMilliseconds;
            long newTime;

            //Loop through the following days
            int loopCounter = 0;
            var iTime = time;

            // Today is searched from the current time of day, so CheckDay returns a distance from
            // now.
            if (calendar.IsHolidate(iTime))
                newTime = CheckDay(oTime, Ranges[Ranges.Length - 1]);
            else
                newTime = CheckDay(oTime, Ranges[day]);

            // Following days are searched from midnight (0), so CheckDay returns the switching
            // time itself, not a distance. The search gives up after 365 days and then yields
            // DateTime.MaxValue.
            while (newTime == -1 && loopCounter < 365)
            {
                loopCounter++;

                //Go day by day
                day = (day + 1) % 7;
                // The modulo wraps Sunday (6) back to Monday (0).
                iTime += new TimeSpan(1, 0, 0, 0, 0);

                if (calendar.IsHolidate(iTime))
                    newTime = CheckDay(0, Ranges[Ranges.Length - 1]);
                else
                    newTime = CheckDay(0, Ranges[day]);

            }
            if (newTime < 0)
            {
                return DateTime.MaxValue;
            }

            // On a later day newTime is a time of day and must become an offset from oTime. If it
            // is earlier than oTime, the rest of today is added and one day fewer is counted;
            // otherwise oTime is subtracted. Example: Monday 20:00 (72000000), next start Tuesday
            // 08:00 (28800000), loopCounter 1. 28800000 + (86400000 - 72000000) = 43200000, which
            // is 12 h with 0 days, giving Tuesday 08:00.
            if (loopCounter > 0)
            { //The next switching time comes at the following day --> add additional days
                if (newTime < oTime)
                {
                    newTime += (MAX_VALUE - oTime);
                    loopCounter--;
                }
                else
                {
                    newTime -= oTime;
                }
            }

            // Splits the offset into hours, minutes, seconds and milliseconds for the TimeSpan.
            // Days are carried separately in loopCounter.
            var hours = (int)(newTime / (1000 * 60 * 60));
            newTime %= (1000 * 60 * 60);
            var minutes = (int)newTime / (1000 * 60);
            newTime %= (1000 * 60);
            var seconds = (int)newTime / 1000;
            var milliseconds = (int)newTime % 1000;

            // A zero split, for example when time lies exactly on a switching time today, restarts
            // the search one millisecond later so that switching time is not returned again.
            if (hours == 0 && minutes == 0 && seconds == 0 && milliseconds == 0)
            {
                return TimeToChangeState(time.AddMilliseconds(1), calendar);
            }

            return time + new TimeSpan(loopCounter, hours, minutes, seconds, milliseconds);


        }

        /// <summary>
        /// Each overload converts its arguments, DayOfWeek through DayToInt and TimeSpan to whole
        /// milliseconds, and all of them end in AddRange(int, long, long).
        /// </summary>
        public void AddRange(DayOfWeek day, TimeSpan start, TimeSpan stop)
        {
            AddRange(DayToInt(day), (long)start.TotalMilliseconds, (long)stop.TotalMilliseconds);
        }

        public void AddRange(int day, TimeSpan start, TimeSpan stop)
        {
            AddRange(day, (long)start.TotalMilliseconds, (long)stop.TotalMilliseconds);
        }

        public void AddRange(DayOfWeek day, long start, long stop)
        {
            AddRange(DayToInt(day), start, stop);
        }

        public void AddRange(int day, long start, long stop)
        {
            _log.Debug("Add Range", " [ " + day + " / " + start + " - " + stop + " ]");

            // Invalid input is logged as an error and ignored; no exception is thrown for it.
            if (day < 0 || day > 8)
            {
                _log.Error("Add Range", "Day must be in range 0 .. 8, but is [ " + day + " ]");
                return;
            }

            if (start < MIN_VALUE || start > MAX_VALUE)
            {
                _log.Error("Add Range", "start must be in range " + MIN_VALUE + " .. " + MAX_VALUE + ", but is [ " + start + " ]");
                return;
            }

            if (stop < MIN_VALUE || stop > MAX_VALUE)
            {
                _log.Error("Add Range", "stop must be in range " + MIN_VALUE + " .. " + MAX_VALUE + ", but is [ " + stop + " ]");
                return;
            }

            // Equal start and stop is rejected, so every stored range has a positive length.
            if (start >= stop)
            {
                _log.Error("Add Range", "start must be less than stop, but [ " + start + " >= " + stop + " ]");
                return;
            }

            var intersect = false;
            var r = Ranges[day];

            // Marks an overlap when an existing pair starts or ends at or after the new start, and
            // also starts at or before the new stop. Ranges that only touch count too: an existing
            // [0, 100] with a new start of 100 intersects.
            for (var j = 0; j < r.Length; j += 2)
            {
                if (r[j] >= start || r[j + 1] >= start)
                {
                    if (r[j] <= stop)
                    {
                        intersect = true;
                    }
                }
            }
            if (!intersect)
            {
                _log.Debug("Add Range", "No intersection");
                // The insertion point defaults to the end of the row, or is placed before the
                // first pair that starts after start. Example: row [100, 200, 500, 600] plus 300
                // to 400 gives index 2 and the row [100, 200, 300, 400, 500, 600].
                var start_i = r.Length;
                for (var j = 0; j < r.Length; j += 2)
                {
                    if (r[j] > start)
                    {
                        start_i = j;
                        break;
                    }
                }

                _log.Debug("Add Range", "Insert at " + start_i);
                // A new array two entries longer is built and then swapped into Ranges; the old
                // row array is not modified.
                var i = new long[r.Length + 2];
                Array.Copy(r, 0, i, 0, start_i);
                i[start_i] = start;
                i[start_i + 1] = stop;
                Array.Copy(r, start_i, i, start_i + 2, r.Length - start_i);

                Ranges[day] = i;
            }
            else
            {
                throw new NotImplementedException("Method [ AddRange ] with intersection not implemented");
            }
        }

        #endregion Public Methods
    }
}
