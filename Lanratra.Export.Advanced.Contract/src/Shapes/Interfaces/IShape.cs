using System;
using System.Collections.Generic;
using Lanratra.Export.Advanced.Contract.Shapes.DataClasses;

namespace Lanratra.Export.Advanced.Contract.Shapes.Interfaces
{
    /// <summary>
    /// A shape whose points can change over time between PaintStart and PaintStop.
    /// </summary>
    public interface IShape
    {
        /// <summary>
        /// This is a hash code for the shape object. It never changes for the instance.
        /// </summary>
        Guid Id { get; }

        DateTime PaintStart { get; set; }

        DateTime PaintStop { get; set; }

        int PointCount { get; }

        /// <summary>
        /// The outer key is the point index; the inner maps a timestamp to the point's value at
        /// that time.
        /// </summary>
        Dictionary<int, Dictionary<DateTime, ShapePoint>> Points { get; }

        int ZIndex { get; set; }
    }
}
