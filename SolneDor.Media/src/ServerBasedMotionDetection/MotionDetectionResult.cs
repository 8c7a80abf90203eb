/*
 * Holds one region's motion outcome: whether the share of changed pixels reached the region's
 * threshold, and that share itself in Value.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Media.ServerBasedMotionDetection
{
    public class MotionDetectionResult
    {
        public bool OverThreshold;
        public float Value;
        public string NameOfRegion = String.Empty;
        public long RegionID;
        public double Threshold;

        public MotionDetectionResult()
        {
            
        }

        public MotionDetectionResult(bool over)
        {
            this.OverThreshold = over;
        }

        public MotionDetectionResult(bool over, float value)
        {
            this.OverThreshold = over;
            this.Value = value;
        }

        /// <summary>
        /// Value becomes Ratio; RegionID and Threshold are set by no constructor, so they stay 0
        /// unless a caller assigns them.
        /// </summary>
        public TrackingDataMotionDetectionRegion GetTrackingData()
        {
            return new TrackingDataMotionDetectionRegion()
                       {
                           Ratio = this.Value,
                           RegionID = this.RegionID,
                           RegionName = this.NameOfRegion,
                           Threshold = this.Threshold,
                       };
        }
    }
}
