namespace SolneDor.Base
{
    /// <summary>
    /// A person calibration class.
    /// </summary>
    public class PersonCalibrationData : CalibrationData
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PersonCalibrationData"/> class.
        /// </summary>
        public PersonCalibrationData()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="PersonCalibrationData"/> class.</summary>
        /// <param name="d">The d.</param>
        public PersonCalibrationData(CalibrationData d)
        {
            // Arrays are shared by reference with d, not copied, so edits to their elements show
            // in both objects. The Point fields are copied by value.
            this.BoundingBox = d.BoundingBox;
            this.FootPoint = d.FootPoint;
            this.HeadPoint = d.HeadPoint;
            this.RectanglePoints = d.RectanglePoints;
        }
        #endregion
    }
}
