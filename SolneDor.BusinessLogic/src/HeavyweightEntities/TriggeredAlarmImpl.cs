/*
 * Builds a triggered alarm from an AlarmTriggered event. Version 1 events carry no camera list, so
 * the camera IDs are marked invalid. The two-argument constructor also sets the alarm and its end
 * time.
 */
using System;

using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class TriggeredAlarmImpl : DefaultTriggeredAlarm
  {
    public TriggeredAlarmImpl(AlarmTriggered args)
    {
      Event = args;

      if (args.Version == 1)
      {
        RecordingCameraIDsValid = false;
        return;
      }

      RecordingCameraIDsValid = true;
      RecordingCamIds.AddRange(args.CameraIDs);
    }

    public TriggeredAlarmImpl(AlarmTriggered args, Alarm alarm) : this(args)
    {
      Alarm = alarm;
      CalculateEndTime(args.Time);
    }

    public void CalculateEndTime(DateTime time)
    {
      // Alarm must be set before this runs. Duration is taken as milliseconds, so 30000 puts
      // EndTime 30 seconds after the given time.
      EndTime = time + new TimeSpan(0, 0, 0, 0, (int)Alarm.Duration);
    }
  }
}
