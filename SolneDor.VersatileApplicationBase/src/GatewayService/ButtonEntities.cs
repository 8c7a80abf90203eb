using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SolneDor.GatewayService {

    /// <summary>
    /// Represents a result for a query of buttom-entities.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ButtonEntities {

        /// <summary>
        /// Value of the current ErrorCode (=the current error).
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = "errorCode")]
        public Int32 ErrorCode {
            // Returns the code as last written by SetError.
            get { return this._error; }
            set {
                this._error = value;
                // Assigning the code regenerates ErrorDescription, so set the code first and any
                // custom description afterwards.
                this.SetError((ErrorCode)value);
            }
        }

        /// <summary>
        /// A result starts as Unknown, so a query that never sets an error is not mistaken for
        /// success.
        /// </summary>
        private Int32 _error = (int)Error.Unknown.Code;

        /// <summary>
        /// Value of the current ErrorDescription (=the current error description).
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = "errorDescription")]
        public String ErrorDescription = Error.Unknown.ToString();

        /// <summary>
        /// All found <see cref="ButtonEntityInfo"/>
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = "entities")]
        public List<ButtonEntityInfo> Entities = new List<ButtonEntityInfo>();

        /// <summary>
        /// Changes the error code and sets the appropriate description text according to the culture.
        /// </summary>
        /// <param name="error">The <see cref="ErrorCode"/> to set.</param>
        /// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> wich sets the ErrorDescription's language.
        /// Default: English ("en-us")</param>
        public void SetError(ErrorCode error, System.Globalization.CultureInfo culture) {
            // The code and the localized text are produced in one call and stay consistent.
            ErrorUtils.SetError(out this._error, out this.ErrorDescription, error, culture);
        }

        /// <summary>
        /// Changes the error code and sets the appropriate description text.
        /// </summary>
        /// <param name="error">The <see cref="ErrorCode"/> to set.</param>
        public void SetError(ErrorCode error) {
            // Passing null lets ErrorUtils pick the default language.
            this.SetError(error, null);
        }

    }

}
