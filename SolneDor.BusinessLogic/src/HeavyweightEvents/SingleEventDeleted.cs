/*
 * Records that one event was deleted, storing the deleted event's type as an XML-serialized long
 * with a typed enum property over it.
 */
using SolneDor.Base;
using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  public sealed class SingleEventDeleted : HeavyweightEvent
  {
    /// <summary>
    /// Defaults to -1, which the getter reads back as Unknown unless -1 is a defined EventType
    /// value.
    /// </summary>
    [XmlElement(ElementName = "eventType")]
    public long DeletedEventTypeAsLong { get; set; } = -1;

    /// <summary>
    /// XmlSerializer skips this property, so only the long above is written, under the element name
    /// eventType.
    /// </summary>
    [XmlIgnore]
    public Base.EventType DeletedEventType
    {
      get
      {
        // Unknown values read back as EventType.Unknown instead of an undefined enum value.
        if (Enum.IsDefined(typeof(Base.EventType), DeletedEventTypeAsLong))
        {
          return (Base.EventType)DeletedEventTypeAsLong;
        }
        return EventType.Unknown;
      }
      set { DeletedEventTypeAsLong = (long)value; }
    }

    /// <summary>
    /// XmlSerializer needs this parameterless constructor to create instances when reading XML.
    /// </summary>
    public SingleEventDeleted() : base(EventType.SingleEventDeleted) { }
    public SingleEventDeleted(long eventID, long sourceID, long causeID, DateTime time)
      : base(eventID, EventType.SingleEventDeleted, sourceID, causeID, time) { }

    protected override string GetAppendTextForToString()
    {
      return string.Format("Deleted event type = {0}", SourceID);
    }
  }
}
