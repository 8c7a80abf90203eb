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
        NOT_SET
    }
}
