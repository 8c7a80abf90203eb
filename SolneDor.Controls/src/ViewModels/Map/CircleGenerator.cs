/*
 * Builds the closed point outline of a ring sector for WPF drawing, or a pie slice when the inner
 * radius is zero. The outer radius is always half the width, and the two percentages only set the
 * inner radius as a fraction of it. The outline runs along the outer arc, then back along the
 * inner arc, and returns to the start.
 */
using System;
using System.Windows.Media;
using System.Windows;

namespace SolneDor.Controls.ViewModels.Map
{
    public static class CircleGenerator
    {
        /// <summary>
        ///draws a zonesegment
        /// </summary>
        /// <param name="width">width of the view/pictures</param>
        /// <param name="innerRadiusInPercent">inner radius in procent</param>
        /// <param name="outerRadiusInPercent">outer radius in procent</param>
        /// <param name="angle">degree of the angle</param>

        public static PointCollection CalculateValues(double width, double innerRadiusInPercent, double outerRadiusInPercent, double angle)
        {
            PointCollection values = new PointCollection();
            //currentRadius on every point
            double radius = width / 2;
            // Only the ratio of the percentages counts. Width 100 with inner 50 and outer 100
            // gives radius 50, subRadius 25 and a start point of (75,50).
            double subRadius = radius * innerRadiusInPercent / outerRadiusInPercent;
            //center of the wanted circle
            Point center = new Point(width / 2, width / 2);

            Point startPoint = new Point(center.X + subRadius, center.Y);
            values.Add(startPoint);
            // Steps one degree at a time from 0 up to the angle. WPF's y axis points down, so the
            // arc runs clockwise on screen.
            for (double i = 0; i <= 2 * Math.PI * (angle / 360); i += (Math.PI / 180))
            {
                Point pt = new Point(center.X + radius * Math.Cos(i), center.Y + radius * Math.Sin(i));
                values.Add(pt);
            }

            double tmp = 2 * Math.PI * (angle / 360);
            // Floating-point steps can stop short of the exact angle, so the end point is added
            // explicitly.
            values.Add(new Point(center.X + radius * Math.Cos(tmp), center.Y + radius * Math.Sin(tmp)));

            if (subRadius > 0)
            {
                for (double i = (2 * Math.PI * (angle / 360)); i >= 0; i -= (Math.PI / 180))
                {
                    Point pt = new Point(center.X + subRadius * Math.Cos(i), center.Y + subRadius * Math.Sin(i));
                    values.Add(pt);
                }
            }

            // Closes the outline. With subRadius 0 the start point is the center, which gives a
            // pie slice.
            values.Add(startPoint);

            return values;
        }
    }
}
