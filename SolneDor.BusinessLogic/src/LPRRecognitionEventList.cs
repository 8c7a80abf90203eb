/*
 * Describes one recognition event: confidence, group ID and name, country name and code, lane ID
 * and name, plate text and an Int64 timestamp. Every property carries the same element name for
 * XmlSerializer and RestSharp, and RestSharp names the record event.
 */
using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace SolneDor.BusinessLogic
{
	[Serializable]
	[SerializeAs(Name = "event")]
	public class LPRRecognitionEventList
	{
		[XmlElement("confidence")]
		[SerializeAs(Name = "confidence")]
		public Int32 Confidence { get; set; }

		[XmlElement("group_id")]
		[SerializeAs(Name = "group_id")]
		public Int64 GroupID { get; set; }

		[XmlElement("group_name")]
		[SerializeAs(Name = "group_name")]
		public string GroupName { get; set; }

		[XmlElement("country")]
		[SerializeAs(Name = "country")]
		public string Country { get; set; }

		[XmlElement("country_code")]
		[SerializeAs(Name = "country_code")]
		public int CountryCode { get; set; }

		[XmlElement("lane_id")]
		[SerializeAs(Name = "lane_id")]
		public Int64 LaneID { get; set; }

		[XmlElement("lane_name")]
		[SerializeAs(Name = "lane_name")]
		public string LaneName { get; set; }

		[XmlElement("lptext")]
		[SerializeAs(Name = "lptext")]
		public string LicensePlateText { get; set; }

		[XmlElement("timestamp")]
		[SerializeAs(Name = "timestamp")]
		public Int64 Timestmap { get; set; }

		/// <summary>
		/// The parameterless constructor lets the serializers create an instance before filling its
		/// properties.
		/// </summary>
		public LPRRecognitionEventList() { }
	}
}
