/*
 * Static helpers that find a typed ancestor in the visual tree and compute the angle of a point
 * around the center of a square of side 2×radius.
 */
namespace SolneDor.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    public static class MyHelper
    {
        public static T FindParent<T>(FrameworkElement current)
            where T : FrameworkElement
        {
            // The search starts at current's parent and never tests current itself. It stops with
            // null at the root or at any ancestor that is not a FrameworkElement.
            while (true)
            {
                var parent = VisualTreeHelper.GetParent(current);
                current = parent as FrameworkElement;
                if (current is T) return (T)current;
                if (current == null) break;
            }

            return null;
        }
        public static double GetAngleR(Point pos, double radius)
        {
            Point pos2 = new Point(radius, radius);

            double dx = pos2.X - pos.X;
            double dy = pos2.Y - pos.Y;
            double len = Math.Sqrt(dx * dx + dy * dy);
            // The angle runs clockwise from straight up, in screen coordinates. For radius 10, the
            // point (20,10) gives dy 0 and acos(0) = π/2; the point (0,10) is mirrored to 3π/2.
            // The center itself gives len 0, so the result is NaN, which is returned as 0.
            double ang = Math.Acos((pos2.Y - pos.Y) / len);

            if (pos.X < radius)
            {
                ang = 2 * Math.PI - ang;
            }

            if (double.IsNaN(ang))
                return 0.0;
            else
                return ang;
        }
    }
}
