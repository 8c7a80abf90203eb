using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  /// <summary>
  /// User object got configured.  It will remain HW event because it has unique flag which matter for reporting until reporting has been updated.
  /// </summary>
  public sealed class UserConfigured : ClientEvent
  {
    /// <summary>
    /// Indicates the change within the user object.
    /// </summary>
    public int ChangeType { get; set; } = -1;

    /// <summary>
    /// Name of the configured user.
    /// </summary>
    public string Username { get; set; } = string.Empty;

    /// <summary>
    /// Leaves ChangeType at -1 and Username empty until they are assigned.
    /// </summary>
    public UserConfigured() : base(EventType.UserConfigured) { }
    public UserConfigured(long eventID, long sourceID, long causeID, int changeType, DateTime time)
      : base(eventID, EventType.UserConfigured, sourceID, causeID, time)
    {
      ChangeType = changeType;
    }
  }
}
