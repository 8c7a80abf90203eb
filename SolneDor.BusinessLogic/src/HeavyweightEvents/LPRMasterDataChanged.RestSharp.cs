using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RestSharp.Serializers;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
	/// <summary>
	/// Event raised when license plate master data changes. Each changed entry is one "masterid"
	/// element inside "masterparams".
	/// </summary>
	[Serializable]
	public class LPRMasterDataChanged : HeavyweightEvent
	{
		/// <summary>
		/// Both XmlSerializer and RestSharp attributes name the same elements, so a rename must be
		/// made in both.
		/// </summary>
		[XmlArray("masterparams")]
		[XmlArrayItem(typeof(LPRMasterDataChangedList), ElementName = "masterid")]
		[SerializeAs(Name = "masterparams")]
		public List<LPRMasterDataChangedList> MasterDataChangedList { get; set; }

		/// <summary>
		/// Parameterless constructor for deserializers. It sets only Type, and
		/// MasterDataChangedList stays null until it is filled.
		/// </summary>
		public LPRMasterDataChanged()
		{
			Type = EventType.LPRMasterDataChanged;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LPRMasterDataChanged"/> class.
		/// </summary>
		/// <param name="eventID">ID of the event.</param>
		/// <param name="sourceID">ID of the source that raised the event.</param>
		/// <param name="causeID">ID of the event that caused this event.</param>
		/// <param name="time">Time of the event.</param>
		public LPRMasterDataChanged(long eventID, long sourceID, long causeID, DateTime time) :
			base(eventID, EventType.LPRMasterDataChanged, sourceID, causeID, time) {}

		protected override string GetAppendTextForToString()
		{
			return string.Format("LPR master data changed = {0}", SourceID);
		}
	}

	/// <summary>
	/// One changed master data entry, laid out as in the sample XML below.
	/// </summary>
	[Serializable]
	[SerializeAs(Name = "masterid")]
	public class LPRMasterDataChangedList
	{
		/*<masterparams>
		 <masterid>
			<lptext type="string">2tac</lptext>
			<countrycd type="int">-1</countrycd>
			<group type="ulong">3786</group>
		 </masterid>
		</masterparams> */

		[XmlElement("lptext")]
		[SerializeAs(Name = "lptext")]
		public String LicensePlateText { get; set; }

		/// <summary>
		/// The sample carries -1 as a country code.
		/// </summary>
		[XmlElement("countrycd")]
		[SerializeAs(Name = "countrycd")]
		public int CountryCode { get; set; }

		/// <summary>
		/// The wire type is "ulong" but GroupID is a signed long.
		/// </summary>
		[XmlElement("group")]
		[SerializeAs(Name = "group")]
		public long GroupID { get; set; }
	}
}
