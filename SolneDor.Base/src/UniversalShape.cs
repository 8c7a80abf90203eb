using System;
using System.Linq;
using System.Windows;

namespace SolneDor.Base
{
    /// <summary>
    /// A shape drawn on a video image. Points are relative to the image size (0..1), so the
    /// shape fits any resolution.
    /// </summary>
    [Serializable]
    public class UniversalShape
    {
        public UniversalShape()
        {
        }

        public UniversalShape(ShapeType type, Point[] points)
        {
            Type = type;
            Points = points;
        }

        public Guid ID { get; set; } = Guid.NewGuid();

        public ShapeType Type { get; set; }

        /// <summary>
        /// In a namespace of their own, so that these points and the GDI points of the old
        /// privacy areas beside them can be serialized together.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem(Namespace = "urn:SolneDor.Base.UniversalShape")]
        public Point[] Points { get; set; } = new Point[0];

        /// <summary>
        /// A copy with its own point array and the same ID.
        /// </summary>
        public UniversalShape CreateCopy()
        {
            return new UniversalShape(Type, Points?.ToArray()) { ID = ID };
        }

        public override bool Equals(object obj)
        {
            UniversalShape other = obj as UniversalShape;
            if (other == null || other.Type != Type)
            {
                return false;
            }
            if (Points == null || other.Points == null)
            {
                return Points == other.Points;
            }
            return Points.SequenceEqual(other.Points);
        }

        public override int GetHashCode()
        {
            return Type.GetHashCode() + (Points != null ? Points.Length : 0);
        }
    }
}
