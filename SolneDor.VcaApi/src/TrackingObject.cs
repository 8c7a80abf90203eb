using System.Collections.Generic;
using System.Windows;

namespace SolneDor.VcaApi
{
    /// <summary>
    /// One tracked object in one frame. Positions are normalized to the image (0..1).
    /// </summary>
    public class TrackingObject
    {
        public long ID;

        /// <summary>
        /// The object's ID in the previous frame; -1 if it is new.
        /// </summary>
        public long IdInLastFrame = -1;

        public TrackingObjectClassification Classification = TrackingObjectClassification.Unknown;
        public TrackingObjectClassificationSubtypeHuman SubtypeHuman;
        public TrackingObjectClassificationSubtypeVehicle SubtypeVehicle;

        /// <summary>
        /// Age in seconds.
        /// </summary>
        public float Age;

        /// <summary>
        /// Index of the rule the object breaks; -1 for none.
        /// </summary>
        public int BreakingRule = -1;

        public List<long> ParentIds = new List<long>();

        public Rect Boundingbox;
        public Point CenterOfMass;
        public Point CenterOfFeet;

        public List<Point> HistoryPath = new List<Point>();
    }
}
