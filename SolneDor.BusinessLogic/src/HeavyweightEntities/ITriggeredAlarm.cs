using System.Collections.Generic;

using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  /// <summary>
  /// This interface covers the data received from the server for a triggered alarm event.
  /// Note: If you remove any method or property here, you will break the API support! Better raise the API version in that case!
  /// </summary>
  public partial interface ITriggeredAlarm : TriggeredAlarm // the name the client (061) uses for the same alarm
  {
    /// <summary>
    /// The alarm that was triggered. Most data should be taken form it!
    /// </summary>
    Alarm Alarm { get; }

    /// <summary>
    /// Some event specific data of the triggered alarm.
    /// </summary>
    HeavyweightEvent Event { get; }

    /// <summary>
    /// The ID of the event that triggered the alarm.
    /// </summary>
    long EventID { get; }

    /// <summary>
    /// Use this to check if CameraIDs is valid. This can be invalid when this is a old log entry from a
    /// previous Lanratra VMS version (mainly 6.5).
    /// </summary>
    bool RecordingCameraIDsValid { get; }

    /// <summary>
    /// The list of cameras that were triggered by the alarm.
    /// This is only sent by the SCS if the IsVersion is higher than 1!
    /// </summary>
    IList<long> RecordingCameraIDs { get; }
  }
}
