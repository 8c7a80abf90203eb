using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// A region of a camera's picture (points relative to the picture, 0..1) that stands for a
    /// neighbouring camera: a click on it in Click2Track mode switches the tile to that camera.
    /// Kept in the source's configuration.
    /// </summary>
    [Serializable]
    public class Click2TrackRegion
    {
        public long CameraID { get; set; }

        public string Name { get; set; }

        // WPF's Point, in its own XML namespace: the entity also holds System.Drawing points, of the same XML type name.
        [XmlArrayItem(Namespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation")]
        public List<Point> Points { get; set; } = new List<Point>();

        public override bool Equals(object obj)
        {
            var other = obj as Click2TrackRegion;
            return other != null && CameraID == other.CameraID && Name == other.Name && Points.SequenceEqual(other.Points);
        }

        public override int GetHashCode()
        {
            return CameraID.GetHashCode();
        }
    }
}
