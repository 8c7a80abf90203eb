namespace SolneDor.Base
{
    using System.Windows;

    /// <summary>Defines VcaViewType.</summary>
    public enum VcaViewType
    {
        /// <summary>
        /// WHOLE_FRAME is zero, but VcaRuleBase initialises its ViewType to PARTIAL.
        /// </summary>
        WHOLE_FRAME = 0, 

        PARTIAL,
    }
}
