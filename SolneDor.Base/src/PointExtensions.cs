using System.Windows;

namespace SolneDor.Base
{
    /// <summary>
    /// Turns points and boxes in relative video space (0..1) by 180 degrees, as when the image
    /// itself is rotated.
    /// </summary>
    public static class PointExtensions
    {
        public static Point Rotate180(this Point point)
        {
            return new Point(1 - point.X, 1 - point.Y);
        }

        public static Rect Rotate180(this Rect rect)
        {
            if (rect.IsEmpty)
            {
                return rect;
            }
            return new Rect(1 - rect.Right, 1 - rect.Bottom, rect.Width, rect.Height);
        }
    }
}
