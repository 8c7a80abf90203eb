using System;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  /// <summary>
  /// Fires if a Stream got disabled
  /// </summary>
  public sealed class CameraStreamDisabled : HeavyweightEvent
  {
    /// <summary>
    /// Ctor
    /// </summary>
    public CameraStreamDisabled() : base(EventType.CameraStreamDisabled) { }

    /// <summary>
    /// Ctor for serialisation
    /// </summary>
    public CameraStreamDisabled(long eventID, long sourceID, long causeID, DateTime time)
      : base(eventID, EventType.CameraStreamDisabled, sourceID, causeID, time) { }
  }

  /// <summary>
  /// Fires if a Stream got enabled
  /// </summary>
  public sealed class CameraStreamEnabled : HeavyweightEvent
  {
    /// <summary>
    /// Default constructor used when the event is first raised.
    /// </summary>
    public CameraStreamEnabled() : base(EventType.CameraStreamEnabled) { }

    /// <summary>
    /// Ctor for serialisation
    /// </summary>
    public CameraStreamEnabled(long eventID, long sourceID, long causeID, DateTime time)
        : base(eventID, EventType.CameraStreamEnabled, sourceID, causeID, time) { }
  }
}
