/*
 * Draws video-analytics overlays onto a GDI+ Graphics surface: dashed boxes, footprint markers and
 * text labels for tracked targets, polyline trails of their earlier positions, and the lines and
 * outlines of rules. DrawTrackingData reads the visibility flags and hands each list in the
 * container to DrawTargets, DrawPath or DrawRules. Coordinates arrive as fractions of the frame
 * and are multiplied by the pixel width or height, mostly through Scale, before drawing. No state
 * is kept between calls apart from the logger.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using SolneDor.Base;
using SolneDor.TextResources;

// ReSharper disable CheckNamespace
namespace SolneDor.Media
// ReSharper restore CheckNamespace
{
    internal static class ImageProcessingTrackingDataDrawHelper
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ImageProcessingTrackingDataDrawHelper));

        internal static void DrawTrackingData(Graphics g, int width, int height, TrackingDataContainer container, ImageEffectsFlags visibility)
        {
            // Each flag is tested with a bitwise AND, so flags combine freely; for example,
            // TRACKING_DATA alone draws boxes and footprints but no labels, trails or rules.
            bool showTargets = ((uint)visibility & (uint) ImageEffectsFlags.TRACKING_DATA) > 0;
            bool showClassification = ((uint) visibility & (uint) ImageEffectsFlags.SHOW_CLASSIFICATION) > 0;
            bool showTrajectory = ((uint) visibility & (uint) ImageEffectsFlags.SHOW_PATH) > 0;
            bool showRules = ((uint) visibility & (uint) ImageEffectsFlags.SHOW_RULES) > 0;

            // Later draws paint over earlier ones, so this order puts red alert targets above lime
            // ones and rules above everything else.
            if (showTargets && container.Targets.Count > 0)
            {
                DrawTargets(g, width, height, container.Targets, Brushes.Lime, showClassification);
            }

            if (showTrajectory && container.Targets.Count > 0)
            {
                DrawPath(g, width, height, container.Targets, Brushes.Green);
            }

            if (showTargets && container.AlertTargets.Count > 0)
            {
                DrawTargets(g, width, height, container.AlertTargets, Brushes.Red, showClassification);
            }

            if (showTrajectory && container.AlertTargets.Count > 0)
            {
                DrawPath(g, width, height, container.AlertTargets, Brushes.DarkRed);
            }


            if (showRules && container.Rules.Count > 0)
            {
                DrawRules(g, width, height, container.Rules);
            }
        }

        internal static void DrawTargets(Graphics g, int width, int height, List<TrackingDataTarget> targets, Brush brush, bool showClassification)
        {
            foreach (var target in targets)
            {
                Pen myPen = new Pen(brush);
                // Rebuilds the pen colour at full opacity while keeping the brush's red, green and
                // blue channels.
                myPen.Color = Color.FromArgb(255, myPen.Color.R, myPen.Color.G, myPen.Color.B);
                myPen.Width = 2.0f;
                myPen.DashStyle = DashStyle.Dash;

                DrawBoundingBox(g, width, height, target, myPen);
                DrawFootPrint(g, width, height, target);
                if (showClassification)
                {
                    DrawClassification(g, width, height, target, brush);
                }
            }
        }

        private static void DrawBoundingBox(Graphics g, int width, int height, TrackingDataTarget t, Pen myPen)
        {
            // A negative X or Y marks a target without a box; only the corner is checked, not the
            // size.
            if (t.BoundingBox.X > -1 && t.BoundingBox.Y > -1)
            {
                // For example, a box X of 0.25 on a 640-pixel-wide frame starts at pixel 160.
                g.DrawRectangle(myPen, Scale(t.BoundingBox.X, width), Scale(t.BoundingBox.Y, height),
                    Scale(t.BoundingBox.Width, width), Scale(t.BoundingBox.Height, height));
            }
        }

        private static void DrawFootPrint(Graphics g, int width, int height, TrackingDataTarget t)
        {
            if (t.FootPrint.X > -1 && t.FootPrint.Y > -1)
            {
                // The offset of 2 centres a 4x4 square on the point; a footprint at (0.5, 0.5) on
                // 640x480 gives a square whose corner is (318, 238).
                g.DrawRectangle(Pens.Orange, Scale(t.FootPrint.X, width) - 2, Scale(t.FootPrint.Y, height) - 2, 4, 4);
            }
        }

        private static void DrawClassification(Graphics g, int width, int height, TrackingDataTarget t, Brush brush)
        {
            if (t.BoundingBox.X > -1 && t.BoundingBox.Y > -1)
            {
                const float fontSize = 15;
                var text = GetStringForTarget(t);
                // Light targets produce an empty label, so nothing is drawn for them.
                if (text.Length == 0)
                {
                    return;
                }

                int yPos = Scale(t.BoundingBox.Y, height);
                // A face label that contains a newline has two lines and needs more room above the
                // box, hence the larger 55-pixel lift. When the box top is too close to the frame
                // edge, the label goes just below the box. For example, a top of 30 px and a box
                // height of 0.2 on a 480-pixel frame give 30 + 96 + 1 = 127.
                if (t.ClassificationType == TrackingDataTargetClassification.Face &&
                    text.LastIndexOf(Environment.NewLine, StringComparison.Ordinal) > 0)
                {
                    yPos = yPos > 100 ? yPos - 55 : yPos + Scale(t.BoundingBox.Height, height) + 1;
                }
                else
                {
                    yPos = yPos > 45 ? yPos - 22 : yPos + Scale(t.BoundingBox.Height, height) + 1;
                }

                g.DrawString(text, new Font("Courier", fontSize), brush, Scale(t.BoundingBox.X, width), yPos);
            }
        }

        internal static void DrawPath(Graphics g, int width, int height, List<TrackingDataTarget> targets, Brush brush)
        {
            foreach (var target in targets)
            {
                Pen myPen = new Pen(brush);
                myPen.Width = 1.0f;
                myPen.DashStyle = DashStyle.Solid;
                // DrawLines needs at least two points, so trails with zero or one entry are
                // skipped.
                if (target.HistoryPath.Count >= 2)
                {
                    var points = new PointF[target.HistoryPath.Count];
                    for (int i = 0; i < target.HistoryPath.Count; i++)
                    {
                        // Unlike Scale, trail points stay as floats and are clamped to the frame;
                        // an X of 1.2 on a 640-pixel frame becomes 640.
                        points[i].X = Math.Min(width, Math.Max(0, (width*(float) target.HistoryPath[i].X)));
                        points[i].Y = Math.Min(height, Math.Max(0, (height*(float) target.HistoryPath[i].Y)));
                    }
                    g.DrawLines(myPen, points);
                }
            }
        }

        internal static void DrawRules(Graphics g, int width, int height, List<VcaRuleBase> rules)
        {
            // The index counts every rule, including types that draw nothing, so a rule's colour
            // depends only on its position in the list.
            var ruleindex = 0;
            foreach (VcaRuleBase ruleItem in rules)
            {
                var actualColor = GetColorForRuleOrCount(ruleindex);
                switch (ruleItem.RuleBaseType)
                {
                    case VcaRuleBaseType.Trip:
                        foreach (List<System.Windows.Point> polyLines in ruleItem.PolyLines)
                        {
                            DrawTripwireLines(g, width, height, polyLines, actualColor);
                        }
                        break;
                    case VcaRuleBaseType.Area:
                        foreach (List<System.Windows.Point> polyLines in ruleItem.PolyLines)
                        {
                            DrawTripwireLines(g, width, height, polyLines, actualColor);
                            // This extra segment from the last point back to the first closes the
                            // polyline into an area outline.
                            g.DrawLine(new Pen(actualColor, 3), Scale(polyLines[polyLines.Count - 1].X, width),
                                Scale(polyLines[polyLines.Count - 1].Y, height), Scale(polyLines[0].X, width),
                                Scale(polyLines[0].Y, height));
                        }
                        break;
                }

                ruleindex++;
            }
        }

        private static void DrawTripwireLines(Graphics g, int width, int height, List<System.Windows.Point> polyLines,
            Color actualColor)
        {
            // Draws Count - 1 segments between neighbouring points; a list with fewer than two
            // points draws nothing.
            for (int i = 0; i < polyLines.Count - 1; i++)
            {
                g.DrawLine(new Pen(actualColor, 3), Scale(polyLines[i].X, width), Scale(polyLines[i].Y, height),
                    Scale(polyLines[i + 1].X, width), Scale(polyLines[i + 1].Y, height));
            }
        }

        private static int Scale(double value, int res)
        {
            // The cast truncates toward zero, so 0.999 * 480 = 479.52 becomes 479. Values outside
            // 0..1 are not clamped and land off the frame.
            return (int) (value*res);
        }

        private static string GetStringForTarget(TrackingDataTarget target)
        {
            var result = string.Empty;
            try
            {
                // Human and Vehicle labels use resource text plus the id. Face labels show gender
                // and an optional age. Light yields an empty string, and any other type shows its
                // enum name and the id.
                switch (target.ClassificationType)
                {
                    case TrackingDataTargetClassification.Human:
                        result = Resource1.TrackingData_Human + " " + target.Id.ToString();
                        break;
                    case TrackingDataTargetClassification.Vehicle:
                        result = Resource1.TrackingData_Vehicle + " " + target.Id.ToString();
                        break;
                    case TrackingDataTargetClassification.Face:
                        result = "Gender: " + target.SubTypeHuman.ToString();
                        // An age of zero or less is left out, so the label stays on one line and
                        // DrawClassification uses the smaller offset.
                        if (target.Age > 0)
                        {
                            result += Environment.NewLine + "Age: " + ((int) Math.Round(target.Age)).ToString();
                        }
                        break;
                    case TrackingDataTargetClassification.Light:
                        break;
                    case TrackingDataTargetClassification.Other:
                    case TrackingDataTargetClassification.None:
                    default:
                        result = target.ClassificationType.ToString() + " " + target.Id.ToString();
                        break;
                }
            }
            catch (Exception e)
            {
                // The failure is only logged at debug level; the method returns whatever result
                // held at that point, which may be empty or partly built.
                Log.Debug(nameof(GetStringForTarget), $"Can't get classification string for {target}: {e}");
            }

            return result;
        }

        private static Color GetColorForRuleOrCount(int number)
        {
            List<Color> colors = new List<Color>
            {
                Color.LightBlue,
                Color.AliceBlue,
                Color.CornflowerBlue,
                Color.Blue,
                Color.SteelBlue,
                Color.Navy,
                Color.SlateBlue,
                Color.DeepSkyBlue
            };

            // The modulo cycles through the eight colours; for example, rule index 9 gives 9 % 8 =
            // 1, which is AliceBlue.
            int index = number%colors.Count;
            return colors[index];
        }
    }
}
