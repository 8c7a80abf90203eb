namespace SolneDor.Base
{
    /// <summary>
    /// Defines VcaTypeOfAccumulation.
    /// </summary>
    public enum VcaTypeOfAccumulation
    {
        /// <summary>ALL.</summary>
        [LocalizedDescription("Vca_Config_Rule_DisplayActualCount_All")]
        ALL,

        /// <summary>HOURLY.</summary>
        [LocalizedDescription("Vca_Config_Rule_DisplayActualCount_Hourly")]
        HOURLY,

        /// <summary>DAILY.</summary>
        [LocalizedDescription("Vca_Config_Rule_DisplayActualCount_Daily")]
        DAILY,

        /// <summary>WEEKLY.</summary>
        [LocalizedDescription("Vca_Config_Rule_DisplayActualCount_Weekly")]
        WEEKLY,

        /// <summary>MONTHLY.</summary>
        [LocalizedDescription("Vca_Config_Rule_DisplayActualCount_Monthly")]
        MONTHLY,

        /// <summary>YEARLY.</summary>
        [LocalizedDescription("Vca_Config_Rule_DisplayActualCount_Yearly")]
        YEARLY,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Decrement = 6,
        enEntries = 7,
        enExits = 8,
        enNone = 9,
        enOccupancy = 10,
        enTotalCount = 11,
        enTrigger = 12,
        Increment = 13,
        None = 14,
        ObjectDirectionNeg = 15,
        ObjectDirectionPos = 16,
        ObjectRemaining = 17,
        ObjectRemainingIn = 18,
        ObjectRemainingOpen = 19,
        Reset = 20,
        ResetAfterNHours = 21,
        ResetAfterNImages = 22,
        ResetAfterNMinutes = 23,
        ResetAfterNObjects = 24,
        ResetAfterNSeconds = 25,
        ResetManually = 26,
        Start = 27,
        Stop = 28,
    }
}
