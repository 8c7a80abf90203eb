using System.Collections.Generic;
using System.Linq;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Triggers an alarm only in the frame it appears in; alarms that go on are not triggered again. Ended alarms
    /// are reported as by AlarmTriggerStrategyEveryFrame.
    /// </summary>
    public class AlarmTriggerStrategyOnlyNew<T> : IAlarmTriggerStrategy<T>
    {
        private readonly List<T> ActiveAlarms = new List<T>();
        private readonly List<T> NewAlarms = new List<T>();
        private readonly List<T> EndedAlarms = new List<T>();

        public void SetCurrentAlarms(IEnumerable<T> alarms)
        {
            var current = alarms.ToList();
            EndedAlarms.AddRange(ActiveAlarms.Except(current));
            NewAlarms.Clear();
            NewAlarms.AddRange(current.Except(ActiveAlarms));
            ActiveAlarms.Clear();
            ActiveAlarms.AddRange(current);
        }

        public IEnumerable<T> GetAlarmsToTrigger()
        {
            return NewAlarms;
        }

        public IEnumerable<T> GetEndedAlarmsToTrigger()
        {
            List<T> tmp = new List<T>(EndedAlarms);
            EndedAlarms.Clear();
            return tmp;
        }
    }
}
