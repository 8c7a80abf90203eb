using System;
using System.Runtime.Serialization;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Xml.Serialization;
namespace SolneDor.GatewayService {
	[DataContract]
	public class VersionInfo {
		/// <summary>
		/// Setting errorcode.
		/// </summary>
		[DataMember, XmlElement(ElementName = "errorCode")]
		public int ErrorCode {
			get { return _error; }
			set {
				_error = value;
				SetError((ErrorCode) value); }
		}

		/// <summary>
		/// Errorcode container
		/// </summary>
		private int _error = (int)Error.Unknown.Code;

		/// <summary>
		/// Error description to the current <see cref="ErrorCode"/>
		/// </summary>
		[DataMember, XmlElement(ElementName = "errorDescription")]
		public string ErrorDescription = Error.Unknown.ToString();

		/// <summary>
		/// Version string to identify matching components and supported functionality.
		/// </summary>
		[DataMember, XmlElement(ElementName = "version")]
		public string Version = String.Empty;
		/// <summary>
		/// Optional version info (used to indicate local changes added to a basic release)
		/// </summary>
		[DataMember, XmlElement(ElementName = "patch")]
		public string Patch = String.Empty;

		public void SetError(ErrorCode error, System.Globalization.CultureInfo culture) {
			ErrorUtils.SetError(out _error, out ErrorDescription, error, culture);
		}

		public void SetError(ErrorCode error) {
			SetError(error, null);
		}
	}
}
