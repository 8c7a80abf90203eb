/*
 * Enumerates the periods, from all-time to yearly, over which an actual count is accumulated, each
 * tagged with a localization key for its display text.
 */
namespace SolneDor.Base.VCA
{
    public enum VcaTypeOfAccumulation
    {
        [LocalizedDescription("Vca_Config_Rule_DisplayActualCount_All")]
        ALL = 0,
        [LocalizedDescription("Vca_Config_Rule_DisplayActualCount_Hourly")]
        HOURLY = 1,
        [LocalizedDescription("Vca_Config_Rule_DisplayActualCount_Daily")]
        DAILY = 2,
        [LocalizedDescription("Vca_Config_Rule_DisplayActualCount_Weekly")]
        WEEKLY = 3,
        [LocalizedDescription("Vca_Config_Rule_DisplayActualCount_Monthly")]
        MONTHLY = 4,
        [LocalizedDescription("Vca_Config_Rule_DisplayActualCount_Yearly")]
        YEARLY = 5
    }
}
