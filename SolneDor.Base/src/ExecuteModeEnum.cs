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
        // Names that callers use beside the ones above. The reference image comparison's modes point at the modes that its
        // configuration page stores (an interval of minutes, a time of day, days of the week); the others take values that no
        // member had.
        Daily = MODE_ON_TIME_DAY,
        Hourly = 4,
        Interval = MODE_ALL_MINUTE,
        interval = Interval,
        Weekly = MODE_DAYS_PER_WEEK,
    }
}
