/*
 * Shape coordinate with X, Y and a visibility flag.
 */
namespace Lanratra.Export.Advanced.Contract.Shapes.DataClasses
{
    public class ShapePoint
    {
        /// <summary>
        /// Leaves X and Y at zero and IsVisible false, while the other constructor defaults
        /// IsVisible to true.
        /// </summary>
        public ShapePoint()
        {
        }

        public ShapePoint(double x, double y, bool isVisible = true)
        {
            X = x;
            Y = y;
            IsVisible = isVisible;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public bool IsVisible { get; set; }
    }
}
