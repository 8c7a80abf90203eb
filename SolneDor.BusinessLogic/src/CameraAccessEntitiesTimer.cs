using System;
using System.Collections.Generic;
using System.Timers;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Contains the logic for triggering Updates of <see cref="CameraAccessEntitiesCache{TEntity}"/> Objects. 
    /// </summary>
    public class CameraAccessEntitiesTimer : IDisposable
    {
        private readonly ITimeService _timeService;
        private readonly Timer _timer;
        public Action TimeChanged { get; set; }

        public CameraAccessEntitiesTimer(ITimeService timeService = null)
        {
            _timeService = timeService ?? new DefaultTimeService();
            _timer = new Timer();
            _timer.Elapsed += OnTimerElapsed;
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }

        /// <summary>
        /// Sets the Interval for the next check.
        /// </summary>
        /// <param name="entities"></param>
        public void SetTimer(IEnumerable<CameraAccessEntity> entities)
        {
            // long.MaxValue means no entity has a future start or stop, so no timer is armed.
            var nextTimeStamp = GetNextCheckTimeStamp(entities);
            if (nextTimeStamp == long.MaxValue)
            {
                return;
            }

            // Turns the absolute timestamp into a delay from now, in the same unit as
            // TimeConversion.
            nextTimeStamp = nextTimeStamp - TimeConversion.DateTimeToLong(_timeService.Now);
            // Caps the wait at 1814400000 ms (21 days); a later change is caught by the next
            // rearm.
            _timer.Interval = Math.Min(nextTimeStamp, 1814400000L); //max value is 21 days in ms

            // The timer fires once per SetTimer, because OnTimerElapsed stops it before raising
            // TimeChanged.
            _timer.Start();
        }

        /// <summary>
        /// When the interval expires the next check is performed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            _timer.Stop();
            // Throws if no TimeChanged handler has been assigned.
            this.TimeChanged.Invoke();
        }

        /// <summary>
        /// Returns the next interesting point in time.
        /// </summary>
        /// <param name="entities"></param>
        protected static long GetNextCheckTimeStamp(IEnumerable<CameraAccessEntity> entities)
        {
            var currentTimeStamp = long.MaxValue;

            foreach (var entity in entities)
            {
                if (entity.IsCurrentlyActive())
                {
                    var retStop = entity.GetOldestStopTimeInTheFuture();
                    if (currentTimeStamp > retStop)
                    {
                        currentTimeStamp = retStop;
                    }
                }

                if (entity.IsScheduled())
                {
                    var retStart = entity.GetOldestStartTimeInTheFuture();
                    if (currentTimeStamp > retStart)
                    {
                        currentTimeStamp = retStart;
                    }
                }
            }

            return currentTimeStamp;
        }
    }
}
