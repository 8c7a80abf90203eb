namespace SolneDor.Base
{
    /// <summary>Defines ImageType.</summary>
    public enum ImageType
    {
        /// <summary>
        /// RGB is zero, the value of any unset ImageType field.
        /// </summary>
        RGB,

        GRAYSCALE,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        ColorImage = RGB,
        Grayscale = GRAYSCALE,
        GreyImage = GRAYSCALE,
        RGBImage = RGB,
        Undefined = 2,
    }
}
