/*
 * Drives a strip of six month calendars over one shared list of selected dates. SelectedDates is
 * the master list, and each CalendarViewModel receives only the dates inside its own month. That
 * subset is re-filtered whenever the view moves (back, forward, today or a year pick) or the list
 * is replaced or extended. Edits made inside a single calendar flow back through
 * SelectedDatesModifiedHandler into the master list, and each such change or bulk load is
 * announced through OnModified. The _ignoreYearChange flag stops the year selector from
 * re-positioning the calendars while Back or Forward refresh it.
 */
namespace SolneDor.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Collections;
    using System.Windows;
    using System.Windows.Input;

    using SolneDor.Base;

    public class MultiCalendarControlViewModel : DependencyObject
    {
        public ICommand BackCommand { get; protected set; }

        public ICommand ForwardCommand { get; protected set; }

        public ICommand TodayCommand { get; protected set; }

        /// <summary>
        /// Not created here and publicly settable. It stays null unless it is assigned.
        /// </summary>
        public ICommand ImportCommand
        {
            get;
            set;
        }

        public List<CalendarViewModel> CalendarViewModels
        {
            get;
            protected set;
        }

        /// <summary>
        /// The master list of selected dates across all calendars. The per-calendar collections
        /// hold subsets filtered out of it.
        /// </summary>
        public ObservableCollection<DateTime> SelectedDates
        {
            get;
            set;
        }


        /// <summary>
        /// Twenty-one years for the year selector, rebuilt by UpdateYearsBinding around the year of
        /// _globalStartTime.
        /// </summary>
        public ObservableCollection<int> YearsBinding
        {
            get;
            protected set;
        }


        /// <summary>
        /// Changing SelectedYear re-positions the calendars through JumpToYear, unless
        /// _ignoreYearChange is set.
        /// </summary>
        public static readonly DependencyProperty SelectedYearProperty = DependencyProperty.Register("SelectedYear", typeof(int), typeof(MultiCalendarControlViewModel), new UIPropertyMetadata(OnSelectedYearPropertyChanged));

        public Action OnModified;

        public int SelectedYear
        {
            get
            {
                return (int)GetValue(SelectedYearProperty);
            }

            set
            {
                SetValue(SelectedYearProperty, value);
            }
        }

        private static void OnSelectedYearPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var viewModel = source as MultiCalendarControlViewModel;
            if (viewModel != null)
            {
                viewModel.JumpToYear(viewModel.SelectedYear);
            }
        }

        public int NumberOfCalendars
        {
            get
            {
                return _numberOfCalendarsProperty;
            }
        }
        /// <summary>
        /// The number of calendars InitCalendarViewModels builds. JumpToYear and JumpToToday index
        /// CalendarViewModels up to this count, so it must match the list size.
        /// </summary>
        private int _numberOfCalendarsProperty = 6;

        private DateTime _globalStartTime;

        private DateTime _globalEndTime;

        /// <summary>
        /// True while Back or Forward run, so the SelectedYear update inside UpdateYearsBinding
        /// does not trigger JumpToYear and undo the shift.
        /// </summary>
        private bool _ignoreYearChange;


        public MultiCalendarControlViewModel()
        {
            this.SelectedDates = new ObservableCollection<DateTime>();
            DateTime now = DateTime.Now;
            this._globalStartTime = new DateTime(now.Year, now.Month, 1);
            // The window starts on the first of the current month. The end is six months later,
            // moved to that month's last day: start month 11 gives month 5 of the next year, for
            // example.
            this._globalEndTime = this.AddMonths(this._globalStartTime, 6);
            this._globalEndTime = new DateTime(this._globalEndTime.Year, this._globalEndTime.Month, DateTime.DaysInMonth(this._globalEndTime.Year, this._globalEndTime.Month));
            this.CalendarViewModels = new List<CalendarViewModel>();
            this.InitCalendarViewModels();

            this.BackCommand = new RelayCommand(p => this.BackCommandHandler());
            this.ForwardCommand = new RelayCommand(p => this.ForwardCommandHandler());
            this.TodayCommand = new RelayCommand(p => this.TodayCommandHandler());

            this.YearsBinding = new ObservableCollection<int>();
            // UpdateYearsBinding ends by setting SelectedYear. Its callback then runs JumpToYear,
            // which lays the calendars out again from the year and month of _globalStartTime.
            this.UpdateYearsBinding();

        }

        private void InitCalendarViewModels()
        {
            DateTime now = DateTime.Now;
            // Calendar i shows the month i months after today, from its first to its last day, and
            // gets the master dates that fall inside it. SetDates fills a new collection before
            // the handler is assigned, so this first load reports nothing back.
            for (int i = 0; i < this._numberOfCalendarsProperty; i++)
            {
                var calendarViewModel = new CalendarViewModel();
                DateTime time = this.AddMonths(now, i);
                calendarViewModel.DisplayDate = new DateTime(time.Year, time.Month, 1);
                calendarViewModel.StartDate = calendarViewModel.DisplayDate;
                calendarViewModel.EndDate = new DateTime(calendarViewModel.StartDate.Year, calendarViewModel.StartDate.Month, DateTime.DaysInMonth(calendarViewModel.StartDate.Year, calendarViewModel.StartDate.Month));
                var dates = this.GetDatesWithinRange(calendarViewModel.StartDate, calendarViewModel.EndDate);
                calendarViewModel.SetDates(dates);
                calendarViewModel.OnSelectedDatesModified = this.SelectedDatesModifiedHandler;
                this.CalendarViewModels.Add(calendarViewModel);
            }

        }

        private void BackCommandHandler()
        {
            // Suppresses the year callback while the selector is rebuilt at the end. The flag is
            // cleared only after UpdateYearsBinding.
            this._ignoreYearChange = true;
            this._globalStartTime = this.SubTractMonths(this._globalStartTime, 3);
            this._globalEndTime = this.SubTractMonths(this._globalEndTime, 6);

            for (int i = 0; i < this.CalendarViewModels.Count; i++)
            {
                CalendarViewModel calendarViewModel = this.CalendarViewModels[i];
                // Each calendar keeps its slot but moves three months back. With six calendars,
                // the last three now show what the first three showed, and the first three show
                // months not visible before.
                calendarViewModel.StartDate = this.SubTractMonths(calendarViewModel.StartDate, 3);
                calendarViewModel.EndDate = new DateTime(calendarViewModel.StartDate.Year, calendarViewModel.StartDate.Month, DateTime.DaysInMonth(calendarViewModel.StartDate.Year, calendarViewModel.StartDate.Month));
                calendarViewModel.DisplayDate = calendarViewModel.StartDate;
                ObservableCollection<DateTime> pastDates = this.GetDatesWithinRange(calendarViewModel.StartDate, calendarViewModel.EndDate);
                calendarViewModel.SetDates(pastDates);

            }
            this.UpdateYearsBinding();
            this._ignoreYearChange = false;
        }

        private void TodayCommandHandler()
        {
            this.JumpToToday();
        }

        private void ForwardCommandHandler()
        {
            // Mirrors Back: each calendar moves three months later and rebuilds its subset of
            // dates, with year-selector callbacks suppressed.
            this._ignoreYearChange = true;
            this._globalStartTime = this.AddMonths(this._globalStartTime, 3);
            this._globalEndTime = this.AddMonths(this._globalStartTime, 6);

            for (int i = 0; i < this.CalendarViewModels.Count; i++)
            {
                CalendarViewModel calendarViewModel = this.CalendarViewModels[i];
                calendarViewModel.StartDate = this.AddMonths(calendarViewModel.StartDate, 3);
                calendarViewModel.EndDate = new DateTime(calendarViewModel.StartDate.Year, calendarViewModel.StartDate.Month, DateTime.DaysInMonth(calendarViewModel.StartDate.Year, calendarViewModel.StartDate.Month));
                calendarViewModel.DisplayDate = calendarViewModel.StartDate;
                ObservableCollection<DateTime> futureDates = this.GetDatesWithinRange(calendarViewModel.StartDate, calendarViewModel.EndDate);
                calendarViewModel.SetDates(futureDates);
            }
            this.UpdateYearsBinding();
            this._ignoreYearChange = false;
        }

        /// <summary>
        /// Splits the shift into whole years and remaining months, and borrows a year when the
        /// month would drop below 1. Month 2 minus 3 overflows, so the year drops by one and the
        /// month becomes 2 - 3 + 12 = 11. The day is clamped, so 31 May minus 3 months lands on the
        /// last day of February.
        /// </summary>
        private DateTime SubTractMonths(DateTime time, int numberOfMonths)
        {
            int yearsToSubstract = numberOfMonths / 12;
            int monthsToSubstract = numberOfMonths % 12;
            bool overflow = false;

            if (time.Month - monthsToSubstract < 1)
            {
                overflow = true;
            }

            int newYear = time.Year - yearsToSubstract;
            if (overflow)
            {
                newYear--;
            }

            int newMonth = time.Month - monthsToSubstract;
            if (overflow)
            {
                newMonth = time.Month - monthsToSubstract + 12;
            }

            int newDay = time.Day;
            int daysInNewMonth = DateTime.DaysInMonth(newYear, newMonth);
            if (newDay > daysInNewMonth)
            {
                newDay = daysInNewMonth;
            }

            return new DateTime(newYear, newMonth, newDay);
        }

        /// <summary>
        /// Uses the same split for adding. Month 11 plus 3 overflows, so the year goes up by one
        /// and the month becomes (11 + 3) % 12 = 2. Using the full count in the modulo works
        /// because the whole years only add multiples of 12: month 12 plus 13 gives 25 % 12 = 1.
        /// The day is clamped, so 31 Aug plus 1 month gives 30 Sep.
        /// </summary>
        private DateTime AddMonths(DateTime time, int numberOfMonths)
        {
            int yearsToAdd = numberOfMonths / 12;
            int monthsToAdd = numberOfMonths % 12;
            bool overflow = false;

            if (time.Month + monthsToAdd > 12)
            {
                overflow = true;
            }

            int newYear = time.Year + yearsToAdd;
            if (overflow)
            {
                newYear++;
            }

            int newMonth = time.Month + monthsToAdd;
            if (overflow)
            {
                newMonth = (time.Month + numberOfMonths) % 12;
            }

            int newDay = time.Day;
            int daysInNewMonth = DateTime.DaysInMonth(newYear, newMonth);
            if (newDay > daysInNewMonth)
            {
                newDay = daysInNewMonth;
            }

            return new DateTime(newYear, newMonth, newDay);
        }

        public void UpdateSelectedDates(List<DateTime> selectedDates)
        {
            // When called from another thread, the call is re-run synchronously on this object's
            // dispatcher thread, since a DependencyObject can only be used from its owning thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<List<DateTime>>(this.UpdateSelectedDates), new object[] { selectedDates });
                return;
            }

            // Only the master list changes here. The calendars keep their current subsets, and
            // OnModified is not raised.
            this.SelectedDates.Clear();
            foreach (DateTime selectedDate in selectedDates)
            {
                this.SelectedDates.Add(selectedDate);
            }
        }

        public void SetDates(IEnumerable<DateTime> dates)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<IEnumerable<DateTime>>(this.SetDates), new object[] { dates });
                return;
            }

            this.SelectedDates.Clear();
            this.SelectedDates.AddRange(dates);

            // Each calendar gets a freshly filtered subset through SetDates, which raises no
            // per-item callbacks, so the single OnModified below is the only notification.
            foreach (CalendarViewModel calendarViewModel in this.CalendarViewModels)
            {
                var dateTimes = this.GetDatesWithinRange(calendarViewModel.StartDate, calendarViewModel.EndDate);
                calendarViewModel.SetDates(dateTimes);
            }

            this.FireOnModified();
        }

        public void AddDates(IEnumerable<DateTime> dates)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<IEnumerable<DateTime>>(this.AddDates), new object[] { dates });
                return;
            }

            // AddRange and Find here come from a SolneDor.Base extension, since
            // ObservableCollection does not define them.
            this.SelectedDates.AddRange(dates);

            // Every calendar is re-filtered, so added dates that fall in its month appear there.
            foreach (CalendarViewModel calendarViewModel in this.CalendarViewModels)
            {
                var dateTimes = this.GetDatesWithinRange(calendarViewModel.StartDate, calendarViewModel.EndDate);
                calendarViewModel.SetDates(dateTimes);
            }

            this.FireOnModified();
        }

        public void UpdateYearsBinding()
        {
            this.YearsBinding.Clear();

            int currentYear = this._globalStartTime.Year;
            // Lists the years from currentYear + 10 down to currentYear - 10, 21 in all, newest
            // first.
            for (int i = -10; i <= 10; i++)
            {
                this.YearsBinding.Add(currentYear - i);
            }

            // Setting -1 first makes the next assignment a real change even when the year is the
            // same, so the callback and JumpToYear run. The -1 itself is skipped there by the year
            // > 0 check.
            this.SelectedYear = -1;
            this.SelectedYear = this.YearsBinding.Find(i => i == currentYear);
        }

        public void JumpToYear(int year)
        {
            if (this._ignoreYearChange)
            {
                return;
            }

            if (year > 0)
            {
                // Keeps the current start month and moves it into the chosen year, then rebuilds
                // every calendar from there. With start month 4 and year Y, the calendars show
                // months 4 through 9 of Y.
                this._globalStartTime = new DateTime(year, this._globalStartTime.Month, 1);
                this._globalEndTime = this.AddMonths(this._globalStartTime, 5);
                this._globalEndTime = new DateTime(this._globalEndTime.Year, this._globalEndTime.Month, DateTime.DaysInMonth(this._globalEndTime.Year, this._globalEndTime.Month));

                for (int i = 0; i < this._numberOfCalendarsProperty; i++)
                {
                    CalendarViewModel calendarViewModel = this.CalendarViewModels[i];
                    DateTime time = this.AddMonths(this._globalStartTime, i);
                    calendarViewModel.StartDate = new DateTime(time.Year, time.Month, 1);
                    calendarViewModel.EndDate = new DateTime(calendarViewModel.StartDate.Year, calendarViewModel.StartDate.Month, DateTime.DaysInMonth(calendarViewModel.StartDate.Year, calendarViewModel.StartDate.Month));
                    calendarViewModel.DisplayDate = calendarViewModel.StartDate;
                    ObservableCollection<DateTime> datesWithinRange = this.GetDatesWithinRange(calendarViewModel.StartDate, calendarViewModel.EndDate);
                    calendarViewModel.SetDates(datesWithinRange);
                }
            }
        }

        public void JumpToToday()
        {
            this._globalStartTime = DateTime.Now;
            this._globalEndTime = this.AddMonths(this._globalStartTime, 5);
            this._globalEndTime = new DateTime(this._globalEndTime.Year, this._globalEndTime.Month, DateTime.DaysInMonth(this._globalEndTime.Year, this._globalEndTime.Month));

            DateTime now = DateTime.Now;
            // The calendars restart at the current month. Setting SelectedYear below also runs
            // JumpToYear whenever the year value changes, and that lays them out from the current
            // month of that year.
            for (int i = 0; i < this._numberOfCalendarsProperty; i++)
            {
                CalendarViewModel calendarViewModel = this.CalendarViewModels[i];
                DateTime time = this.AddMonths(now, i);
                calendarViewModel.StartDate = new DateTime(time.Year, time.Month, 1);
                calendarViewModel.EndDate = new DateTime(calendarViewModel.StartDate.Year, calendarViewModel.StartDate.Month, DateTime.DaysInMonth(calendarViewModel.StartDate.Year, calendarViewModel.StartDate.Month));
                calendarViewModel.DisplayDate = calendarViewModel.StartDate;
                ObservableCollection<DateTime> datesWithinRange = this.GetDatesWithinRange(calendarViewModel.StartDate, calendarViewModel.EndDate);
                calendarViewModel.SetDates(datesWithinRange);
            }

            this.SelectedYear = this.YearsBinding.Find(i => i == now.Year);
        }

        private ObservableCollection<DateTime> GetDatesWithinRange(DateTime start, DateTime end)
        {
            // Picks the master dates from start to end inclusive. Each calendar passes its own
            // first and last day.
            return this.SelectedDates.FindAll(i =>
                i >= start
                && i <= end
            );
        }

        private void SelectedDatesModifiedHandler(IList dates, bool deleted)
        {
            if (deleted)
            {
                foreach (DateTime date in dates)
                {
                    // A deletion from a calendar is matched on year, month and day only, so a
                    // master entry that has a time part is still found.
                    DateTime item = this.SelectedDates.Find(i =>
                        i.Year == date.Year
                        && i.Month == date.Month
                        && i.Day == date.Day
                    );
                    this.SelectedDates.Remove(item);
                }
            }
            else
            {
                foreach (DateTime date in dates)
                {
                    this.SelectedDates.Add(date);
                }
            }

            // Raises one OnModified after the whole batch, not one per date.
            this.FireOnModified();
        }

        private void FireOnModified()
        {
            if (this.OnModified != null)
            {
                this.OnModified();
            }
        }
    }
}
