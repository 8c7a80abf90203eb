namespace SolneDor.Base
{
    /// <summary>Defines PixelValueType.</summary>
    public enum PixelValueType
    {
        // specifies which value to use

        /// <summary>BINARYVALUE.</summary>
        BINARYVALUE,

        /// <summary>BYTEVALUE.</summary>
        BYTEVALUE
    }
}
