using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace utils
{
    /// <summary>
    /// Adds several points to a shape's point collection at once, in their order.
    /// </summary>
    public static class PointCollectionExtensions
    {
        public static void AddRange(this PointCollection pointCollection, IEnumerable<Point> points)
        {
            foreach (Point point in points)
            {
                pointCollection.Add(point);
            }
        }
    }
}
