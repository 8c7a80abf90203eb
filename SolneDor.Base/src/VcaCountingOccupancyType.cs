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

        NOT_MORE_THAN,
        // Names that callers use beside the ones above. Another spelling, or the rule page's "not more than", points at that
        // member; the others take values that no member had.
        Arrival = 3,
        AtLeast = AT_LEAST,
        atLeast = AT_LEAST,
        AtLeat = 4,
        Departure = 5,
        Exactly = EXACTLY,
        exactly = EXACTLY,
        LessThan = 6,
        More = 7,
        noMoreThan = NOT_MORE_THAN,
        NotMoreThan = NOT_MORE_THAN,
        Occupancy = 9,
    }
}
