using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SolneDor.GatewayService {
	/// <summary>
	/// Grouping info for one surveillance display
	/// Layer Information
	/// </summary>
	[Serializable]
	[DataContract]
	public class LayerInfo {
		
		/// <summary>
		/// Unique ID of the layer.
		/// </summary>
		[DataMember]		
		public long LayerID;

		/// <summary>
		/// Value of the current ErrorCode (=the current error).
		/// </summary>
		[DataMember]
		[XmlElement(ElementName = "errorCode")]
		public Int32 ErrorCode {
			// Returns the stored code.
			get { return this._error; }
			set { 
                this._error = value;
				// Setting the code replaces ErrorDescription with the default-language text for
				// that code.
				this.SetError((ErrorCode) value);
			}
		}

		/// <summary>
		/// A layer result reports Unknown until an error is set.
		/// </summary>
		private Int32 _error = (int)Error.Unknown.Code;

		/// <summary>
		/// Value of the current ErrorDescription (=the current error description).
		/// </summary>
		[DataMember]
		[XmlElement(ElementName = "errorDescription")]
		public String ErrorDescription = Error.Unknown.ToString();

		/// <summary>
		/// The user friendly name of the layer
		/// </summary>
		[DataMember]
		public String LayerName = String.Empty;
		/// <summary>
		/// A List of <see cref="GridElementInfo"/>
		/// </summary>
		[DataMember]
		public List<GridElementInfo> GridElements = new List<GridElementInfo>();

		/// <summary>
		/// Changes the error code and sets the appropriate description text according to the culture.
		/// </summary>
		/// <param name="error">The <see cref="ErrorCode"/> to set.</param>
		/// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> wich sets the ErrorDescription's language.
		/// Default: English ("en-us")</param>
		public void SetError(ErrorCode error, System.Globalization.CultureInfo culture) {
			// The code and the localized description are set together.
			ErrorUtils.SetError(out this._error, out this.ErrorDescription, error, culture);
		}

		/// <summary>
		/// Changes the error code and sets the appropriate description text.
		/// </summary>
		/// <param name="error">The <see cref="ErrorCode"/> to set.</param>
		public void SetError(ErrorCode error) {
			// A null culture means ErrorUtils uses the default language.
			this.SetError(error, null);
		}
	}
}
