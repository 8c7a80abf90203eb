/*
 * Tests whether a point lies inside a lasso polygon by casting a ray toward positive X and
 * counting edge crossings. Each edge yields -1 for a crossing, 1 for none or 0 for a point on the
 * border.
 */
using System.Windows;
using System.Windows.Media;

namespace SolneDor.Controls.ViewModels.Map
{
    public class LassoCheck
    {
        private PointCollection _polygonPoints;

        public LassoCheck(PointCollection polygonPoints)
        {
            _polygonPoints = polygonPoints;
        }

        public bool IsInsidePolygon(Point pointToCheck)
        {
            // Starting at -1, each crossing flips the sign. An odd count ends at 1, meaning
            // inside, and an even count ends at -1, meaning outside. A 0 ends the loop and counts
            // as inside.
            var windingNumber = -1;
            var isIncorrectPointToCheck = double.IsNaN(pointToCheck.X) || double.IsNaN(pointToCheck.Y);

            // Only consecutive pairs are checked, so the closing edge counts only if the last
            // point repeats the first. NaN coordinates, or fewer than two points, skip the loop
            // and give false.
            for (var i = 0; i < _polygonPoints.Count - 1 && windingNumber != 0 && !isIncorrectPointToCheck; i++)
            {
                var cp = CrossProductTest(pointToCheck, _polygonPoints[i], _polygonPoints[i + 1]);
                windingNumber *= cp;
            }

            return windingNumber >= 0;
        }

        private int CrossProductTest(Point pointToCheck, Point pointA, Point pointB)
        {
            if (pointToCheck.Y == pointA.Y && pointA.Y == pointB.Y)
            {
                if (((pointA.X <= pointToCheck.X) && (pointToCheck.X <= pointB.X)) ||
                    ((pointB.X <= pointToCheck.X) && (pointToCheck.X <= pointA.X)))
                {
                    //point is on the border line
                    return 0;
                }

                return 1;
            }

            if (pointA.Y > pointB.Y)
            {
                var c = pointA;
                pointA = pointB;
                pointB = c;
            }

            if (pointToCheck.Y == pointA.Y && pointToCheck.X == pointA.X)
            {
                //point is on the connection between two polygon points
                return 0;
            }

            // The half-open range, above A and up to B, counts a vertex shared by two edges once.
            if (pointToCheck.Y <= pointA.Y || pointToCheck.Y > pointB.Y)
            {
                return 1;
            }

            // For example, edge (0,0)-(0,10) and point (-5,5) give 5*5 - (-5)*5 = 50, which is a
            // crossing.
            var area = (pointA.X - pointToCheck.X) * (pointB.Y - pointToCheck.Y) -
                       (pointA.Y - pointToCheck.Y) * (pointB.X - pointToCheck.X);
            if (area > 0)
            {
                return -1;
            }

            if (area < 0)
            {
                return 1;
            }

            return 0;
        }
    }
}
