/*
 * Pairs a detection region with its pixel mask, 255 inside and 0 outside.
 */
using SolneDor.Base;

namespace SolneDor.Media.ServerBasedMotionDetection
{
    public class MotionDetectionBinaryRegionMask
    {
        public VideoAnalysisMotionDetectionRegion CorrespondingRegion;
        public byte[] Mask;
    }
}
