/*
 * One plate recognition with text, country, confidence, lane and timestamp, each stored under its
 * own lower-case XML element name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  [Serializable]
  public sealed class LprRecognitionEntry
  {
    [XmlElement("lptext")]
    public string LicensePlateText { get; set; }

    [XmlElement("country_code")]
    public int CountryCode { get; set; }

    [XmlElement("country")]
    public string Country { get; set; }

    [XmlElement("confidence")]
    public int Confidence { get; set; }

    [XmlElement("lane_id")]
    public long LaneID { get; set; }

    [XmlElement("lane_name")]
    public string LaneName { get; set; }

    [XmlElement("timestamp")]
    public long Timestamp { get; set; }

    /// <summary>
    /// Each group ID is written as a separate group_id element with no wrapping element. The list
    /// starts empty, so a recognition without groups writes none.
    /// </summary>
    [XmlElement("group_id")]
    public List<long> GroupIds { get; set; } = new List<long>();
  }
}
