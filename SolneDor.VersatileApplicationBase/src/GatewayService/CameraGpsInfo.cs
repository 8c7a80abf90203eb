using SolneDor.Base;
using System.Runtime.Serialization;

namespace SolneDor.GatewayService {

    /// <summary>
    /// GPS position of a camera.
    /// </summary>
    [DataContract]
    public struct CameraGpsInfo {

        /// <summary>
        /// The error code. If query was successful: GSError.OK
        /// </summary>
        [DataMember]
        public int ErrorCode;

        /// <summary>
        /// Value of the current ErrorDescription (=the current error description).
        /// </summary>
        [DataMember]
        public string ErrorDescription;

        /// <summary>
        /// Coordinate system of the saved position.
        /// </summary>
        [DataMember]
        public CoordinateSystemType CoordinateSystem;

        /// <summary>
        /// Longitude of the camera as currently saved.
        /// </summary>
        [DataMember]
        public double Longitude;

        /// <summary>
        /// Latitude of the camera as currently saved.
        /// </summary>
        [DataMember]
        public double Latitude;

        /// <summary>
        /// Changes the error code and sets the appropriate description text according to the culture.
        /// </summary>
        /// <param name="error">The <see cref="ErrorCode"/> to set.</param>
        /// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> wich sets the ErrorDescription's language.
        /// Default: English ("en-us")</param>
        public void SetError(ErrorCode error, System.Globalization.CultureInfo culture) {
            // This is a struct, so SetError changes only the variable it is called on; a copy
            // taken from a list or a property is not updated.
            ErrorUtils.SetError(out this.ErrorCode, out this.ErrorDescription, error, culture);
        }

        /// <summary>
        /// Changes the error code and sets the appropriate description text.
        /// </summary>
        /// <param name="error">The <see cref="ErrorCode"/> to set.</param>
        public void SetError(ErrorCode error) {
            // Passes null as the culture, so the description uses the default language.
            this.SetError(error, null);
        }
    }
}
