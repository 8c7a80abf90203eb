/*
 * Maps numeric codec identifiers to display names; the CodecNames enum lists codec types
 * separately, and IntToCodec does not use it.
 */
namespace Ocularis
{
  
    /// <summary>
    /// Helper class that encapsulates location of codec types.
    /// </summary>
    public class CodecUtil
    {
        /// <summary>
        /// Codec name enumeration.
        /// </summary>
        public enum CodecNames
        {
            JPEG,
            H264,
            MPEG4,
            MxPEG,
            H263,
            H265
        }

        /// <summary>
        /// Checks each known value in turn and falls back to "Unknown", so any unlisted code,
        /// including zero or negatives, gives that string; for example 0x8002 returns "H.264" with
        /// a dot, unlike the H264 enum member.
        /// </summary>
        public static string IntToCodec(int codec)
        {
            if (codec == 0x8001)
            {
                return "JPEG";
            }

            if (codec == 0x8002)
            {
                return "H.264";
            }

            if (codec == 0x8003)
            {
                return "MPEG4";
            }

            if (codec == 0x8004)
            {
                return "MxPEG";
            }

            if (codec == 0x8005)
            {
                return "H.263";
            }

            if (codec == 0x8006)
            {
                return "H.265";
            }

            if (codec == 1)
            {
                return "Decompressed BGR";
            }

            return "Unknown";
        }

    }
}
