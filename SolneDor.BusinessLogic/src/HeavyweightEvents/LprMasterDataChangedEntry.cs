/*
 * One changed plate record, serialized as lptext, group_id and country_code elements. Because
 * GroupIds is a list under XmlElement, each ID becomes its own group_id element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  [Serializable]
  public sealed class LprMasterDataChangedEntry
  {
    [XmlElement("lptext")]
    public string LicensePlateText { get; set; }

    [XmlElement("group_id")]
    public List<long> GroupIds { get; set; }

    [XmlElement("country_code")]
    public int CountryCode { get; set; }
  }
}
