namespace SolneDor.Base
{
    /// <summary>Defines PixelValueType.</summary>
    public enum PixelValueType
    {
        // specifies which value to use

        /// <summary>BINARYVALUE.</summary>
        BINARYVALUE,

        /// <summary>BYTEVALUE.</summary>
        BYTEVALUE,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Gray = 2,
        Grey3Channel = 3,
        PixelValue_Triple = 4,
    }
}
