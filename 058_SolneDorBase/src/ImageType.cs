namespace SolneDor.Base
{
    /// <summary>Defines ImageType.</summary>
    public enum ImageType
    {
        /// <summary>
        /// RGB is zero, the value of any unset ImageType field.
        /// </summary>
        RGB,

        GRAYSCALE
    }
}
