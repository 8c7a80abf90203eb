/*
 * Describes one tracked object in a frame: its identity, classification, motion, geometry, history
 * path and predicted future states. Copy returns an instance with fresh lists, so adding or
 * removing list items on one object leaves the other unchanged.
 */
using Lanratra.Analytics.Contract.Enums;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Lanratra.Analytics.Contract.DataClasses
{
    public class ObjectTrackingData
    {
        public long Id { get; set; }
        /// <summary>
        /// IdInLastFrame, PredictInMs and BreakingRule start at -1 rather than 0 until a back-end
        /// sets them.
        /// </summary>
        public long IdInLastFrame { get; set; } = -1;
        public ObjectTrackingClassification Classification { get; set; } = ObjectTrackingClassification.UNKNOWN;
        public ObjectTrackingClassificationSubtypeHuman SubtypeHuman { get; set; } = ObjectTrackingClassificationSubtypeHuman.UNKNOWN;
        public ObjectTrackingClassificationSubtypeVehicle SubtypeVehicle { get; set; } = ObjectTrackingClassificationSubtypeVehicle.UNKNOWN_VEHICLE;
        
        /// <summary>
        /// Tuple is immutable, so Copy can share this instance safely by reference.
        /// </summary>
        public Tuple<float, float> Velocity { get; set; } = new Tuple<float, float>(0, 0);
        public float Age { get; set; }
        public List<long> ParentIds { get; set; } = new List<long>();

        public int BreakingRule { get; set; } = -1;

        public Rect BoundingBox { get; set; }
        public Point CenterOfHead { get; set; }
        public Point CenterOfMass { get; set; }
        public Point CenterOfFeet { get; set; }

        //predictions:
        public long PredictInMs { get; set; } = -1;
        /// <summary>
        /// Each entry is itself an ObjectTrackingData, and Copy puts the same entry objects into
        /// its new list, so the entries themselves stay shared with the source.
        /// </summary>
        public List<ObjectTrackingData> PredictProperties { get; set; } = new List<ObjectTrackingData>();

        public List<Point> HistoryPath { get; set; } = new List<Point>();

        public ObjectTrackingData() { }

        public ObjectTrackingData(long id)
        {
            Id = id;
        }

        /// <summary>This function will create completely new copies of
        /// all fields, including lists.</summary>
        public ObjectTrackingData Copy()
        {
            // Rect and Point are structs, so the initializer copies these values outright.
            ObjectTrackingData c = new ObjectTrackingData()
            {
                IdInLastFrame = this.IdInLastFrame,
                Classification = this.Classification,
                Id = this.Id,
                PredictInMs = this.PredictInMs,
                Age = this.Age,
                BoundingBox = this.BoundingBox,
                BreakingRule = this.BreakingRule,
                CenterOfFeet = this.CenterOfFeet,
                CenterOfHead = this.CenterOfHead,
                CenterOfMass = this.CenterOfMass,
            };
            // The parameterless constructor already created empty lists, so AddRange fills those
            // new lists instead of reusing the source's list references.
            c.HistoryPath.AddRange(this.HistoryPath);
            c.ParentIds.AddRange(this.ParentIds);
            c.PredictProperties.AddRange(this.PredictProperties);
            c.SubtypeHuman = this.SubtypeHuman;
            c.SubtypeVehicle = this.SubtypeVehicle;
            c.Velocity = this.Velocity;
            return c;
        }
    }
}
