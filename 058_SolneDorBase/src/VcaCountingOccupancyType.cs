namespace SolneDor.Base
{
    /// <summary>Defines VcaCountingOccupancyType.</summary>
    public enum VcaCountingOccupancyType
    {
        /// <summary>
        /// AT_LEAST is zero, the default for unset DwellsType and OccupancyType.
        /// </summary>
        AT_LEAST,

        EXACTLY,

        NOT_MORE_THAN
    }
}
