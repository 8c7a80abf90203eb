/*
 * Keeps the record of one triggered alarm: the alarm definition, the event that triggered it, its
 * status and the IDs of the recording cameras. Derived classes fill Alarm, Event and the camera
 * list through protected members. InstallationID, EventID, AlarmID and Time are all read from
 * Event, and fall back to Guid.Empty, -1, -1 and DateTime.MinValue when Event is null. Equality
 * and hashing use EventID alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class DefaultTriggeredAlarm : ITriggeredAlarm
  {
    public Alarm Alarm { get; protected set; }

    public HeavyweightEvent Event { get; protected set; }

    public AlarmStatus Status { get; set; }

    public bool RecordingCameraIDsValid { get; protected set; }

    protected List<long> RecordingCamIds;
    /// <summary>
    /// Each call wraps the live list without copying it, so callers cannot change it but do see
    /// later additions.
    /// </summary>
    public IList<long> RecordingCameraIDs
    {
      get
      {
        // public access / write-protected
        return new ReadOnlyCollection<long>(RecordingCamIds);
      }
    }

    public bool AlarmEnded { get; set; }

    public DateTime EndTime { get; set; }

    public DateTime Time
    {
        get { return Event != null ? TimeConversion.LongToDateTime(Event.TimeAsLong) : DateTime.MinValue; }
    }

    public Guid InstallationID => Event?.InstallationID ?? Guid.Empty;

    public long EventID => Event?.EventID ?? -1;

    public long AlarmID => Event?.SourceID ?? -1;

    /// <summary>
    /// Confirmed also counts as processed, so setting true on a Confirmed alarm turns it into
    /// Processed, and setting false resets it to New.
    /// </summary>
    public bool Processed
    {
      get { return Status == AlarmStatus.Processed || Status == AlarmStatus.Confirmed; }
      set { Status = value ? AlarmStatus.Processed : AlarmStatus.New; }
    }

    public DefaultTriggeredAlarm()
    {
      Status = AlarmStatus.New;
      RecordingCameraIDsValid = true;
      RecordingCamIds = new List<long>();
      AlarmEnded = false;
    }

    public override string ToString()
    {
      // Uses the null-checked properties above.
      return "[DefaultTriggeredAlarm] Installation = " + InstallationID + ", AlarmID = " + AlarmID + ", EventID = " + EventID + ", Time = " + Time.ToShortTimeString() + ", " + (Alarm == null ? "Alarm not loaded" : Alarm.ToString());
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      var otherAlarm = obj as ITriggeredAlarm;
      if (otherAlarm == null)
        return false;

      // Any ITriggeredAlarm with the same EventID is equal, whatever its type, status or cameras.
      return this.EventID == otherAlarm.EventID;
    }

    public override int GetHashCode()
    {
      // The cast keeps only the low 32 bits, which still matches Equals because equal EventIDs
      // give equal hashes.
      return (int)EventID;
    }
  }
}
