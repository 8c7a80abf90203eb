namespace SolneDor.Base
{
    /// <summary>Defines VcaCountingOccupancyTime.</summary>
    public enum VcaCountingOccupancyTime
    {
        /// <summary>
        /// ANY is zero, the default for unset DwellsTimeType and OccupancyTimeType.
        /// </summary>
        ANY,

        SECONDS
    }
}
