/*
 * Lists the audio and video codecs a media frame can report. Every value is explicit, so
 * reordering members leaves stored numbers unchanged. Values 14–16, 18 and 19 stay unassigned.
 */
namespace Lanratra.Media.Contract.Enums
{
    /// <summary>
    /// All available codecs.
    /// </summary>
    public enum Codec
    {
        Unknown = 0,
        G711µLaw = 1,
        G726 = 2,
        AAC = 3,
        PCM = 4,
        MPEG4 = 5,
        H264 = 6,
        H263 = 7,
        H263VCS = 8,
        G711aLaw = 9,
        MJPEG = 10,
        MxPEG = 11,
        RTSP = 12,
        Undefined = 13,
        AVC1 = 17,
        H265 = 20,
        // Other spellings that callers use.
        G711_uLaw = G711µLaw,
        G711_aLaw = G711aLaw,
        MXPEG = MxPEG,
    }
}
