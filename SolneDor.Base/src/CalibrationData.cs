namespace SolneDor.Base
{
    using System.Drawing;
    using System.Windows;
    using System.Xml.Serialization;
    using Point = System.Windows.Point;

    /// <summary>
    /// CalibrationData.cs - Contains the data for the calibration of the analysis
    /// </summary>
    [XmlInclude(typeof(PersonCalibrationData))]
    [XmlInclude(typeof(VehicleCalibrationData))]
    public class CalibrationData
    {
        #region Public Fields

        /// <summary>
        /// The bounding box
        /// </summary>
        public Point[] BoundingBox;

        /// <summary>
        /// The foot point
        /// </summary>
        public Point FootPoint;

        /// <summary>
        /// The head point
        /// </summary>
        public Point HeadPoint;

        /// <summary>
        /// The rectangle points
        /// </summary>
        public PointF[] RectanglePoints;

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the absolute data with the pixel values.
        /// </summary>
        /// <param name="relativeData">The relative data.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <returns>the absolute calibration data</returns>
        public static CalibrationData GetAbsoluteData(CalibrationData relativeData, double width, double height)
        {
            // The result is always a plain CalibrationData, even when relativeData is a subclass.
            // It holds only the scaled bounding box and the head and foot points.
            var data = new CalibrationData();

            // relativeData and its BoundingBox must be non-null. Coordinates are fractions of the
            // frame, e.g. (0.25, 0.5) on 640x480 gives (160, 240).
            var borboxpoints = new Point[relativeData.BoundingBox.Length];
            for (int i = 0; i < borboxpoints.Length; i++)
            {
                var relativePoint = relativeData.BoundingBox[i];
                var boundpoint = new System.Windows.Point(relativePoint.X * width, relativePoint.Y * height);
                borboxpoints[i] = boundpoint;
            }

            data.BoundingBox = borboxpoints;

            // Head and foot are scaled the same way as the bounding box points.
            var head = new Point((relativeData.HeadPoint.X * width), (relativeData.HeadPoint.Y * height));
            var foot = new Point((relativeData.FootPoint.X * width), (relativeData.FootPoint.Y * height));
            data.HeadPoint = head;
            data.FootPoint = foot;

            return data;
        }
        #endregion
    }
}
