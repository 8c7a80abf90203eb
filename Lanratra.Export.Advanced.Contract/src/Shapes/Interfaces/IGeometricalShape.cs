/*
 * Cloneable shape that adds blur, inversion, fill, background color and border styling to the
 * timed points it inherits from IShape.
 */
using System;
using System.Windows.Media;

namespace Lanratra.Export.Advanced.Contract.Shapes.Interfaces
{
    public interface IGeometricalShape : IShape, ICloneable
    {
        int BlurIntensity { get; set; }

        bool BlurBackground { get; set; }

        bool Inverted { get; set; }

        bool Fill { get; set; }

        Color Background { get; set; }

        Color BorderColor { get; set; }

        int BorderThickness { get; set; }
    }
}
