namespace SolneDor.Controls  
{
   #region Using Directive

    using SolneDor.Base;
    using System.Windows;
    using System.Windows.Media;
   #endregion

   /// <summary>
   /// Class for checking if selected Cameras have to be considered.
   /// </summary>
   public class LassoCheck
   {
       #region Attributes

       /// <summary>
       /// Logger for the Class.
       /// </summary>
       private static readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

       /// <summary>
       /// Collection of Points.
       /// </summary>
       private PointCollection PolygonPoints;
       #endregion

       #region Constructor

       /// <summary>
       /// Initializes a new instance of the <see cref="LassoCheck" /> class.
       /// Default constructor for <see cref="LassoCheck" />.
       /// </summary>
       /// <param name="polygonPoints">The polygon points.</param>
       public LassoCheck(PointCollection polygonPoints)
       {
           PolygonPoints = polygonPoints;
       }
       #endregion

       #region Methods

       /// <summary>
       /// Method checks if Poitn is inside Polygon.
       /// </summary>
       /// <param name="pointToCheck">Point to Check.</param>
       /// <returns>True if inside, otherwise false.</returns>
       public bool IsInsidePolygon(Point pointToCheck)
       {
           // Starts at -1 and is multiplied by -1, 0 or 1 per edge, so each crossing flips the
           // sign and 0 means the point is on the boundary. Zero crossings give -1 (outside), one
           // gives 1 (inside), and the boundary counts as inside.
           int windingNumber = -1;

           bool isNan = (double.IsNaN(pointToCheck.X) || double.IsNaN(pointToCheck.Y));

           // Only edges i to i+1 are tested, and the last-to-first edge is not. The collection
           // must repeat the first point at the end. Fewer than two points or a NaN coordinate
           // gives false.
           for (int i = 0; i < PolygonPoints.Count - 1 && windingNumber != 0 && !isNan; i++)
           {
               windingNumber *= CrossProductTest(pointToCheck, PolygonPoints[i], PolygonPoints[i + 1]);
           }

           return windingNumber >= 0;
       }

       /// <summary>
       /// Method checks if its ownly the intersecting vector of this Point.
       /// </summary>
       /// <param name="pointToCheck"></param> Point to Check.
       /// <param name="pointA"></param> Start of the Vector.
       /// <param name="pointB"></param> End of Vector.
       /// <returns>Massive Int if its the checking vector.</returns>
       private int CrossProductTest(Point pointToCheck, Point pointA, Point pointB)
       {
           // A horizontal edge on the point's row returns 0 if the point lies on it and is
           // otherwise ignored.
           if ((pointToCheck.Y == pointA.Y) && (pointA.Y == pointB.Y))
           {
               if ((pointA.X <= pointToCheck.X && pointToCheck.X <=pointB.X) || (pointB.X <= pointToCheck.X && pointToCheck.X <= pointA.X))
               {
                   return 0;
               }
               else
               {
                   return 1;
               }
           }

           // Orders the endpoints so pointA has the smaller Y.
           if (pointA.Y > pointB.Y)
           {
               Point swap = pointA;

               pointA = pointB;

               pointB = swap;
           }

           if ((pointToCheck.Y == pointA.Y) && (pointToCheck.X == pointA.X))
           {
               return 0;
           }
           else if (pointToCheck.Y <= pointA.Y || pointToCheck.Y > pointB.Y)
           {
               return 1;
           }

          // The cross product sign gives the side of the edge. Positive returns -1 (a crossing),
          // negative returns 1, and zero means the point is on the edge.
          double computationResult = ((pointA.X - pointToCheck.X) * (pointB.Y - pointToCheck.Y)) - ((pointA.Y - pointToCheck.Y) * (pointB.X - pointToCheck.X));

          if (computationResult > 0)
          {
               return -1;
          }
          else if (computationResult < 0)
          {
               return 1;
          }
          else
          {
               return 0;
          }
       }
       #endregion
   }
}
