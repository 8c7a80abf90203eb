/*
 * Converts tracker targets of type OV_Target into TrackingDataTarget objects. ConvertTargets maps
 * the targets of a whole frame and carries each target's path over from the previous frame's
 * results by matching ids. ConvertTarget copies box, centroid, footprint, class, ids and parent
 * ids, and puts the current footprint in front of that path. A second ConvertTarget overload does
 * the same without any path.
 */
using System.Collections.Generic;
using System.Windows;
using SolneDor.Base;
using TrackingDataTarget = SolneDor.Base.TrackingDataTarget;
using System;
using GarneRia;

namespace SolneDor.VersatileApplicationBase
{
    public class ObjectVideoAdapter
    {
        public static TrackingDataTarget[] ConvertTargets(OV_Target[] ovt, TrackingDataTarget[] old)
        {
            // A null input gives null; a null old array only means that no target has a previous
            // path.
            if (ovt == null)
            {
                return null;
            }
            TrackingDataTarget[] ret = new TrackingDataTarget[ovt.Length];
            for (int i = 0; i < ovt.Length; i++)
            {
                List<Point> history = new List<Point>();
                if (old != null)
                {
                    // If several old targets share the id, the last match supplies the path;
                    // targets with no match start with an empty path.
                    for (int j = 0; j < old.Length; j++)
                    {
                        if (ovt[i].targetId == (ulong) old[j].Id)
                        {
                            history = old[j].HistoryPath;
                        }
                    }
                }
                ret[i] = ConvertTarget(ovt[i],history);
            }
            return ret;
        }

        public static TrackingDataTarget ConvertTarget(OV_Target ovt, List<Point> history)
        {
            TrackingDataTarget ret = new TrackingDataTarget();
            ret.BoundingBox.X = ovt.boundingBox.x;
            ret.BoundingBox.Y = ovt.boundingBox.y;
            ret.BoundingBox.Width = ovt.boundingBox.width;
            ret.BoundingBox.Height = ovt.boundingBox.height;

            ret.Centroid.X = ovt.centroid.x;
            ret.Centroid.Y = ovt.centroid.y;

            // Cast by numeric value, so the two classification enumerations must line up.
            ret.ClassificationType = (TrackingDataTargetClassification) ovt.classificationType;

            ret.FootPrint.X = ovt.footPrint.x;
            ret.FootPrint.Y = ovt.footPrint.y;

            // Unsigned ids are cast to long, and ConvertTargets casts Id back to ulong when
            // matching, so the round trip keeps ids equal.
            ret.Id = (long) ovt.targetId;
            ret.IdInLastFrame = (long) ovt.equalId;
            // The path is newest first: the current footprint, then at most 200 older points, so
            // it holds at most 201 points; e.g. a 250-point history keeps its first 200 points,
            // the newest ones, and drops the last 50.
            ret.HistoryPath.Add(new Point(ret.FootPrint.X, ret.FootPrint.Y));
            if (history.Count < 200)
            {
                ret.HistoryPath.AddRange(history);
            }
            else
            {
                ret.HistoryPath.AddRange(history.GetRange(0, 200));
            }

            // Only the first count entries of targetIds are read.
            for (int i = 0; i < ovt.parentTargetIds.count; i++)
            {
                ret.ParentTargetIds.Add((long) ovt.parentTargetIds.targetIds[i]);
            }
            return ret;
        }
        public static TrackingDataTarget ConvertTarget(OV_Target ovt)
        {
            TrackingDataTarget ret = new TrackingDataTarget();
            ret.BoundingBox.X = ovt.boundingBox.x;
            ret.BoundingBox.Y = ovt.boundingBox.y;
            ret.BoundingBox.Width = ovt.boundingBox.width;
            ret.BoundingBox.Height = ovt.boundingBox.height;

            ret.Centroid.X = ovt.centroid.x;
            ret.Centroid.Y = ovt.centroid.y;

            ret.ClassificationType = (TrackingDataTargetClassification)ovt.classificationType;

            ret.FootPrint.X = ovt.footPrint.x;
            ret.FootPrint.Y = ovt.footPrint.y;

            ret.Id = (long)ovt.targetId;
            ret.IdInLastFrame = (long)ovt.equalId;

            for (int i = 0; i < ovt.parentTargetIds.count; i++)
            {
                ret.ParentTargetIds.Add((long)ovt.parentTargetIds.targetIds[i]);
            }
            return ret;
        }
        [Obsolete]
        public static VcaRuleBase ConvertRuleBase(OV_Rule ovr)
        {
            VcaRuleBase ret = new VcaRuleBase();
            return ret; 
        }

    }
}
