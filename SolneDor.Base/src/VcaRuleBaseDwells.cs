namespace SolneDor.Base
{
    /// <summary>Defines VcaRuleBaseDwells.</summary>
    public class VcaRuleBaseDwells : VcaRuleBase
    {
        #region Fields

        /// <summary>The data only.</summary>
        public bool DataOnly;

        /// <summary>The dwell duration.</summary>
        public int DwellDuration;

        /// <summary>The type of the dwells.</summary>
        public VcaCountingOccupancyType DwellsType;

        /// <summary>The dwells time type.</summary>
        public VcaCountingOccupancyTime DwellsTimeType;

        /// <summary>The number of people.</summary>
        public int NumberOfPeople;
        #endregion
    }
}
