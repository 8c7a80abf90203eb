/*
 * Client event recording a changed entity property in report mode, with entity type, name, user
 * and IP address. The type travels as a long in XML and is exposed as EntityType through a cast.
 */
using SolneDor.Base;
using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  /// <summary>
  /// an entitys property has been changed
  /// </summary>
  public sealed class ReportModeEntityConfigured : ClientEvent
  {
    /// <summary>
    /// The XML element is named EntityType, even though the property holds the raw long.
    /// </summary>
    [XmlElement(ElementName = "EntityType")]
    public long EntityTypeAsLong { get; set; }
    /// <summary>
    /// Not serialized; it is computed from EntityTypeAsLong on every read and has no setter.
    /// </summary>
    [XmlIgnore]
    public EntityType EntityType { get { return (EntityType)EntityTypeAsLong; } }
    public string EntityName { get; set; }
    public string User { get; set; }
    public string IpAddress { get; set; }

    public ReportModeEntityConfigured() : base(EventType.ReportModeEntityConfigured) { }
    public ReportModeEntityConfigured(long eventID, long sourceID, long causeID, DateTime time)
      : base(eventID, EventType.ReportModeEntityConfigured, sourceID, causeID, time) { }

    protected override string GetAppendTextForToString()
    {
      // Reports only entity name and user; a null part becomes an empty string in the
      // concatenation.
      return "Entity name = " + EntityName + ", User = " + User;
    }
  }
}
