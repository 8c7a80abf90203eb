/*
 * Restricts archive ranges to the recordings of one alarm scenario. Normal ranges are all dropped.
 * Alarm ranges are narrowed to the alarm recordings whose ID matches the scenario.
 */
using SolneDor.BusinessLogic;
using System;
using System.Collections.Generic;

namespace SolneDor.Controls
{
  public class AlarmRecordingsRestriction : ArchiveRestriction
  {
    public long AlarmScenarioID { get; private set; }

    public AlarmRecordingsRestriction(long id)
    {
      AlarmScenarioID = id;
    }

    public List<Base.Range> FilterNormalRanges(List<Base.Range> ranges)
    {
      return new List<Base.Range>();
    }

    public List<Base.Range> FilterAlarmRanges(List<Base.Range> ranges)
    {
      // A negative scenario ID passes the input list through unchanged, as the same list instance.
      if (AlarmScenarioID < 0)
      {
        return ranges;
      }

      var result = new List<Base.Range>();
      foreach (var range in ranges)
      {
        foreach (var alarmInfo in range.AlarmRecordingInfos)
        {
          if (alarmInfo.ID == AlarmScenarioID)
          {
            // Each matching recording becomes its own range, spanning just that recording's start
            // and stop and holding only that info, so one range with two matches yields two
            // ranges.
            var r = new Base.Range(range.InstallationID, range.ID, true, alarmInfo.Start, alarmInfo.Stop);
            r.AlarmRecordingInfos.Add(alarmInfo);
            result.Add(r);
          }
        }
      }
      return result;
    }
  }
}
