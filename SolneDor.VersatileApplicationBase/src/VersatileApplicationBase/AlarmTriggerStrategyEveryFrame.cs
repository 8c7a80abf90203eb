/*
 * Keeps the latest alarm set and reports all of it on every query, while alarms that dropped out
 * queue up until GetEndedAlarmsToTrigger returns and empties that queue.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.VersatileApplicationBase
{
    public class AlarmTriggerStrategyEveryFrame<T> : IAlarmTriggerStrategy<T>
    {
        private readonly List<T> ActiveAlarms = new List<T>();
        private readonly List<T> EndedAlarms = new List<T>();

        public void SetCurrentAlarms(IEnumerable<T> alarms)
        {
            // This runs before Clear, so dropped alarms are found by comparing against the
            // previous set.
            EndedAlarms.AddRange(ActiveAlarms.Except(alarms));
            ActiveAlarms.Clear();
            ActiveAlarms.AddRange(alarms);
        }

        public IEnumerable<T> GetAlarmsToTrigger()
        {
            return ActiveAlarms;
        }

        public IEnumerable<T> GetEndedAlarmsToTrigger()
        {
            List<T> tmp = new List<T>(EndedAlarms);
            EndedAlarms.Clear();
            return tmp;
        }
    }
}
