/*
 * Pairs a detection region with its per-pixel mask, 0xff inside the polygon and 0x00 outside.
 */
using SolneDor.Base;

namespace SolneDor.Media
{
    public class MotionDetectionBinaryRegionMask
    {
        public VideoAnalysisMotionDetectionRegion CorrespondingRegion;

        public byte[] Mask;

        public MotionDetectionBinaryRegionMask()
        {
        }
    }
}
