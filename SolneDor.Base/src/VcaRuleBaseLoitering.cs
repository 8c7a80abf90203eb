namespace SolneDor.Base
{
    /// <summary>Defines VcaRuleBaseLoitering.</summary>
    public class VcaRuleBaseLoitering : VcaRuleBase
    {
        #region Fields

        /// <summary>The start time.</summary>
        public long StartTime;
        #endregion
    }
}
