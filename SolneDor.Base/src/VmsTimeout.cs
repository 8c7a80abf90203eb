using SolneDor.Base.Configuration;
using System;

namespace SolneDor.Base
{
    /// <summary>
    /// Represents a timeout in MilliSeconds.
    /// </summary>
    public class VmsTimeout
    {
        /// <summary>
        /// Injected so tests can control the clock; every elapsed check reads Now through it.
        /// </summary>
        private readonly ITimeService _timeService;

        /// <summary>
        /// Gets a <see cref="VmsTimeout"/> for the specified timeout value stored in the local Base configuration.
        /// </summary>
        public static VmsTimeout Default
        {
            // Each access builds a new instance whose start is the moment of the call, so the
            // countdown never begins earlier.
            get { return new VmsTimeout(ConfigurationManager.Conf.Timeout); }
        }

        /// <summary>
        /// The duration in Milliseconds.
        /// </summary>
        public int Duration { get; private set; }

        /// <summary>
        /// The starting timestamp.
        /// </summary>
        public long StartTimestamp { get; private set; }

        /// <summary>
        /// Gets the end timestamp.
        /// </summary>
        public long EndTimestamp
        {
            // Timestamps are in the unit produced by TimeConversion.DateTimeToLong, to which
            // Duration in milliseconds is added directly.
            get { return StartTimestamp + Duration; }
        }

        /// <summary>
        /// Gets the remaining Milliseconds until this timeout is elapsed.
        /// </summary>
        public int RemainingMilliseconds
        {
            // Clamped at zero so an elapsed timeout reports 0 rather than a negative value.
            get { return (int)Math.Max(0, EndTimestamp - TimeConversion.DateTimeToLong(_timeService.Now)); }
        }

        /// <summary>
        /// Gets a value that indicates whether the duration is elapsed.
        /// </summary>
        public bool IsElapsed
        {
            // Elapsed exactly at EndTimestamp, not one tick later.
            get { return TimeConversion.DateTimeToLong(_timeService.Now) >= EndTimestamp; }
        }

        /// <summary>
        /// Initializes a new instance using the specified duration. The start timestamp is set to the current time.
        /// </summary>
        /// <param name="duration">Duration in Milliseconds.</param>
        public VmsTimeout(int duration)
            : this(duration, new DefaultTimeService())
        {
        }

        /// <summary>
        /// Initializes a new instance using the specified duration. The start timestamp is set to the current time.
        /// </summary>
        /// <param name="duration">Duration in Milliseconds.</param>
        /// <param name="timeService">The time service to use that provides the current time.</param>
        public VmsTimeout(int duration, ITimeService timeService)
        {
            this._timeService = timeService;
            // The start is fixed once here; reading the timeout later never restarts it.
            StartTimestamp = TimeConversion.DateTimeToLong(this._timeService.Now);
            Duration = duration;
        }

        /// <summary>
        /// Magnifies a <see cref="VmsTimeout"/>.
        /// </summary>
        /// <param name="timeout">Timeout.</param>
        /// <param name="factor">Factor.</param>
        /// <returns>Magnified VmsTimeout or NULL, if timeout is NULL or factor &lt;= 0.</returns>
        public static VmsTimeout operator *(VmsTimeout timeout, int factor)
        {
            // The result is a new timeout starting now, not at the original start. Example: a 500
            // ms timeout times 3 gives a fresh 1500 ms timeout.
            return timeout != null && factor > 0 ? new VmsTimeout(timeout.Duration * factor) : null;
        }

        /// <summary>
        /// Creates a <see cref="VmsTimeout"/> from the specified second value.
        /// </summary>
        /// <param name="seconds">Seconds.</param>
        /// <returns>VmsTimeout with the specified duration.</returns>
        public static VmsTimeout FromSeconds(int seconds)
        {
            // Example: 5 seconds becomes a duration of 5000 ms.
            return new VmsTimeout(seconds * 1000);
        }

        public override string ToString()
        {
            return string.Format("{0} {1}ms duration, {2} ms remaining until {3} ({4})", GetType().Name,
                Duration, RemainingMilliseconds, EndTimestamp, TimeConversion.LongToDateTime(EndTimestamp));
        }
    }
}
