using Lanratra.Export.Advanced.Contract.Shapes.DataClasses;
using Lanratra.Export.Advanced.Contract.Shapes.Interfaces;

using System.Collections.Generic;
using System.Drawing;

namespace Lanratra.Export.Advanced.Contract.Utils.Interfaces
{
    /// <summary>
    /// Reads, writes and draws shape points stored in relative form and maps them to image pixels.
    /// </summary>
    public interface IShapeDrawUtils
    {
        /// <summary>
        /// Removes the shape's points stored at the given timestamp.
        /// </summary>
        void DeletePoints(IShape shape, System.DateTime timestamp);

        /// <summary>
        /// Try to get the relative point of the specified shape and index at or before the timestamp.
        /// </summary>
        /// <param name="shape"> The shape which contains the relative point </param>
        /// <param name="point"> Value of the point </param>
        /// <param name="timestamp"> Time reference for the point </param>
        /// <param name="index"> Index in the point collection </param>
        bool TryGetRelativePoint(IShape shape, out ShapePoint point, System.DateTime timestamp, int index);

        /// <summary>
        /// Try to get the relative current point of the specified shape and index at or before the timestamp.
        /// </summary>
        /// <param name="shape"> The shape which contains the relative point </param>
        /// <param name="point"> Value of the point </param>
        /// <param name="timestamp"> Time reference for the point </param>
        /// <param name="index"> Index in the point collection </param>
        bool TryGetCurrentRelativePoint(IShape shape, out ShapePoint point, System.DateTime timestamp, int index);

        /// <summary>
        /// Get the absolute point (in the helper the accurate points) with the coordinates from the image.
        /// </summary>
        /// <param name="relativePoint"> The relative point </param>
        /// <param name="imageWidth"> Width of the image (with padding)</param>
        /// <param name="imageHeight"> Height of the image (with padding)</param>
        /// <returns> The absolute point </returns>
        Point GetAbsolutePoint(ShapePoint relativePoint, int imageWidth, int imageHeight);

        /// <summary>
        /// Set the relative point coordinates including padding. (Important for test coverage)
        /// </summary>
        void SetRelativePoint(IShape shape, System.DateTime timestamp, int index, ShapePoint relativePosition);

        /// <summary>
        /// Checks if the provided shape has any point structures allocated at the specified Point-in-Time
        /// </summary>
        /// <param name="shape">Shape object</param>
        /// <param name="timestamp">Point-in-time</param>
        /// <returns>True if keyframe is present, false if the returned points are not explicitly allocated for the given Point-in-Time.</returns>
        bool IsKeyframe(IShape shape, System.DateTime timestamp);
        /// <summary>
        /// Draw all shapes.
        /// </summary>
        /// <param name="shapes"> List of shapes to be drawn </param>
        /// <param name="timestamp"> Timestamp </param>
        /// <param name="graphics"> Graphics object </param>
        /// <param name="image"> Image to be drawn to </param>
        void DrawShapes(IList<IGeometricalShape> shapes, System.DateTime timestamp, IGraphicsAdapter graphics, Image image);

        /// <summary>
        /// Returns the shape's center in image pixels for one keyframe and image size.
        /// </summary>
        ShapePoint GetAbsoluteCenterPoint(IShape shape, IKeyframe keyframe, int imageWidth, int imageHeight);
    }
}
