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

        MODE_DAYS_PER_WEEK = 2
    }
}
