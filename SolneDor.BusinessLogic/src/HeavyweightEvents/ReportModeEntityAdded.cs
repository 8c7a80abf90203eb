/*
 * Client event recording an entity added in report mode, with its type, name, user and IP address.
 * The type is stored as a long for XML and cast to EntityType on read.
 */
using SolneDor.Base;
using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  /// <summary>
  /// an entity, e.g. a user or a usergroup, has been added
  /// </summary>
  public sealed class ReportModeEntityAdded : ClientEvent
  {
    /// <summary>
    /// Serialized under the element name EntityType, so the XML keeps that name while the enum view
    /// below is skipped.
    /// </summary>
    [XmlElement(ElementName = "EntityType")]
    public long EntityTypeAsLong { get; set; }
    /// <summary>
    /// A plain cast, so a long with no matching enum member still reads without error.
    /// </summary>
    [XmlIgnore]
    public EntityType EntityType { get { return (EntityType)EntityTypeAsLong; } }
    public string EntityName { get; set; }
    public string User { get; set; }
    public string IpAddress { get; set; }

    public ReportModeEntityAdded() : base(EventType.ReportModeEntityAdded) { }
    public ReportModeEntityAdded(long eventID, long sourceID, long causeID, DateTime time)
      : base(eventID, EventType.ReportModeEntityAdded, sourceID, causeID, time) { }

    protected override string GetAppendTextForToString()
    {
      // IpAddress is not part of this text.
      return "Entity name = " + EntityName + ", User = " + User;
    }
  }
}
