/*
 * Lists the video encoders an export can select, and the alternative names some callers use. Each
 * name alias shares its target's numeric value, so both names compare equal and store the same
 * number. Because lookups of a Description read the attribute on the named field, each alias
 * repeats its target's text. From NONE as 0, the values count up to PCM_Signed as 11.
 */
using System.ComponentModel;

namespace Lanratra.Media.Contract.Enums
{
    /// <summary>
    /// All available encoders.
    /// </summary>
    public enum AviEncoder
    {
        [Description("")]
        NONE,
        [Description("DV Video Encoder")]
        DV_ENCODER,
        [Description("Xvid MPEG-4 Codec")]
        XVID_ENCODER,
        [Description("MJPEG Compressor")]
        MJPEG_COMPRESSOR,
        [Description("Cinepak Codec by Radius")]
        CINEPAK,
        [Description("Microsoft Video 1")]
        MICROSOFT_V1,
        [Description("ffdshow Video Codec")]
        FFD_SHOW,
        [Description("Lanratra Encoder")]
        LANRATRA_ENCODER,
        [Description("Uncompressed")]
        UNCOMPRESSED,
        /// <summary>
        /// These last three members carry no Description attribute, so a description lookup finds
        /// nothing for them.
        /// </summary>
        NothingCompressedRGB,
        Internal,
        PCM_Signed,

        // Other spellings that callers use; each keeps its member's description.
        [Description("")]
        NoEncoder = NONE,
        [Description("Xvid MPEG-4 Codec")]
        Xvid = XVID_ENCODER,
        [Description("MJPEG Compressor")]
        MJPEG = MJPEG_COMPRESSOR,
        [Description("Lanratra Encoder")]
        LanratraEncoder = LANRATRA_ENCODER,
        [Description("Uncompressed")]
        UncompressedRGB = UNCOMPRESSED,
    }
}
