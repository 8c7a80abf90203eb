/*
 * Decides whether a map element should be drawn by testing it against the map's visible screen
 * rectangle, widened by a margin. A point element is projected to one screen pixel, which must
 * fall inside the rectangle. An area element has each polygon point projected into a screen
 * bounding box, which must intersect the rectangle and be more than 2 pixels on its longer side.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Drawing;
using System.Linq;
using System;
using Point = System.Windows.Point;

namespace SolneDor.Media.GridObjects
{
    public class MapElementVisibilityCheck : IMapElementVisibilityCheck
    {
        private readonly IAdvancedScreenMap _map;

        public MapElementVisibilityCheck(IAdvancedScreenMap map)
        {
            _map = map;
        }

        public bool IsVisible(MapElement mapElement)
        {
            Rectangle visibleRectangle = _map.VisibleScreenRectangle;

            // An element showing a field of view at the current scale gets a 1000 pixel margin
            // instead of 50, since its drawn cone can reach well past the element's own position.
            if (mapElement.ShowFieldOfView && _map.IsFieldOfViewVisibleDependingOnScale)
            {
                visibleRectangle = GetVisibleScreenRectangleWithOffset(visibleRectangle, 1000);
            }
            // only a plain mapElement -> small offset only for more correct results
            else
            {
                visibleRectangle = GetVisibleScreenRectangleWithOffset(visibleRectangle, 50);
            }

            bool result;
            if (mapElement.IsArea)
            {
                var display = GetRectangleFromPolygon(mapElement.PolygonPoints.ToList());
                result = visibleRectangle.IntersectsWith(display);

                if (result)
                {
                    // An area that intersects but has a bounding box no more than 2 pixels on
                    // either side counts as invisible: a 2 by 1 box fails, while a 3 by 1 box
                    // passes.
                    result = Math.Max(display.Width, display.Height) > 2;
                }
            }
            else
            {
                Point mapLocation = new Point(mapElement.X, mapElement.Y);
                Point pixel = _map.LocationToScreen(mapLocation);
                // Screen coordinates are truncated to int before the containment test, so a pixel
                // at 12.9 is tested as 12.
                result = visibleRectangle.Contains((int)pixel.X, (int)pixel.Y);
            }

            return result;
        }

        /// <summary>
        /// Grows the rectangle by the offset on every side: (0,0,800,600) with offset 50 becomes
        /// (-50,-50,900,700).
        /// </summary>
        private static Rectangle GetVisibleScreenRectangleWithOffset(Rectangle visibleScreenRectangle, int offset)
        {
            int x = visibleScreenRectangle.X - offset;
            int y = visibleScreenRectangle.Y - offset;
            int width = visibleScreenRectangle.Width + (2 * offset);
            int height = visibleScreenRectangle.Height + (2 * offset);

            return new Rectangle(x, y, width, height);
        }

        private Rectangle GetRectangleFromPolygon(List<Point> points)
        {
            // A polygon with fewer than three points yields Rectangle.Empty as its display box.
            if (points.Count < 3)
            {
                return Rectangle.Empty;
            }

            // The loop keeps the smallest screen X and Y in maxX and maxY and the largest in minX
            // and minY. The first pair becomes the box's location, and the differences give its
            // width and height.
            double maxX = double.MaxValue;
            double minX = double.MinValue;
            double maxY = double.MaxValue;
            double minY = double.MinValue;

            foreach (var point in points)
            {
                var displayPoint = _map.LocationToScreen(point);
                maxX = Math.Min(maxX, displayPoint.X);
                minX = Math.Max(minX, displayPoint.X);
                maxY = Math.Min(maxY, displayPoint.Y);
                minY = Math.Max(minY, displayPoint.Y);
            }

            var max = new Point(maxX, maxY);
            var min = new Point(minX, minY);

            var location = new System.Drawing.Point((int)max.X, (int)max.Y);
            var size = new Size((int)(min.X - max.X), (int)(min.Y - max.Y));

            return new Rectangle(location, size);
        }
    }      
}
