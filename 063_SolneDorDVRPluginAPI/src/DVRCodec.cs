namespace SolneDor.DVRPluginAPI
{
    /// <summary>
    /// This enum contains the possible kinds of video codec, his plugins can handle
    /// </summary>
    public enum DVRCodec
    {
        /// <summary>
        /// UNKNOWN is value 0, so it is the default for an unset field.
        /// </summary>
        UNKNOWN,
        JPEG,
        MPEG4,
        MPEG4_IREF,
        H264,
        H263
    }
}
