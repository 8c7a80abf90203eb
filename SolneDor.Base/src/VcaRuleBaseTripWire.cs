namespace SolneDor.Base
{
    /// <summary>Defines VcaRuleBaseTripWire.</summary>
    public class VcaRuleBaseTripWire : VcaRuleBase
    {
        #region Fields

        /// <summary>The crossing order.</summary>
        public VcaTripwireOrder CrossingOrder;

        /// <summary>The duration.</summary>
        public long Duration;

        /// <summary>The first direction.</summary>
        public VcaTripwireDirection FirstDirection;

        /// <summary>The second direction.</summary>
        public VcaTripwireDirection SecondDirection;
        #endregion
    }
}
