namespace SolneDor.Base
{
    /// <summary>The tampering used algo name.</summary>
    public enum TamperingUsedAlgo
    {
        /// <summary>The edge in bg image.</summary>
        EDGE_IN_BG_IMAGE,

        /// <summary>The empty bg image.</summary>
        EMPTY_BG_IMAGE,

        /// <summary>The not set.</summary>
        NOT_SET,
        // Names that callers use beside the ones above. The tampering detection's two cases and the configuration page's two
        // comparisons point at the member they stand for: the ratio against a reference with edges (Case1, CompareImageValues)
        // and the absolute count against a nearly empty reference (Case2, CompareImageEdges); the others take values that no
        // member had.
        Case1 = EDGE_IN_BG_IMAGE,
        Case2 = EMPTY_BG_IMAGE,
        CompareImageEdges = EMPTY_BG_IMAGE,
        CompareImageValues = EDGE_IN_BG_IMAGE,
        None = 7,
        NotClear = 8,
        NoneNeeded = 9,
    }
}
