using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.Controls.Archive
{
    /// <summary>
    /// Comparer for comparing view models from alarms.
    /// </summary>
    public class AlarmViewModelComparer : IComparer<AlarmViewModel>
    {
        /// <summary>
        /// Creates a new comparer for alarm view models.
        /// </summary>
        public AlarmViewModelComparer()
        {
            // By default the list sorts by name in descending order.
            Ascending = false;
            Mode = AlarmViewModelComparerMode.NAME;
        }

        /// <summary>
        /// Alarm sorting ascending or descending.
        /// </summary>
        public bool Ascending;
        /// <summary>
        /// Mode of sorting alarms by name, priority or creation time.
        /// </summary>
        public AlarmViewModelComparerMode Mode;

        /// <summary>
        /// Compare function for comparing alarm view models.
        /// </summary>
        /// <param name="a">First alarm view model to compare.</param>
        /// <param name="b">Second alarm view model to compare.</param>
        /// <returns>Less than 0, 0 or greater than 0.</returns>
        public int Compare(AlarmViewModel a, AlarmViewModel b)
        {
            var result = 0;
            switch (Mode)
            {
                case AlarmViewModelComparerMode.NAME:
                    result = CompareByName(a, b);
                    break;
                case AlarmViewModelComparerMode.PRIORITY:
                    result = CompareByPriortiy(a, b);
                    break;
                case AlarmViewModelComparerMode.TIME:
                    result = CompareByTime(a, b);
                    break;
            }
            // Ascending is applied after the mode comparison, so descending inverts every mode.
            if (!Ascending)
            {
                result = -1*result;
            }
            return result;
        }

        private int CompareByPriortiy(AlarmViewModel a, AlarmViewModel b)
        {
            // Negated so that a higher priority value sorts first when ascending.
            return -1*(a.TriggeredAlarm.Alarm.Priority.CompareTo(b.TriggeredAlarm.Alarm.Priority));
        }

        private int CompareByName(AlarmViewModel a, AlarmViewModel b)
        {
            // Culture-invariant and case-insensitive, so names differing only in case compare as
            // equal.
            return string.Compare(a.Text, b.Text, System.StringComparison.InvariantCultureIgnoreCase);
        }

        private int CompareByTime(AlarmViewModel a, AlarmViewModel b)
        {
            // Null view models are not handled; each mode dereferences both arguments.
            return a.Time.CompareTo(b.Time);
        }
    }
}
