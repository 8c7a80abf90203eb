/*
 * Holds a center point and a direction vector that start at (-1,-1) as an unset marker and can be
 * scaled from fractions to absolute sizes.
 */
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class CenterpointAndDirection
    {
        public Point Center;
        public Vector Direction;

        public bool IsNull
        {
            get
            {
                // Only Center is checked, and either coordinate at -1 counts as unset.
                if (Center.X == -1 || Center.Y == -1)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Konstruktor of CenterpointAnDirection
        /// </summary>
        public CenterpointAndDirection()
        {
            Center = new Point(-1, -1);
            Direction = new Vector(-1, -1);
        }

        /// <summary>
        /// Scales in place, e.g. Center (0.5,0.25) at 640x480 becomes (320,120). Scaling an unset
        /// instance turns -1 into -width, so IsNull then reads false for widths other than 1.
        /// </summary>
        public void MakeAbsolute(double width, double height)
        {
            Center.X = Center.X * width;
            Center.Y = Center.Y * height;
            Direction.X = Direction.X * width;
            Direction.Y = Direction.Y * height;
        }
    }
}
