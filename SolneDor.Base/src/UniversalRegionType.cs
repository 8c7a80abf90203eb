/*
 * A serializable region made of a type tag, a rectangle or a point array, and the resolution the
 * region refers to. Equals compares all of these, and the points element by element. GetHashCode
 * uses the same fields but only the length of the point array, so equal regions always give equal
 * hash codes.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace SolneDor.Base
{
    [System.Serializable()]
    public class UniversalRegionType
    {
        public enum RegionType
        {
            undefined = 0,
            Rectangle = 1,
            Polygon = 2,
            Ellipse = 3,
            Magic = 4
        }

        public RegionType Type;
        [XmlElement(ElementName = "myrect")]
        public Rectangle MyRect;
        [XmlElement(ElementName = "mypoints")]
        public Point[] MyPoints;

        /// <summary>
        /// Stays -1 unless a constructor with a resolution sets it.
        /// </summary>
        public int ResolutionX = -1;
        public int ResolutionY = -1;

        public UniversalRegionType()
        {
        }

        /// <summary>
        /// Only the rectangle is set here; MyPoints stays null. The points constructor below is the
        /// other way round: MyRect keeps the default empty Rectangle.
        /// </summary>
        public UniversalRegionType(RegionType typ, Rectangle rec, int resX, int resY)
        {
            ResolutionX = resX;
            ResolutionY = resY;
            Type = typ;

            MyRect = rec;
        }
        public UniversalRegionType(RegionType typ, Point[] points, int resX, int resY)
        {
            ResolutionX = resX;
            ResolutionY = resY;
            Type = typ;

            MyPoints = points;
        }

        //provide a get hash code for hash table operation
        public override int GetHashCode()
        {
            // Adding up the individual hashes keeps equal objects hashing equally. Using only the
            // point count is safe, because regions with equal point arrays always have the same
            // length.
            return Type.GetHashCode() + ResolutionX.GetHashCode() +
                ResolutionY.GetHashCode() + MyRect.GetHashCode() +
                (MyPoints != null ? MyPoints.Length.GetHashCode() : 0);
        }

        public override bool Equals(object obj)
        {
            UniversalRegionType ur = obj as UniversalRegionType;
            if (ur == null)
            {
                return false;
            }

            if (this.Type != ur.Type)
            {
                return false;
            }

            if (this.ResolutionX != ur.ResolutionX)
            {
                return false;
            }

            if (this.ResolutionY != ur.ResolutionY)
            {
                return false;
            }

            if (MyRect != ur.MyRect)
            {
                return false;
            }

            // If exactly one side has points, the regions are unequal. If both are null, the check
            // passes.
            if (MyPoints != null && ur.MyPoints == null)
            {
                return false;
            }

            if (MyPoints == null && ur.MyPoints != null)
            {
                return false;
            }

            if (MyPoints != null && ur.MyPoints != null)
            {
                if (MyPoints.Length != ur.MyPoints.Length)
                {
                    return false;
                }

                // The comparison depends on order: the same points in a different order make the
                // regions unequal.
                for (int i = 0; i < MyPoints.Length; i++)
                {
                    if (!MyPoints[i].Equals(ur.MyPoints[i]))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
