namespace SolneDor.Base
{
    /// <summary>Defines VcaAdditionalFilterTypes.</summary>
    public enum VcaAdditionalFilterTypes
    {
        /// <summary>The salience.</summary>
        SALIENCE,

        /// <summary>The maximum size change.</summary>
        MAXIMUM_SIZE_CHANGE,
    }
}
