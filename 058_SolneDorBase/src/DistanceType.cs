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
        OLDSCHOOL
    }
}
