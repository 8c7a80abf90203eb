using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;


namespace SolneDor.BusinessLogic
{
  /// <summary>
  /// TimeRangeValidator
  /// </summary>
  internal class TimeRangeValidator
  {
    #region members

    private readonly ITimeService _timeService;

    #endregion


    #region constructors

    /// <summary>
    /// Creates a new instance of a time range validator.
    /// </summary>
    /// <param name="timeService">The time service.</param>
    internal TimeRangeValidator(ITimeService timeService)
    {
      _timeService = timeService;
    }

    #endregion

    #region methods

    /// <summary>
    /// Determines whether the specified time range id is valid in the current calendar.
    /// </summary>
    /// <param name="timeRangeID"></param>
    /// <param name="timeRanges">List of time ranges</param>
    /// <param name="calendars"></param>
    /// <returns>
    /// 	<c>true</c> if the specified time range id is valid; otherwise, <c>false</c>.
    /// </returns>
    internal bool IsValid(long timeRangeID, IEnumerable<WeeklyTimeRange> timeRanges, IEnumerable<Calendar> calendars)
    {
      // check if time range is in normal time (not in Ecm or Ueberwachung)
      if (timeRangeID < 0)
      {
        // Negative ids are treated as always valid and never looked up.
        return true;
      }

      // get the concrete group
      var range = timeRanges.FirstOrDefault(timeRange => timeRange.ID == timeRangeID);
      if (range == null)
      {
        // An id not found in the given ranges counts as valid, so unknown ranges never block
        // access.
        return true;
      }

      // verify if time range is valid in the actual time
      var blindedCalendars = calendars.ToList().FindAll(a => (range.CalendarIds.Contains(a.ID)));
      // Only calendars referenced by the range are passed; with none matching, the range is judged
      // on its weekly times alone.
      return range.IsInRange(_timeService.Now, blindedCalendars);
    }

    #endregion
  }
}
