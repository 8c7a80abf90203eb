namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  using System;
  using System.Collections.Generic;
  using SolneDor.Base;

  /// <summary>
  /// Door states are bit values, so a reported state may combine several flags, such as locked and
  /// tampered. UNKOWN is -1 and has every bit set, so test it by equality before any flag test.
  /// </summary>
  public enum SiPassDoorStates
  {
    /// <summary>
    /// Sets every bit, so a flag test on this value matches all states.
    /// </summary>
    UNKOWN = -1,
    LOCKED = 0x01,
    UNLOCKED = 0x02,
    /// <summary>
    /// Values jump from 0x02 to 0x80; the values in between are not defined here.
    /// </summary>
    FORCED_OPEN = 0x80,
    OPEN_TOO_LONG = 0x0100,
    ALARMED = 0x0200,
    TAMPERED = 0x0400,
    // The unset state that the door page leaves out of its status rows.
    DOORSTATE_NOTSET = UNKOWN
  };

  /// <summary>
  /// This class has two modes. The first is used, when the state parameter is UnSet. In this case the 
  /// value for end time is not used. The other one is used when the alarm has set a state. Then the 
  /// class represents the state changes until it goes on again.
  /// </summary>
  public interface TriggeredAlarm
  {
    /// <summary>
    /// Gets the alarm, which was triggered.
    /// </summary>
    Alarm Alarm { get; }

    /// <summary>
    /// Gets the event which triggered the alarm.
    /// </summary>
    HeavyweightEvent Event { get; }

    /// <summary>
    /// Gets the status of the alarm.
    /// </summary>
    AlarmStatus Status { get; }

    /// <summary>
    /// Gets a value indicating whether the alarm has ended.
    /// </summary>
    bool AlarmEnded { get; }

    /// <summary>
    /// Gets the time the status has ended. This property has only a value, when the alarm has got a status.
    /// </summary>
    DateTime EndTime { get; }

    /// <summary>
    /// Gets the time, the alarm was triggered, last status update was processed.
    /// </summary>
    DateTime Time { get; }

    /// <summary>
    /// Gets the installation id. It is used to get set the current IP of the camera.
    /// </summary>
    Guid InstallationID { get; }

    /// <summary>
    /// Gets the event ID.
    /// </summary>
    long EventID { get; }

    /// <summary>
    /// Gets the alarm ID.
    /// </summary>
    long AlarmID { get; }

    /// <summary>
    /// Gets the value indicating whether the recording camera IDs are valid
    /// </summary>
    bool RecordingCameraIDsValid { get; }

    /// <summary>
    /// Collection of recording camera IDs to start when a link to an actually nonexisting camera is used.
    /// </summary>
    IList<long> RecordingCameraIDs { get; }

    /// <summary>
    /// Gets the value indicating whether alarm was already processed
    /// </summary>
    bool Processed { get; }
  }
}
