/*
 * Heavyweight event that lists changed license plate master data. XML writes the list as an
 * eventlist element with one event element per entry.
 */
using SolneDor.Base;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  public sealed class LprMasterDataChanged : HeavyweightEvent
  {
    public LprMasterDataChanged() : base(EventType.LicensePlateMasterDataChanged) { }

    /// <summary>
    /// No initializer here, so ChangedList is null until it is assigned.
    /// </summary>
    [XmlArray("eventlist")]
    [XmlArrayItem(typeof(LprMasterDataChangedEntry), ElementName = "event")]
    public List<LprMasterDataChangedEntry> ChangedList { get; set; }
  }
}
