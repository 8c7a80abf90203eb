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
        YEARLY
    }
}
