/*
 * Heavyweight event of type FailedLogin. Apart from the base identifiers, which the second
 * constructor fills, it records only the name of the remote host.
 */
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  public sealed class FailedLoginAttempt : HeavyweightEvent
  {
    public FailedLoginAttempt() : base(EventType.FailedLogin) { }
    public FailedLoginAttempt(long eventID, long sourceID, long causeID, DateTime time)
      : base(eventID, EventType.FailedLogin, sourceID, causeID, time) { }

    /// <summary>
    /// Name of remote host
    /// </summary>
    public string RemoteHostName { get; set; }
  }
}
