/*
 * Client event of type AlarmClassified that carries the ID of the classification tag. Its text
 * override reports the inherited ActiveDirectoryUser together with that ID.
 */
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  public sealed class AlarmClassified : ClientEvent
  {
    /// <summary>
    /// ID of the classification tag initiated.
    /// </summary>
    public int ClassificationId { get; set; }

    public AlarmClassified() : base(EventType.AlarmClassified) { }
    public AlarmClassified(long eventID, long sourceID, long causeID, DateTime time)
      : base(eventID, EventType.AlarmClassified, sourceID, causeID, time) { }

    protected override string GetAppendTextForToString()
    {
      // With ClassificationId 3 this returns "User = <user>, Classification = 3".
      return string.Format("User = {0}, Classification = {1}", ActiveDirectoryUser, ClassificationId);
    }
  }
}
