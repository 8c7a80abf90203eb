/*
 * Describes one video-wall layer for data-contract transfer: its ID, number, name, display agent,
 * grid cells and an error code with description, both starting as Error.Unknown.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
	[DataContract]
	public class VideoWallLayerInfo
	{
		[DataMember]
		public long LayerID = 0;
		
		[DataMember]
		public int LayerNumber = 0;

		private int _error = (int)Error.Unknown.Code;

		[DataMember]
		[XmlElement(ElementName = "errorCode")]
		public int ErrorCode
		{
			get { return _error; }
			// Setting the code also calls SetError, which rewrites _error and ErrorDescription
			// through ErrorUtils, so the description follows the code.
			set
			{
				_error = value;
				SetError((ErrorCode)value);
			}
		}
		[DataMember]
		[XmlElement(ElementName = "errorDescription")]
		public string ErrorDescription = (Error.Unknown).ToString();

		[DataMember]
		public string DisplayAgent { get; set; } = string.Empty;

		[DataMember]
		public string LayerName = string.Empty;

		[DataMember]
		public List<VideoWallGridElementInfo> GridElements = new List<VideoWallGridElementInfo>();

		public void SetError(ErrorCode error, CultureInfo culture)
		{
			ErrorUtils.SetError(out _error, out ErrorDescription, error, culture);
		}

		public void SetError(ErrorCode error)
		{
			SetError(error, null);
		}
	}
}
