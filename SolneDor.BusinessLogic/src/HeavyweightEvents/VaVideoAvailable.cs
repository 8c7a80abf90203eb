/*
 * Heavyweight event of type VaVideoAvailable with no fields of its own; the second constructor
 * fills ID, source, cause and time through the base.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  public sealed class VaVideoAvailable : HeavyweightEvent
  {
    public VaVideoAvailable() : base(SolneDor.Base.EventType.VaVideoAvailable) { }

    public VaVideoAvailable(long eventID, long sourceID, long causeID, DateTime time)
      : base(eventID, Base.EventType.VaVideoAvailable, sourceID, causeID, time) { }
  }
}
