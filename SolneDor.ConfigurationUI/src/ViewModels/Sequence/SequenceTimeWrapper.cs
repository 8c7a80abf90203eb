/*
 * Holds one weekday-and-time schedule entry as WPF dependency properties and keeps a set of
 * display strings in step with it. Each value property registers a static callback that casts the
 * sender and runs the matching instance handler, which recomputes a display string or dependent
 * values. The callback then calls OnChange, which invokes the Action supplied at creation.
 * FromTourDaysAndTime and ToTourDaysAndTime convert between this object and a TourDaysAndTime.
 * That entry stores times as millisecond offsets and the interval in milliseconds, while this
 * object keeps the interval in minutes.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Sequence
{
    public class SequenceTimeWrapper : DependencyObject
    {
        /// <summary>
        /// Base date for times: stored millisecond offsets are added to it. A start offset of zero
        /// gives exactly this value, which is also the default of Start and End.
        /// </summary>
        private static DateTime DateTimeDefault = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        /// <summary>
        /// Standard "t" format, the short time pattern of the current culture.
        /// </summary>
        private static string TimeFormat = "t";

        /// <summary>
        /// Set only by the private constructor, after the initial load, so values assigned while
        /// loading do not invoke it. It is null for instances built through the protected
        /// constructor, and OnChange then does nothing.
        /// </summary>
        private Action _onChangeCallback;

        #region Weekdays

        public static readonly DependencyProperty MondayProperty =
            DependencyProperty.Register("Monday", typeof(bool), typeof(SequenceTimeWrapper), new UIPropertyMetadata(false, OnWeekdayChange));

        /// <summary>
        /// Shared by all eight day properties: any day change rebuilds the whole WeekdaysAsString,
        /// then reports the change.
        /// </summary>
        private static void OnWeekdayChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var t = source as SequenceTimeWrapper;
            if (t != null)
            {
                t.OnWeekdayChange();
                t.OnChange();
            }
        }

        public bool Monday
        {
            get { return (bool)GetValue(MondayProperty); }
            set { SetValue(MondayProperty, value); }
        }

        public static readonly DependencyProperty TuesdayProperty =
            DependencyProperty.Register("Tuesday", typeof(bool), typeof(SequenceTimeWrapper), new UIPropertyMetadata(false, OnWeekdayChange));

        public bool Tuesday
        {
            get { return (bool)GetValue(TuesdayProperty); }
            set { SetValue(TuesdayProperty, value); }
        }

        public static readonly DependencyProperty WednesdayProperty =
            DependencyProperty.Register("Wednesday", typeof(bool), typeof(SequenceTimeWrapper), new UIPropertyMetadata(false, OnWeekdayChange));

        public bool Wednesday
        {
            get { return (bool)GetValue(WednesdayProperty); }
            set { SetValue(WednesdayProperty, value); }
        }

        public static readonly DependencyProperty ThursdayProperty =
            DependencyProperty.Register("Thursday", typeof(bool), typeof(SequenceTimeWrapper), new UIPropertyMetadata(false, OnWeekdayChange));

        public bool Thursday
        {
            get { return (bool)GetValue(ThursdayProperty); }
            set { SetValue(ThursdayProperty, value); }
        }

        public static readonly DependencyProperty FridayProperty =
            DependencyProperty.Register("Friday", typeof(bool), typeof(SequenceTimeWrapper), new UIPropertyMetadata(false, OnWeekdayChange));

        public bool Friday
        {
            get { return (bool)GetValue(FridayProperty); }
            set { SetValue(FridayProperty, value); }
        }

        public static readonly DependencyProperty SaturdayProperty =
            DependencyProperty.Register("Saturday", typeof(bool), typeof(SequenceTimeWrapper), new UIPropertyMetadata(false, OnWeekdayChange));

        public bool Saturday
        {
            get { return (bool)GetValue(SaturdayProperty); }
            set { SetValue(SaturdayProperty, value); }
        }

        public static readonly DependencyProperty SundayProperty =
            DependencyProperty.Register("Sunday", typeof(bool), typeof(SequenceTimeWrapper), new UIPropertyMetadata(false, OnWeekdayChange));

        public bool Sunday
        {
            get { return (bool)GetValue(SundayProperty); }
            set { SetValue(SundayProperty, value); }
        }

        public static readonly DependencyProperty HolidayProperty =
            DependencyProperty.Register("Holiday", typeof(bool), typeof(SequenceTimeWrapper), new UIPropertyMetadata(false, OnWeekdayChange));

        public bool Holiday
        {
            get { return (bool)GetValue(HolidayProperty); }
            set { SetValue(HolidayProperty, value); }
        }

        public static readonly DependencyProperty WeekdaysAsStringProperty =
            DependencyProperty.Register("WeekdaysAsString", typeof(string), typeof(SequenceTimeWrapper), new UIPropertyMetadata(string.Empty));

        public string WeekdaysAsString
        {
            get { return (string)GetValue(WeekdaysAsStringProperty); }
            set { SetValue(WeekdaysAsStringProperty, value); }
        }

        #endregion // Weekdays

        #region Times

        public static readonly DependencyProperty IsTimeRangeProperty =
            DependencyProperty.Register("IsTimeRange", typeof(bool), typeof(SequenceTimeWrapper), new UIPropertyMetadata(false, OnIsTimeRangeChange));

        private static void OnIsTimeRangeChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var t = source as SequenceTimeWrapper;
            if (t != null)
            {
                t.OnIsTimeRangeChange();
                t.OnChange();
            }
        }

        public bool IsTimeRange
        {
            get { return (bool)GetValue(IsTimeRangeProperty); }
            set { SetValue(IsTimeRangeProperty, value); }
        }

        public static readonly DependencyProperty StartProperty =
            DependencyProperty.Register("Start", typeof(DateTime), typeof(SequenceTimeWrapper), new UIPropertyMetadata(DateTimeDefault, OnStartChange));

        private static void OnStartChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var t = source as SequenceTimeWrapper;
            if (t != null)
            {
                t.OnStartChange();
                t.OnChange();
            }
        }

        public DateTime Start
        {
            get { return (DateTime)GetValue(StartProperty); }
            set { SetValue(StartProperty, value); }
        }

        public static readonly DependencyProperty StartAsStringProperty =
            DependencyProperty.Register("StartAsString", typeof(string), typeof(SequenceTimeWrapper), new UIPropertyMetadata(string.Empty));

        public string StartAsString
        {
            get { return (string)GetValue(StartAsStringProperty); }
            set { SetValue(StartAsStringProperty, value); }
        }

        public static readonly DependencyProperty EndProperty =
            DependencyProperty.Register("End", typeof(DateTime), typeof(SequenceTimeWrapper), new UIPropertyMetadata(DateTimeDefault, OnEndChange));

        private static void OnEndChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var t = source as SequenceTimeWrapper;
            if (t != null)
            {
                t.OnEndChange();
                t.OnChange();
            }
        }

        public DateTime End
        {
            get { return (DateTime)GetValue(EndProperty); }
            set { SetValue(EndProperty, value); }
        }

        public static readonly DependencyProperty EndAsStringProperty =
            DependencyProperty.Register("EndAsString", typeof(string), typeof(SequenceTimeWrapper), new UIPropertyMetadata(string.Empty));

        public string EndAsString
        {
            get { return (string)GetValue(EndAsStringProperty); }
            set { SetValue(EndAsStringProperty, value); }
        }

        /// <summary>
        /// Null means no time range; true and false choose between the two repeat modes.
        /// OnRepeatChange sets Interval to 0, 1 or -1 to match.
        /// </summary>
        public static readonly DependencyProperty RepeatProperty =
            DependencyProperty.Register("Repeat", typeof(bool?), typeof(SequenceTimeWrapper), new UIPropertyMetadata(null, OnRepeatChange));

        private static void OnRepeatChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var t = source as SequenceTimeWrapper;
            if (t != null)
            {
                t.OnRepeatChange();
                t.OnChange();
            }
        }

        public bool? Repeat
        {
            get { return (bool?)GetValue(RepeatProperty); }
            set { SetValue(RepeatProperty, value); }
        }

        public static readonly DependencyProperty RepeatAsStringProperty =
            DependencyProperty.Register("RepeatAsString", typeof(string), typeof(SequenceTimeWrapper), new UIPropertyMetadata(string.Empty));

        public string RepeatAsString
        {
            get { return (string)GetValue(RepeatAsStringProperty); }
            set { SetValue(RepeatAsStringProperty, value); }
        }

        /// <summary>
        /// Interval in minutes. -1 goes with no time range and 0 with repeat mode, as set by
        /// OnRepeatChange and OnIsTimeRangeChange.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval", typeof(long), typeof(SequenceTimeWrapper), new UIPropertyMetadata(-1L, OnIntervalChange));

        private static void OnIntervalChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var t = source as SequenceTimeWrapper;

            if (t != null)
            {
                t.OnIntervalChange();
                t.OnChange();
            }
        }

        public long Interval
        {
            get { return (long)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        public static readonly DependencyProperty IntervalAsStringProperty =
            DependencyProperty.Register("IntervalAsString", typeof(string), typeof(SequenceTimeWrapper), new UIPropertyMetadata(string.Empty));

        public string IntervalAsString
        {
            get { return (string)GetValue(IntervalAsStringProperty); }
            set { SetValue(IntervalAsStringProperty, value); }
        }

        #endregion // Times

        /// <summary>
        /// Has no handler of its own; changing it only invokes the change callback. WPF runs
        /// property callbacks only when the value actually changes, so setting it to its current
        /// value reports nothing.
        /// </summary>
        public static readonly DependencyProperty FlagProperty =
            DependencyProperty.Register("Flag", typeof(bool), typeof(SequenceTimeWrapper), new UIPropertyMetadata(false, OnChange));

        private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var t = source as SequenceTimeWrapper;
            if (t != null)
            {
                t.OnChange();
            }
        }

        public bool Flag
        {
            get { return (bool)GetValue(FlagProperty); }
            set { SetValue(FlagProperty, value); }
        }

        #region Ctor

        /// <summary>
        /// Leaves the change callback null and every property at its registered default.
        /// </summary>
        protected SequenceTimeWrapper()
        {
        }

        /// <summary>
        /// Starts from a newly constructed TourDaysAndTime.
        /// </summary>
        private SequenceTimeWrapper(Action onChange) : this(new TourDaysAndTime(), onChange)
        {
        }

        private SequenceTimeWrapper(TourDaysAndTime tourDaysAndTime, Action onChange)
        {
            // Loading runs before the callback is stored, so its assignments do not call onChange.
            FromTourDaysAndTime(tourDaysAndTime);
            _onChangeCallback = onChange;
        }

        #endregion // Ctor

        #region From/To SequenceTimeWrapper

        /// <summary>
        /// Days must hold at least seven entries, Monday first; an eighth entry, when present, is
        /// the holiday flag.
        /// </summary>
        private void FromTourDaysAndTime(TourDaysAndTime tourDaysAndTime)
        {
            Monday = tourDaysAndTime.Days[0];
            Tuesday = tourDaysAndTime.Days[1];
            Wednesday = tourDaysAndTime.Days[2];
            Thursday = tourDaysAndTime.Days[3];
            Friday = tourDaysAndTime.Days[4];
            Saturday = tourDaysAndTime.Days[5];
            Sunday = tourDaysAndTime.Days[6];
            // Entries with only seven days have no holiday flag, so Holiday copies Sunday.
            if (tourDaysAndTime.Days.Length < 8)
            {
                Holiday = Sunday;
            }
            else
            {
                Holiday = tourDaysAndTime.Days[7];
            }

            // Read once so that a missing start and a missing end get the same moment.
            var now = DateTime.Now;
            IsTimeRange = tourDaysAndTime.Times.IsTimeRange;
            // A negative time means none is set, and the current time is used instead. Otherwise
            // the milliseconds are added to the base date; for example, 30600000 gives 08:30.
            if (tourDaysAndTime.Times.TimeStart > -1)
            {
                Start = DateTimeDefault.AddMilliseconds(tourDaysAndTime.Times.TimeStart);
                // Called directly because WPF runs the property callback only on a change of
                // value. A start of 0 ms equals the default Start, so no callback would fire and
                // StartAsString would stay empty. This call also makes End follow Start when
                // IsTimeRange is false.
                OnStartChange();
            }
            else
            {
                Start = now;
                OnStartChange();
            }

            // IsTimeRange's callback ran above only if the value changed from false. End, Repeat
            // and Interval are set explicitly below, so the result does not depend on that.
            if (IsTimeRange)
            {
                if (tourDaysAndTime.Times.TimeEnd > -1)
                {
                    End = DateTimeDefault.AddMilliseconds(tourDaysAndTime.Times.TimeEnd);
                    OnEndChange();
                }
                else
                {
                    End = now;
                    OnEndChange();
                }

                Repeat = tourDaysAndTime.Times.Repeat;
                // Assigning Repeat just set Interval to 0 or 1 through its callback; the value
                // below replaces that.
                if (!Repeat.GetValueOrDefault())
                {
                    // The stored milliseconds are divided into whole minutes: 300000 gives 5,
                    // 90000 gives 1, and anything under 60000 gives 0. Zero or negative stored
                    // intervals become 1 minute.
                    if (tourDaysAndTime.Times.Interval > 0)
                    {
                        Interval = tourDaysAndTime.Times.Interval / 60000L;
                    }
                    else
                    {
                        Interval = 1;
                    }
                }
                else
                {
                    Interval = 0;
                }
            }
            else
            {
                // Same state that OnIsTimeRangeChange sets when the range is turned off.
                End = Start;
                Repeat = null;
                Interval = -1;
            }
        }

        /// <summary>
        /// Builds a new entry from the current values. The date part of Start and End is dropped,
        /// and only their time of day is kept.
        /// </summary>
        private TourDaysAndTime ToTourDaysAndTime()
        {
            var tourDaysAndTime = new TourDaysAndTime();
            // The new entry's day array may have only seven slots. It is widened to eight, keeping
            // existing values, so that index 7 can take the holiday flag.
            if (tourDaysAndTime.Days.Length < 8)
            {
                var days = new bool[8];
                Array.Copy(tourDaysAndTime.Days, days, tourDaysAndTime.Days.Length);
                tourDaysAndTime.Days = days;
            }

            tourDaysAndTime.Days[0] = Monday;
            tourDaysAndTime.Days[1] = Tuesday;
            tourDaysAndTime.Days[2] = Wednesday;
            tourDaysAndTime.Days[3] = Thursday;
            tourDaysAndTime.Days[4] = Friday;
            tourDaysAndTime.Days[5] = Saturday;
            tourDaysAndTime.Days[6] = Sunday;
            tourDaysAndTime.Days[7] = Holiday;

            tourDaysAndTime.Times.IsTimeRange = IsTimeRange;
            // Time of day in milliseconds; for example, 08:30 gives 30600000.
            tourDaysAndTime.Times.TimeStart = (long)Start.TimeOfDay.TotalMilliseconds;
            // Without a time range, the end is -1, repeat is false and the interval is -1. With a
            // range in repeat mode the interval is also -1; otherwise minutes are converted back,
            // so 5 gives 300000.
            tourDaysAndTime.Times.TimeEnd = IsTimeRange ? (long)End.TimeOfDay.TotalMilliseconds : -1;
            tourDaysAndTime.Times.Repeat = IsTimeRange ? Repeat.GetValueOrDefault() : false;
            tourDaysAndTime.Times.Interval = IsTimeRange && !Repeat.GetValueOrDefault() ? Interval * 60000L : -1L;

            return tourDaysAndTime;
        }

        #endregion // From/To SequenceTimeWrapper

        #region Methods

        /// <summary>
        /// The callback is stored after the defaults are loaded, so it is not invoked during
        /// creation.
        /// </summary>
        public static SequenceTimeWrapper CreateNew(Action onChange)
        {
            return new SequenceTimeWrapper(onChange);
        }

        /// <summary>
        /// Every created wrapper shares the same onChange callback.
        /// </summary>
        public static List<SequenceTimeWrapper> Convert(List<TourDaysAndTime> entries, Action onChange)
        {
            return entries.ConvertAll(e => new SequenceTimeWrapper(e, onChange));
        }

        /// <summary>
        /// Each wrapper yields a new TourDaysAndTime; the wrappers themselves are not changed.
        /// </summary>
        public static List<TourDaysAndTime> Convert(List<SequenceTimeWrapper> entries)
        {
            return entries.ConvertAll(e => e.ToTourDaysAndTime());
        }

        #endregion // Methods

        #region Callbacks

        /// <summary>
        /// Final step of every property callback. The Action is not told which property changed.
        /// </summary>
        private void OnChange()
        {
            if (_onChangeCallback != null)
            {
                _onChangeCallback();
            }
        }

        /// <summary>
        /// Only positive intervals are shown; 0 (repeat mode) and -1 (no time range) give an empty
        /// string.
        /// </summary>
        private void OnIntervalChange()
        {
            IntervalAsString = Interval > 0 ? Interval.ToString() : string.Empty;
        }

        /// <summary>
        /// Setting Repeat also resets Interval: true gives 0, false gives 1 and null gives -1. When
        /// the value differs, this in turn runs the Interval callback.
        /// </summary>
        private void OnRepeatChange()
        {
            if (Repeat.HasValue)
            {
                if (Repeat.GetValueOrDefault())
                {
                    RepeatAsString = Resource1.Configuration_Sequence_Repeat_True;
                    Interval = 0;
                }
                else
                {
                    RepeatAsString = Resource1.Configuration_Sequence_Repeat_False;
                    Interval = 1;
                }
            }
            else
            {
                RepeatAsString = string.Empty;
                Interval = -1;
            }
        }

        /// <summary>
        /// The end is shown only for a time range; otherwise the text is cleared.
        /// </summary>
        private void OnEndChange()
        {
            if (IsTimeRange)
            {
                EndAsString = End.ToString(TimeFormat);
            }
            else
            {
                EndAsString = string.Empty;
            }
        }

        /// <summary>
        /// Turning the range on selects the non-repeating mode with a 1-minute interval. Interval
        /// is assigned here too because Repeat's callback does not run when Repeat was already
        /// false. Turning the range off collapses End onto Start and clears Repeat and Interval.
        /// </summary>
        private void OnIsTimeRangeChange()
        {
            if (IsTimeRange)
            {
                Repeat = false;
                Interval = 1;
            }
            else
            {
                End = Start;
                Repeat = null;
                Interval = -1;
            }
        }

        /// <summary>
        /// Joins the names of the selected days with single spaces in Monday-to-Sunday order,
        /// followed by the holiday text. For example, Monday and Friday give the short Monday name,
        /// a space and the short Friday name. With no day selected the result is empty.
        /// </summary>
        private void OnWeekdayChange()
        {
            string result = string.Empty;

            if (Monday)
            {
                if (!result.Equals(string.Empty))
                {
                    result += " ";
                }
                result += Resource1.Monday_Short;
            }

            if (Tuesday)
            {
                if (!result.Equals(string.Empty))
                {
                    result += " ";
                }
                result += Resource1.Tuesday_Short;
            }

            if (Wednesday)
            {
                if (!result.Equals(string.Empty))
                {
                    result += " ";
                }
                result += Resource1.Wednesday_Short;
            }

            if (Thursday)
            {
                if (!result.Equals(string.Empty))
                {
                    result += " ";
                }
                result += Resource1.Thursday_Short;
            }

            if (Friday)
            {
                if (!result.Equals(string.Empty))
                {
                    result += " ";
                }
                result += Resource1.Friday_Short;
            }

            if (Saturday)
            {
                if (!result.Equals(string.Empty))
                {
                    result += " ";
                }
                result += Resource1.Saturday_Short;
            }

            if (Sunday)
            {
                if (!result.Equals(string.Empty))
                {
                    result += " ";
                }
                result += Resource1.Sunday_Short;
            }

            if (Holiday)
            {
                if (!result.Equals(string.Empty))
                {
                    result += " ";
                }
                result += Resource1.Holiday;
            }

            WeekdaysAsString = result;
        }

        /// <summary>
        /// While there is no time range, End is kept equal to Start.
        /// </summary>
        private void OnStartChange()
        {
            StartAsString = Start.ToString(TimeFormat);

            if (!IsTimeRange)
            {
                End = Start;
            }
        }

        #endregion // Callbacks
    }
}
