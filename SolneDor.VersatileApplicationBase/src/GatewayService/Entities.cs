using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SolneDor.GatewayService {

	/// <summary>
	/// Represents a result for a query of entities.
	/// </summary>
	[Serializable]
	[DataContract]
	public class Entities {

		/// <summary>
		/// Value of the current ErrorCode (=the current error).
		/// </summary>
		[DataMember]
		[XmlElement(ElementName = "errorCode")]
		public Int32 ErrorCode {
			// Returns the code that SetError last stored.
			get { return this._error; }
			set { this._error = value;
				// Writing the code resets ErrorDescription to the default-language text for that
				// code.
				this.SetError((ErrorCode)value);
			}
		}


		/// <summary>
		/// Unknown stays in place until the query records a result.
		/// </summary>
		private Int32 _error = (int)Error.Unknown.Code;

		/// <summary>
		/// Value of the current ErrorDescription (=the current error description).
		/// </summary>
		[DataMember]
		[XmlElement(ElementName = "errorDescription")]
		public String ErrorDescription = Error.Unknown.ToString();

		/// <summary>
		/// All found <see cref="EntityInfo"/>
		/// </summary>
		[DataMember]
		[XmlElement(ElementName = "entities")]
		public List<EntityInfo> Entity = new List<EntityInfo>();

		/// <summary>
		/// Changes the error code and sets the appropriate description text according to the culture.
		/// </summary>
		/// <param name="error">The <see cref="ErrorCode"/> to set.</param>
		/// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> wich sets the ErrorDescription's language.
		/// Default: English ("en-us")</param>
		public void SetError(ErrorCode error, System.Globalization.CultureInfo culture) {
			// Updates the code and its localized description in one step.
			ErrorUtils.SetError(out this._error, out this.ErrorDescription, error, culture);
		}

		/// <summary>
		/// Changes the error code and sets the appropriate description text.
		/// </summary>
		/// <param name="error">The <see cref="ErrorCode"/> to set.</param>
		public void SetError(ErrorCode error) {
			// Null culture: ErrorUtils chooses the language.
			this.SetError(error, null);
		}

	}

}
