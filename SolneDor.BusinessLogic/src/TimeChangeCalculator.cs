using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
  /// <summary>
  /// This class is writen to provide an object that enables objects to search the next time a group reachs a specific part of a timesegment. 
  /// </summary>
  internal class TimeChangeCalculator
  {
    #region members

    private readonly IRepository<long, WeeklyTimeRange> _weeklyTimeRangeRepository;
    private readonly IRepository<long, SolneDor.BusinessLogic.HeavyweightEntities.Calendar> _calendarRepository;

    #endregion

    #region constructors

    /// <summary>
    /// Initializes a new instance of <see cref="TimeChangeCalculator"/>.
    /// </summary>
    /// <param name="weeklyTimeRangeRepository">Gets the weekly time range repository.</param>
    /// <param name="calendarRepository">Gets the calendar repository.</param>
    /// <exception cref="System.ArgumentNullException"></exception>
    public TimeChangeCalculator(IRepository<long, SolneDor.BusinessLogic.HeavyweightEntities.WeeklyTimeRange> weeklyTimeRangeRepository, IRepository<long, Calendar> calendarRepository)
    {
      if (weeklyTimeRangeRepository == null)
        throw new ArgumentNullException("weeklyTimeRangeRepository");
      if (calendarRepository == null)
        throw new ArgumentNullException("calendarRepository");

      _weeklyTimeRangeRepository = weeklyTimeRangeRepository;
      _calendarRepository = calendarRepository;
    }

    #endregion

    #region methods

    /// <summary>
    /// Get the times to check on.
    /// </summary>
    /// <param name="now">Gets the current time.</param>
    /// <param name="groups">Gest the groups that need to be checked.</param>
    /// <returns>Time of the next timechange. Default is seven days from now.</returns>
    public DateTime GetNextTimeChange(DateTime now, IEnumerable<Group> groups)
    {
      // Upper bound for the result: if no group has a range, or every range changes later, the
      // caller checks again in seven days.
      DateTime nextChange = now.AddDays(7);

      if (groups != null)
      {
        foreach (Group group in groups)
        {
          WeeklyTimeRange range = this._weeklyTimeRangeRepository.Get(group.TimeID);

          if (range == null)
          {
            // Groups whose time range is not in the repository add nothing to the minimum.
            continue;
          }

          if (range.CalendarIds.IsEmpty())
          {
            // A range with no calendars is still evaluated, against an empty calendar, so it is
            // not skipped.
            nextChange = this.GetNextChange(now, range, new Calendar(), nextChange);
            continue;
          }

          foreach (long calendarId in range.CalendarIds)
          {
            Calendar calendar = this._calendarRepository.Get(calendarId);

            // Each calendar of the range is evaluated separately and the earliest change across
            // all of them wins.
            nextChange = this.GetNextChange(now, range, calendar, nextChange);
          }
        }
      }

      return nextChange;
    }

    private DateTime GetNextChange(DateTime now, WeeklyTimeRange range, Calendar calendar, DateTime nextChange)
    {
      DateTime nextRangeChange = range.TimeToChangeState(now, calendar);
      // Keeps the smaller of the two times, so the result is never later than the incoming
      // nextChange.
      if (nextRangeChange < nextChange)
      {
        nextChange = nextRangeChange;
      }

      return nextChange;
    }

    #endregion
  }
}
