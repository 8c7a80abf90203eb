/*
 * Codecs are numbered implicitly from Unknown 0 to H265 9, and aliases reuse those values; for
 * example, Mjpeg equals JPEG, which is 3.
 */
namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum MediaCodec { Unknown = 0, MPEG4, H264, JPEG, MxPEG, H263, G711ulaw, G711alaw, G726, H265,
        // the adapters' spellings
        Mpeg4 = MPEG4, Mjpeg = JPEG, MxPeg = MxPEG, G711uLaw = G711ulaw, G711aLaw = G711alaw, MediaCodecMJpeg = JPEG }
}
