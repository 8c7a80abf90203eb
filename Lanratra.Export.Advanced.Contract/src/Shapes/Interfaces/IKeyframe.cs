using System;

namespace Lanratra.Export.Advanced.Contract.Shapes.Interfaces
{
    /// <summary>
    /// One moment in time of a shape, with its visibility at that moment.
    /// </summary>
    public interface IKeyframe
    {
        DateTime Timestamp { get; set; }

        /// <summary>
        /// Indicates wether the shape is visible or not.
        /// </summary>
        bool IsVisible { get; set; }
    }
}
