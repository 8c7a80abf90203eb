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
        // Names that callers use beside the ones above. Another spelling, or the rule page's section of the frame, points at
        // that member; the others take values that no member had.
        Camera = 2,
        eSection = PARTIAL,
        eWholeFrame = WHOLE_FRAME,
        PerspectiveView = 4,
        Section = eSection,
        TopView = 5,
        Wholeframe = WHOLE_FRAME,
    }
}
