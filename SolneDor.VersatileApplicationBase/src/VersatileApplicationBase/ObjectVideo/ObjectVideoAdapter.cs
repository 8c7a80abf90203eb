/*
 * Turns tracker OV_Target records into TrackingDataTarget objects by copying the bounding box,
 * centroid, footprint, classification, ids and parent ids field by field. ConvertTargets handles
 * one whole frame: it matches each incoming target to the previous frame's result by id, so the
 * target keeps its footprint history, and then passes that history to ConvertTarget.
 */
using GarneRia;
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;

namespace SolneDor.VersatileApplicationBase.ObjectVideo
{
    public class ObjectVideoAdapter
    {
        /// <summary>
        /// Returns null when ovt is null. Otherwise the output has the same length and order as
        /// ovt. A null old array, or an id with no match, gives an empty history.
        /// </summary>
        public static TrackingDataTarget[] ConvertTargets(OV_Target[] ovt, TrackingDataTarget[] old)
        {
            if (ovt == null)
            {
                return null;
            }
            TrackingDataTarget[] t_array = new TrackingDataTarget[ovt.Length];
            for (int i = 0; i < ovt.Length; i++)
            {
                List<System.Windows.Point> t_history = new List<System.Windows.Point>();
                if (old != null)
                {
                    // The loop does not stop at the first match, so if old holds the same id
                    // twice, the later entry's history is used.
                    for (int j = 0; j < old.Length; j++)
                    {
                        if (ovt[i].targetId == old[j].Id)
                        {
                            t_history = old[j].HistoryPath;
                        }
                    }
                }
                t_array[i] = ConvertTarget(ovt[i], t_history);
            }
            return t_array;
        }

        public static TrackingDataTarget ConvertTarget(OV_Target ovt, List<System.Windows.Point> history)
        {
            TrackingDataTarget t = new TrackingDataTarget();

            t.BoundingBox.X = ovt.boundingBox.x;
            t.BoundingBox.Y = ovt.boundingBox.y;
            t.BoundingBox.Width = ovt.boundingBox.width;
            t.BoundingBox.Height = ovt.boundingBox.height;

            t.Centroid.X = ovt.centroid.x;
            t.Centroid.Y = ovt.centroid.y;

            t.ClassificationType = (TrackingDataTargetClassification)ovt.classificationType;

            t.FootPrint.X = ovt.footPrint.x;
            t.FootPrint.Y = ovt.footPrint.y;

            t.Id = ovt.targetId;
            t.IdInLastFrame = ovt.equalId;
            // The current footprint goes first, so HistoryPath runs from newest to oldest.
            t.HistoryPath.Add(new System.Windows.Point(t.FootPrint.X, t.FootPrint.Y));

            // At most 200 earlier points are kept, so the path never exceeds 201 points. For
            // example, a 250-point history keeps its first (newest) 200 points, and the oldest 50
            // are dropped.
            if (history.Count < 200)
            {
                t.HistoryPath.AddRange(history);
            }
            else
            {
                t.HistoryPath.AddRange(history.GetRange(0, 200));
            }
            // Only the first count entries of targetIds are copied; any slots after that are
            // ignored.
            for (int i = 0; i < ovt.parentTargetIds.count; i++)
            {
                t.ParentTargetIds.Add(ovt.parentTargetIds.targetIds[i]);
            }

            return t;
        }

        /// <summary>
        /// Same copy as the overload above, but no footprint is added to HistoryPath.
        /// </summary>
        public static TrackingDataTarget ConvertTarget(OV_Target ovt)
        {
            TrackingDataTarget t = new TrackingDataTarget();

            t.BoundingBox.X = ovt.boundingBox.x;
            t.BoundingBox.Y = ovt.boundingBox.y;
            t.BoundingBox.Width = ovt.boundingBox.width;
            t.BoundingBox.Height = ovt.boundingBox.height;

            t.Centroid.X = ovt.centroid.x;
            t.Centroid.Y = ovt.centroid.y;

            t.ClassificationType = (TrackingDataTargetClassification)ovt.classificationType;

            t.FootPrint.X = ovt.footPrint.x;
            t.FootPrint.Y = ovt.footPrint.y;

            t.Id = ovt.targetId;
            t.IdInLastFrame = ovt.equalId;

            for (int i = 0; i < ovt.parentTargetIds.count; i++)
            {
                t.ParentTargetIds.Add(ovt.parentTargetIds.targetIds[i]);
            }

            return t;
        }

        [Obsolete]
        public static VcaRuleBase ConvertRuleBase(OV_Rule ovr)
        {
            return new VcaRuleBase();
        }
    }
}
