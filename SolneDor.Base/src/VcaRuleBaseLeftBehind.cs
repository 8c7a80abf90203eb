namespace SolneDor.Base
{
    /// <summary>Defines VcaRuleBaseLeftBehind.</summary>
    public class VcaRuleBaseLeftBehind : VcaRuleBase
    {
        #region Fields

        /// <summary>The start time.</summary>
        public long StartTime;
        #endregion
    }
}
