using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SolneDor.GatewayService {

	/// <summary>
	/// Represents a result for a query of camera-entities.
	/// </summary>
	[Serializable]
	[DataContract]
	public class CameraEntities {

		/// <summary>
		/// Value of the current ErrorCode (=the current error).
		/// </summary>
		[DataMember]
		[XmlElement(ElementName = "errorCode")]
		public Int32 ErrorCode {
			// Reads the code that the last SetError stored.
			get { return this._error; }
			set { 
                this._error = value;
				// Every assignment of the code also replaces ErrorDescription with the
				// default-language text.
				this.SetError((ErrorCode) value);
			}
		}

		/// <summary>
		/// Starts as Unknown until a query result sets an error.
		/// </summary>
		private Int32 _error = (int)Error.Unknown.Code;

		/// <summary>
		/// Value of the current ErrorDescription (=the current error description).
		/// </summary>
		[DataMember]
		[XmlElement(ElementName = "errorDescription")]
		public String ErrorDescription = Error.Unknown.ToString();


		/// <summary>
		/// All found <see cref="CameraEntityInfo"/>
		/// </summary>
		[DataMember]
		[XmlElement(ElementName = "entities")]
		public List<CameraEntityInfo> Entities = new List<CameraEntityInfo>();

		/// <summary>
		/// Changes the error code and sets the appropriate description text according to the culture.
		/// </summary>
		/// <param name="error">The <see cref="ErrorCode"/> to set.</param>
		/// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> wich sets the ErrorDescription's language.
		/// Default: English ("en-us")</param>
		public void SetError(ErrorCode error, System.Globalization.CultureInfo culture) {
			// The code and the description are written together through out parameters.
			ErrorUtils.SetError(out this._error, out this.ErrorDescription, error, culture);
		}

		/// <summary>
		/// Changes the error code and sets the appropriate description text.
		/// </summary>
		/// <param name="error">The <see cref="ErrorCode"/> to set.</param>
		public void SetError(ErrorCode error) {
            // A null culture defers to the default language in ErrorUtils.
            this.SetError(error, null);
		}

	}

}
