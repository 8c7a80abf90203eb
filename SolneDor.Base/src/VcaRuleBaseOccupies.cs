namespace SolneDor.Base
{
    /// <summary>Defines VcaRuleBaseOccupies.</summary>
    public class VcaRuleBaseOccupies : VcaRuleBase
    {
        #region Fields

        /// <summary>The data only.</summary>
        public bool DataOnly;

        /// <summary>The number of people.</summary>
        public long NumberOfPeople;

        /// <summary>The occupancy time.</summary>
        public long OccupancyTime;

        /// <summary>The occupancy time type.</summary>
        public VcaCountingOccupancyTime OccupancyTimeType;

        /// <summary>The occupancy type.</summary>
        public VcaCountingOccupancyType OccupancyType;
        #endregion
    }
}
