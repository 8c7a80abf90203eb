namespace SolneDor.Base
{
    /// <summary>Enumeration of a possible distance type for tracking.</summary>
    public enum DistanceType
    {
        /// <summary>The euclidean.</summary>
        EUCLIDEAN,

        /// <summary>The euclidean approx.</summary>
        EUCLIDEAN_APPROX,

        /// <summary>The manhattan.</summary>
        MANHATTAN,

        /// <summary>The oldschool.</summary>
        OLDSCHOOL,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        EuclideanDistance = 4,
    }
}
