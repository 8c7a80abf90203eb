namespace SolneDor.Base
{
    /// <summary>
    /// Defines VideoCodec.
    /// </summary>
    public enum VideoCodec
    {
        /// <summary>MPEG4 codec</summary>
        MPEG4 = 5,

        /// <summary>H264 codec</summary>
        H264 = 6,
        /// <summary>
        /// No member has the value zero, so an unset VideoCodec field holds 0, which matches no
        /// name.
        /// </summary>
        H263 = 7,
        H263VCS = 8,

        /// <summary>MJPEG codec</summary>
        MJPEG = 10,
        MxPEG = 11,

        /// <summary>RTSP stream</summary>
        RTSP = 12,

        /// <summary>Unkown codec</summary>
        Unknown = 13,
        AVC1 = 17,
        H265 = 20,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Mpeg4Part2_Advanced_Simple_Profile = 21,
        RawYuv420p = 22,
        RawYuv422p = 23,
        VideoCodecH264 = H264,
        VideoCodecMJpeg = MJPEG,
        VideoCodecMpeg4 = MPEG4,
        VideoCodecRgb565le = 24,
        VideoCodecUnknown = Unknown,
    }
}
