namespace SolneDor.Base
{
    /// <summary>Defines VcaCountingOccupancyTime.</summary>
    public enum VcaCountingOccupancyTime
    {
        /// <summary>
        /// ANY is zero, the default for unset DwellsTimeType and OccupancyTimeType.
        /// </summary>
        ANY,

        SECONDS,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Any = ANY,
        LiveMode = 2,
        Seconds = SECONDS,
    }
}
