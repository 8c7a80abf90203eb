namespace SolneDor.Base.VCA
{
    /// <summary>
    /// How is the value (inverse mask array) stored
    /// </summary>
    public enum PixelValueType
    {
        /// <summary>
        /// As single bit vlaues (0|1)
        /// </summary>
        BINARYVALUE = 0,

        /// <summary>
        /// 如标准值
        /// </summary>
        BYTEVALUE = 1,
    }
}
