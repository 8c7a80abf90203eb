namespace SolneDor.Base
{
    /// <summary>Defines ExecuteModeEnum.</summary>
    public enum ExecuteModeEnum
    {
        /// <summary>
        /// Zero is the default, so an unset ExecutionMode means MODE_ALL_MINUTE.
        /// </summary>
        MODE_ALL_MINUTE = 0,

        MODE_ON_TIME_DAY = 1,

        MODE_DAYS_PER_WEEK = 2,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Daily = 3,
        Hourly = 4,
        Interval = 5,
        interval = Interval,
        Weekly = 6,
    }
}
