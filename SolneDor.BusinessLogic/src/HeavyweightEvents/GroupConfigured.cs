using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  /// <summary>
  /// Group object got configured.  It will remain HW event because it has unique flag which matter for reporting until reporting has been updated.
  /// </summary>
  public sealed class GroupConfigured : ClientEvent
  {
    /// <summary>
    /// Indicates the change within the group object.
    /// </summary>
    public int ChangeType { get; set; } = -1;

    /// <summary>
    /// Name of the configured group.
    /// </summary>
    public string Groupname { get; set; } = string.Empty;

    /// <summary>
    /// Leaves ChangeType at -1 and Groupname empty until they are assigned.
    /// </summary>
    public GroupConfigured() : base(EventType.GroupConfigured) { }
    public GroupConfigured(long eventID, long sourceID, long causeID, int changeType, DateTime time)
      : base(eventID, EventType.GroupConfigured, sourceID, causeID, time)
    {
      ChangeType = changeType;
    }
  }
}
