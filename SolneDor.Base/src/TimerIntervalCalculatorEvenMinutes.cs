/*
 * Computes a timer due time that falls just after the next multiple of the interval, counted from
 * the top of the hour, and then repeats every interval.
 */
using System;

namespace SolneDor.Base
{
    public class TimerIntervalCalculatorEvenMinutes : ITimerIntervalCalculator
    {
        private TimeSpan _desiredInterval;
        private const int DUETIME_DELAY_IN_MILLISECONDS = 250;

        public TimerIntervalCalculatorEvenMinutes(TimeSpan desiredInterval)
        {
            _desiredInterval = desiredInterval;
        }

        public Tuple<int, int> GetDueTimeAndPeriod(DateTime startTime)
        {
            DateTime previousFullHour = this.GetPreviousFullHour(startTime);

            // Needs a positive interval, or this loop never ends. Example: 10:07:30 with 5 minutes
            // reaches 10:10, so the due time is 150,000 + 250 = 150,250 ms and the period is
            // 300,000; a start exactly on a boundary gives 250.
            while (previousFullHour < startTime)
            {
                previousFullHour += _desiredInterval;
            }

            int dueTime = (int)(previousFullHour - startTime).TotalMilliseconds + DUETIME_DELAY_IN_MILLISECONDS;
            int interval = (int)_desiredInterval.TotalMilliseconds;

            return new Tuple<int, int>(dueTime, interval);
        }

        private DateTime GetPreviousFullHour(DateTime time)
        {
            long millisecondsOfCurrentHour = time.Millisecond + 1000*time.Second + 60000*time.Minute;

            return time.AddMilliseconds(-1L*millisecondsOfCurrentHour);
        }
    }
}
