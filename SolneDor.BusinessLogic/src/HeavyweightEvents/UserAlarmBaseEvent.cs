/*
 * Abstract base for user alarm client events. It adds a user comment and formats the inherited
 * user together with that comment as text.
 */
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  public abstract class UserAlarmBaseEvent : ClientEvent
  {
    public string UserComment { get; set; }

    protected UserAlarmBaseEvent(EventType eventType) : base(eventType) { }
    protected UserAlarmBaseEvent(long eventID, EventType eventType, long sourceID, long causeID, DateTime time)
      : base(eventID, eventType, sourceID, causeID, time) { }

    protected override string GetAppendTextForToString()
    {
      // For example "User = <user>, Comment = checked". A null comment gives an empty comment
      // part, not an exception.
      return "User = " + ActiveDirectoryUser + ", Comment = " + UserComment;
    }
  }
}
