/*
 * Plain data holder for a region's identifier, name, ratio and threshold.
 */
namespace SolneDor.Base
{
    public class TrackingDataMotionDetectionRegion
    {
        public long RegionID = 0;
        public string RegionName;
        public double Ratio = 0.0;
        public double Threshold = 0.0;
    }
}
