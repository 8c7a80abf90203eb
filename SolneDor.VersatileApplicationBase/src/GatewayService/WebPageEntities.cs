/*
 * Data-contract types sent back to web page clients: a list of entities, each with a name, ID and
 * URL, and an error code and description both for the whole list and for each entry. Both levels
 * start as Error.Unknown. Setting ErrorCode or calling SetError goes through ErrorUtils.SetError,
 * which fills the code and its description together.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.Media;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Web.Services;

namespace SolneDor.GatewayService {
	[DataContract]
	public class WebPageEntities {

		/// <summary>
		/// Setting errorcode.
		/// </summary>
		[DataMember, XmlElement(ElementName = "errorCode")]
		public int ErrorCode {
			get { return _error; }
			// The value is stored first, then SetError lets ErrorUtils rewrite both _error and
			// ErrorDescription from that code, so the two always match.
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
		/// Entities to send back to the client
		/// </summary>
		[DataMember, XmlElement(ElementName = "entities")]
		public List<WebPageEntityInfo> Entities = new List<WebPageEntityInfo>();

		public void SetError(ErrorCode error, System.Globalization.CultureInfo culture) {
			ErrorUtils.SetError(out _error, out ErrorDescription, error, culture);
		}

		public void SetError(ErrorCode error) {
			SetError(error, null);
		}
	}

	[DataContract]
	public struct WebPageEntityInfo {

		[DataMember()]
		public int ErrorCode;

		[DataMember()]
		public string ErrorDescription;

		[DataMember()]
		public long EntityID;

		/// <summary>
		/// The name of entity
		/// </summary>
		[DataMember()]
		public string EntityName;

		[DataMember()]
		public string URL;

		/// <summary>
		/// A struct constructor must assign every field, so the error fields start as Unknown until
		/// SetError is called.
		/// </summary>
		public WebPageEntityInfo(string entityName, long entityID, string url) {
			EntityID = entityID;
			EntityName = entityName;
			URL = url;
			ErrorCode = (int)Error.Unknown.Code;
			ErrorDescription = Error.Unknown.ToString();
		}

		public void SetError(ErrorCode error, System.Globalization.CultureInfo culture) {
			// The public fields are passed by out, so ErrorUtils writes the code and description
			// into this struct directly.
			ErrorUtils.SetError(out ErrorCode, out ErrorDescription, error, culture);
		}

		public void SetError(ErrorCode error) {
			SetError(error, null);
		}
	}
}
