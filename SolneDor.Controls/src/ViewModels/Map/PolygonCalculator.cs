/*
 * Computes a polygon's centroid with the shoelace formula, and returns (0, 0) for an empty or
 * zero-area polygon.
 */
using System.Collections.Generic;
using System.Windows;

namespace SolneDor.Controls.ViewModels.Map
{
    public class PolygonCalculator
    {
        public Point GetPolygonCenterPoint(List<Point> poly)
        {
            double f;
            double ax = 0;
            double ay = 0;
            double area = 0;

            var polygonPointCount = poly.Count;
            var j = polygonPointCount - 1;

            for (var i = 0; i < polygonPointCount; j = i++)
            {
                f = poly[i].X * poly[j].Y - poly[j].X * poly[i].Y;
                area += f;
                ax += (poly[i].X + poly[j].X) * f;
                ay += (poly[i].Y + poly[j].Y) * f;
            }

            if (area == 0)
                return new Point(0, 0);

            // The summed f is twice the signed area, so dividing by three times it gives the
            // centroid, and the sign cancels. For example, the square (0,0), (2,0), (2,2), (0,2)
            // gives area -8, ax -24 and ay -24, so the result is (1, 1).
            area *= 3;

            var returnPoint = new Point(ax / area, ay / area);
            return returnPoint;
        }
    }
}
