/*
 * Holds one license plate master-data record: plate text, country code and group ID. XML and
 * RestSharp use the same element names, and RestSharp names the record masterid.
 */
using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace SolneDor.BusinessLogic
{
	[Serializable]
	[SerializeAs(Name = "masterid")]
	public class LPRMasterDataChangedList
	{
		[XmlElement("lptext")]
		[SerializeAs(Name = "lptext")]
		public String LicensePlateText { get; set; }

		[XmlElement("countrycd")]
		[SerializeAs(Name = "countrycd")]
		public Int32 CountryCode { get; set; }

		[XmlElement("group")]
		[SerializeAs(Name = "group")]
		public Int64 GroupID { get; set; }
	}
}
