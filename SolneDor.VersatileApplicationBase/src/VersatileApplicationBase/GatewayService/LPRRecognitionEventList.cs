/*
 * Defines the XML shapes for two payloads. One is a list of changed plate master data entries,
 * each with plate text, country code and group. The other is a list of recognition events, each
 * carrying confidence, group, country, lane, plate text and a timestamp. The XmlArray,
 * XmlArrayItem and XmlElement attributes set every element name that XmlSerializer writes and
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.VersatileApplicationBase.GatewayService
{
    [Serializable]
    public sealed class LPRMasterDataChanged
    {
        public LPRMasterDataChanged()
        {
            // Starts with an empty list, so callers can add entries at once and an empty change
            // set serialises as an empty masterparams element.
            MasterDataChangedList = new List<LPRMasterDataChangedList>();
        }

        /// <summary>
        /// Serialises as a masterparams element, with each entry written as a masterid element.
        /// </summary>
        [XmlArray("masterparams")]
        [XmlArrayItem(typeof(LPRMasterDataChangedList), ElementName = "masterid")]
        public List<LPRMasterDataChangedList> MasterDataChangedList { get; set; }
    }

    [Serializable]
    public class LPRMasterDataChangedList
    {
        [XmlElement("lptext")]
        public string LicensePlateText { get; set; }

        [XmlElement("countrycd")]
        public int CountryCode { get; set; }

        [XmlElement("group")]
        public long GroupID { get; set; }
    }

    [Serializable]
    public sealed class LPRRecognitionEvent
    {
        public LPRRecognitionEvent()
        {
            // Starts empty for the same reason; events are written as event elements inside
            // eventlist.
            RecognitionList = new List<LPRRecognitionEventList>();
        }

        [XmlArray("eventlist")]
        [XmlArrayItem(typeof(LPRRecognitionEventList), ElementName = "event")]
        public List<LPRRecognitionEventList> RecognitionList { get; set; }
    }

    [Serializable]
    public class LPRRecognitionEventList
    {
        [XmlElement("confidence")]
        public int Confidence { get; set; }

        [XmlElement("group_id")]
        public long GroupID { get; set; }

        [XmlElement("group_name")]
        public string GroupName { get; set; }

        [XmlElement("country")]
        public string Country { get; set; }

        [XmlElement("country_code")]
        public int CountryCode { get; set; }

        [XmlElement("lane_id")]
        public long LaneID { get; set; }

        [XmlElement("lane_name")]
        public string LaneName { get; set; }

        [XmlElement("lptext")]
        public string LicensePlateText { get; set; }

        /// <summary>
        /// The XML element name comes from the attribute, timestamp, not from the property name
        /// Timestmap.
        /// </summary>
        [XmlElement("timestamp")]
        public long Timestmap { get; set; }
    }
}
