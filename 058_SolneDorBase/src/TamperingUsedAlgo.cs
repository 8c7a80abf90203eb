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
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Case1 = 3,
        Case2 = 4,
        CompareImageEdges = 5,
        CompareImageValues = 6,
        None = 7,
        NotClear = 8,
        NoneNeeded = 9,
    }
}
