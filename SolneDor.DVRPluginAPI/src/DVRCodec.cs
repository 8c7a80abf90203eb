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
        H263,
        PCM,
        MxPEG,
        RAW_YUV420P,
        RAW_YUV422P,
        // Other spellings of the values above, used by plug-ins written against other versions of this API.
        Unknown = UNKNOWN, MPEG4IFrame = MPEG4_IREF
    }
}
