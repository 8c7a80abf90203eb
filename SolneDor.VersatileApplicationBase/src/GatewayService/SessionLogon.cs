using SolneDor.Base;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SolneDor.GatewayService {
	/// <summary>
	/// Represents a result for a logon.
	/// </summary>
	[Serializable]
	[DataContract]
	public class SessionLogon {

		/// <summary>
		/// SessionId of the created session.
		/// </summary>
		[DataMember]
		[XmlElement(ElementName = "sessionID")]
		public String SessionID;

		/// <summary>
		/// Value of the current ErrorCode (=the current error).
		/// </summary>
		[DataMember]
		[XmlElement(ElementName = "errorCode")]
		public Int32 ErrorCode {
			// Returns the code that SetError last stored.
			get { return this._error; }
			set { 
                this._error = value;
				// Setting the code also rewrites ErrorDescription in the default language.
				this.SetError((ErrorCode) value);
			}
		}
		/// <summary>
		/// A logon result is Unknown until the logon code sets an error.
		/// </summary>
		private Int32 _error = (int)Error.Unknown.Code;

		/// <summary>
		/// Value of the current ErrorDescription (=the current error description).
		/// </summary>
		[DataMember]
		[XmlElement(ElementName = "errorDescription")]
		public String ErrorDescription = Error.Unknown.ToString();

		/// <summary>
		/// Changes the error code and sets the appropriate description text according to the culture.
		/// </summary>
		/// <param name="error">The <see cref="ErrorCode"/> to set.</param>
		/// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> wich sets the ErrorDescription's language.
		/// Default: English ("en-us")</param>
		public void SetError(ErrorCode error, System.Globalization.CultureInfo culture) {
			// Writes the code and the localized text in one call.
			ErrorUtils.SetError(out this._error, out this.ErrorDescription, error, culture);
		}

		/// <summary>
		/// Changes the error code and sets the appropriate description text.
		/// </summary>
		/// <param name="error">The <see cref="ErrorCode"/> to set.</param>
		public void SetError(ErrorCode error) {
			// Null culture: default language.
			this.SetError(error, null);
		}
	}
}
