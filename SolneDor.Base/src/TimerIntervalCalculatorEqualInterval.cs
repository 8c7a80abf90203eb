/*
 * Returns the configured interval as both due time and period and ignores startTime, so ticks fall
 * one interval apart from when the timer starts; for example, 1.5 s gives 1500 and 1500.
 */
using System;

namespace SolneDor.Base
{
    public class TimerIntervalCalculatorEqualInterval : ITimerIntervalCalculator
    {
        private TimeSpan _desiredInterval;

        public TimerIntervalCalculatorEqualInterval(TimeSpan desiredInterval)
        {
            _desiredInterval = desiredInterval;
        }

        public Tuple<int, int> GetDueTimeAndPeriod(DateTime startTime)
        {
            int dueTime = (int)_desiredInterval.TotalMilliseconds;
            int interval = dueTime;
            
            return new Tuple<int, int>(dueTime, interval);
        }
    }
}
