using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SolneDor.Base
{
    /// <summary>
    /// List of shapes (e.g. the static areas of a privacy mask); Clone copies every shape.
    /// </summary>
    [Serializable]
    public class UniversalShapeCollection : List<UniversalShape>, ICloneable
    {
        public object Clone()
        {
            UniversalShapeCollection clone = new UniversalShapeCollection();
            clone.AddRange(this.Select(shape => shape?.CreateCopy()));
            return clone;
        }

        public override bool Equals(object obj)
        {
            UniversalShapeCollection other = obj as UniversalShapeCollection;
            return other != null && this.SequenceEqual(other);
        }

        public override int GetHashCode()
        {
            return this.Aggregate(Count, (hash, shape) => hash + (shape?.GetHashCode() ?? 0));
        }

        /// <summary>
        /// Converts regions of the older format, stored in pixels of their source resolution,
        /// into shapes relative to the image size. Rectangles and ellipses become the four corners
        /// of their bounds, clockwise from top-left.
        /// </summary>
        public static UniversalShapeCollection FromUniversalRegionTypeCollection(UniversalRegionTypeCollection regions)
        {
            UniversalShapeCollection shapes = new UniversalShapeCollection();
            foreach (UniversalRegionType region in regions)
            {
                double width = region.ResolutionX > 0 ? region.ResolutionX : 1;
                double height = region.ResolutionY > 0 ? region.ResolutionY : 1;
                switch (region.Type)
                {
                    case UniversalRegionType.RegionType.Rectangle:
                    case UniversalRegionType.RegionType.Ellipse:
                        System.Drawing.Rectangle r = region.MyRect;
                        Point[] corners =
                        {
                            new Point(r.Left / width, r.Top / height),
                            new Point(r.Right / width, r.Top / height),
                            new Point(r.Right / width, r.Bottom / height),
                            new Point(r.Left / width, r.Bottom / height)
                        };
                        shapes.Add(new UniversalShape(region.Type == UniversalRegionType.RegionType.Rectangle ? ShapeType.RECTANGLE : ShapeType.ELLIPSE, corners));
                        break;
                    case UniversalRegionType.RegionType.Polygon:
                        if (region.MyPoints != null)
                        {
                            shapes.Add(new UniversalShape(ShapeType.POLYGON, region.MyPoints.Select(p => new Point(p.X / width, p.Y / height)).ToArray()));
                        }
                        break;
                }
            }
            return shapes;
        }
    }
}
