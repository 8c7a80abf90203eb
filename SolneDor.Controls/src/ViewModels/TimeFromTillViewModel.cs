/*
 * Holds a from/till pair of date-and-time view models, built from the current time, from long
 * timestamps through TimeConversion, or from DateTime values.
 */
using System;
using GalaSoft.MvvmLight;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels
{
    public class TimeFromTillViewModel : ObservableObject
    {
        private DateAndTimeOfDayViewModel _from;
        private DateAndTimeOfDayViewModel _till;

        public DateAndTimeOfDayViewModel From
        {
            get { return _from; }
            set { Set(ref _from, value, nameof(From)); }
        }

        public DateAndTimeOfDayViewModel Till
        {
            get { return _till; }
            set { Set(ref _till, value, nameof(Till)); }
        }

        public TimeFromTillViewModel()
        {
            // Local time from DateTime.Now, not UTC.
            var now = DateTime.Now;
            // For example, 14:37:42.500 becomes 14:37:00, so the default range runs from 14:32 to
            // 14:37.
            now = now - new TimeSpan(0, 0, 0, now.Second, now.Millisecond); //delete seconds and ms 
            From = new DateAndTimeOfDayViewModel(now - new TimeSpan(0, 5, 0));
            Till = new DateAndTimeOfDayViewModel(now);
        }

        /// <summary>
        /// No constructor checks that from comes before till.
        /// </summary>
        public TimeFromTillViewModel(long from, long till)
        {
            From = new DateAndTimeOfDayViewModel(TimeConversion.LongToDateTime(from));
            Till = new DateAndTimeOfDayViewModel(TimeConversion.LongToDateTime(till));
        }

        public TimeFromTillViewModel(DateTime from, DateTime till)
        {
            From = new DateAndTimeOfDayViewModel(from);
            Till = new DateAndTimeOfDayViewModel(till);
        }
    }
}
