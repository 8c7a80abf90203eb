using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RestSharp.Serializers;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
	/// <summary>
	/// Event carrying one or more plate recognitions. Each entry is an "event" element under
	/// "eventlist".
	/// </summary>
	[Serializable]
	public class LPRRecognitionEvent : HeavyweightEvent
	{
		/// <summary>
		/// The XmlSerializer and RestSharp attributes name the same elements and must be kept in
		/// step.
		/// </summary>
		[XmlArray("eventlist")]
		[XmlArrayItem(typeof(LPRRecognitionEventList), ElementName = "event")]
		[SerializeAs(Name = "eventlist")]
		public List<LPRRecognitionEventList> RecognitionList { get; set; }

		/// <summary>
		/// Parameterless constructor for deserializers. RecognitionList stays null until it is
		/// filled.
		/// </summary>
		public LPRRecognitionEvent()
		{
			Type = EventType.LPRRecognition;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LPRRecognitionEvent"/> class.
		/// </summary>
		/// <param name="eventID">ID of the event.</param>
		/// <param name="sourceID">ID of the source that raised the event.</param>
		/// <param name="causeID">ID of the event that caused this event.</param>
		/// <param name="time">Time of the event.</param>
		public LPRRecognitionEvent(long eventID, long sourceID, long causeID, DateTime time) :
			base(eventID, EventType.LPRRecognition, sourceID, causeID, time){}


		protected override string GetAppendTextForToString()
		{
			return string.Format("LPR recognition = {0}", SourceID);
		}
	}

	/// <summary>
	/// A single recognition. The element names below must match the incoming XML exactly, including
	/// the underscores.
	/// </summary>
	[Serializable]
	[SerializeAs(Name = "event")]
	public class LPRRecognitionEventList
	{
		//<confidence type="int">62</confidence>

		[XmlElement("confidence")]
		[SerializeAs(Name = "confidence")]
		public int Confidence { get; set; }

		//<country type="string">Suoimi</country>

		[XmlElement("country")]
		[SerializeAs(Name = "country")]
		public string Country { get; set; }

		//<country_code type="int">0</country_code>


		[XmlElement("country_code")]
		[SerializeAs(Name = "country_code")]
		public int CountryCode { get; set; }

		//<group_id type="ulong">3215595671130741311</group_id>
		[XmlElement("group_id")]
		[SerializeAs(Name = "group_id")]
		public long GroupID { get; set; }

		//<group_name>Sonstiges</group_name>
		[XmlElement("group_name")]
		[SerializeAs(Name = "group_name")]
		public string GroupName { get; set; }

		//<lane_id type="ulong">3215595131644340738</lane_id>

		[XmlElement("lane_id")]
		[SerializeAs(Name = "lane_id")]
		public long LaneID { get; set; }

		//<lane_name>DE LaneTest 1</lane_name>
		[XmlElement("lane_name")]
		[SerializeAs(Name = "lane_name")]
		public string LaneName { get; set; }

		/// <summary>
		/// Plate text as recognized, in the same "lptext" element name the master data entries use.
		/// </summary>
		[XmlElement("lptext")]
		[SerializeAs(Name = "lptext")]
		public string LicensePlateText { get; set; }

		//<timestamp type="longlong">7128674185772851200</timestamp>
		[XmlElement("timestamp")]
		[SerializeAs(Name = "timestamp")]
		public long Timestmap { get; set; }
	}
}
