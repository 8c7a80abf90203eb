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
    }
}
