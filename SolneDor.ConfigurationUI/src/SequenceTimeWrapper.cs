/*
 * Wraps one TourDaysAndTime schedule entry as a bindable dependency object: day flags, start and
 * end times, repeat and interval, plus display strings derived from them. Property-change
 * callbacks recompute the derived strings, keep dependent values consistent and then call the
 * owner's callback, so one edit can notify the owner more than once. A single time keeps End equal
 * to Start, Repeat null and Interval -1. A range keeps Repeat true with Interval 0, or Repeat
 * false with Interval in minutes. The static Convert methods map lists one to one in both
 * directions; times of day are stored as milliseconds since midnight and intervals as
 * milliseconds.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
  public class SequenceTimeWrapper : DependencyObject
  {
    /// <summary>
    /// Base date for times of day. A stored millisecond offset is added to it, and only TimeOfDay
    /// is read back, so the date never reaches the entity: 30600000 ms becomes 08:30 and returns as
    /// 30600000.
    /// </summary>
    private static DateTime DateTimeDefault = new DateTime(1970, 1, 1, 0, 0, 0, 0);
    /// <summary>
    /// Standard short time format specifier, rendered with the current culture.
    /// </summary>
    private static string TimeFormat = "t";
    /// <summary>
    /// Owner notification. It is null for the protected constructor, and it is assigned only after
    /// loading, so the initial values do not notify the owner.
    /// </summary>
    private Action OnChangeCallback;
    #region MemberInitialized Properties
    public static readonly DependencyProperty MondayProperty =
      DependencyProperty.Register("Monday", typeof(bool), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(false, OnWeekdayChange));

    public bool Monday
    {
      get { return (bool)GetValue(MondayProperty); }
      set { SetValue(MondayProperty, value); }
    }
    
    public static readonly DependencyProperty TuesdayProperty =
      DependencyProperty.Register("Tuesday", typeof(bool), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(false, OnWeekdayChange));

    public bool Tuesday
    {
      get { return (bool)GetValue(TuesdayProperty); }
      set { SetValue(TuesdayProperty, value); }
    }
    
    public static readonly DependencyProperty WednesdayProperty =
      DependencyProperty.Register("Wednesday", typeof(bool), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(false, OnWeekdayChange));

    public bool Wednesday
    {
      get { return (bool)GetValue(WednesdayProperty); }
      set { SetValue(WednesdayProperty, value); }
    }
    
    public static readonly DependencyProperty ThursdayProperty =
      DependencyProperty.Register("Thursday", typeof(bool), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(false, OnWeekdayChange));

    public bool Thursday
    {
      get { return (bool)GetValue(ThursdayProperty); }
      set { SetValue(ThursdayProperty, value); }
    }
    
    public static readonly DependencyProperty FridayProperty =
      DependencyProperty.Register("Friday", typeof(bool), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(false, OnWeekdayChange));

    public bool Friday
    {
      get { return (bool)GetValue(FridayProperty); }
      set { SetValue(FridayProperty, value); }
    }
    
    public static readonly DependencyProperty SaturdayProperty =
      DependencyProperty.Register("Saturday", typeof(bool), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(false, OnWeekdayChange));

    public bool Saturday
    {
      get { return (bool)GetValue(SaturdayProperty); }
      set { SetValue(SaturdayProperty, value); }
    }
    
    public static readonly DependencyProperty SundayProperty =
      DependencyProperty.Register("Sunday", typeof(bool), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(false, OnWeekdayChange));

    public bool Sunday
    {
      get { return (bool)GetValue(SundayProperty); }
      set { SetValue(SundayProperty, value); }
    }

    public static readonly DependencyProperty HolidayProperty =
      DependencyProperty.Register("Holiday", typeof(bool), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(false, OnWeekdayChange));

    public bool Holiday
    {
      get { return (bool)GetValue(HolidayProperty); }
      set { SetValue(HolidayProperty, value); }
    }

    /// <summary>
    /// Display string of the selected days, set by OnWeekdayChange; it has no change callback, so
    /// setting it never notifies the owner.
    /// </summary>
    public static readonly DependencyProperty WeekdaysAsStringProperty =
      DependencyProperty.Register("WeekdaysAsString", typeof(string), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(String.Empty));

    public string WeekdaysAsString
    {
      get { return (string)GetValue(WeekdaysAsStringProperty); }
      set { SetValue(WeekdaysAsStringProperty, value); }
    }

    public static readonly DependencyProperty IsTimeRangeProperty =
      DependencyProperty.Register("IsTimeRange", typeof(bool), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(false, OnIsTimeRangeChange));

    public bool IsTimeRange
    {
      get { return (bool)GetValue(IsTimeRangeProperty); }
      set { SetValue(IsTimeRangeProperty, value); }
    }

    public static readonly DependencyProperty StartProperty =
      DependencyProperty.Register("Start", typeof(DateTime), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(DateTimeDefault, OnStartChange));

    public DateTime Start
    {
      get { return (DateTime)GetValue(StartProperty); }
      set { SetValue(StartProperty, value); }
    }

    public static readonly DependencyProperty StartAsStringProperty =
      DependencyProperty.Register("StartAsString", typeof(string), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(String.Empty));

    public string StartAsString
    {
      get { return (string)GetValue(StartAsStringProperty); }
      set { SetValue(StartAsStringProperty, value); }
    }
    
    public static readonly DependencyProperty EndProperty =
      DependencyProperty.Register("End", typeof(DateTime), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(DateTimeDefault, OnEndChange));

    public DateTime End
    {
      get { return (DateTime)GetValue(EndProperty); }
      set { SetValue(EndProperty, value); }
    }

    public static readonly DependencyProperty EndAsStringProperty =
      DependencyProperty.Register("EndAsString", typeof(string), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(String.Empty));

    public string EndAsString
    {
      get { return (string)GetValue(EndAsStringProperty); }
      set { SetValue(EndAsStringProperty, value); }
    }
    
    /// <summary>
    /// Null means a single time, true a range that repeats with no interval, and false a range with
    /// an interval.
    /// </summary>
    public static readonly DependencyProperty RepeatProperty =
      DependencyProperty.Register("Repeat", typeof(bool?), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(null, OnRepeatChange));

    public bool? Repeat
    {
      get { return (bool?)GetValue(RepeatProperty); }
      set { SetValue(RepeatProperty, value); }
    }
    
    public static readonly DependencyProperty RepeatAsStringProperty =
      DependencyProperty.Register("RepeatAsString", typeof(string), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(String.Empty));

    public string RepeatAsString
    {
      get { return (string)GetValue(RepeatAsStringProperty); }
      set { SetValue(RepeatAsStringProperty, value); }
    }
    
    /// <summary>
    /// Minutes between runs in a non-repeating range; it is 0 when Repeat is true and -1 for a
    /// single time.
    /// </summary>
    public static readonly DependencyProperty IntervalProperty =
      DependencyProperty.Register("Interval", typeof(long), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata((long)-1, OnIntervalChange));

    public long Interval
    {
      get { return (long)GetValue(IntervalProperty); }
      set { SetValue(IntervalProperty, value); }
    }
    
    public static readonly DependencyProperty IntervalAsStringProperty =
      DependencyProperty.Register("IntervalAsString", typeof(string), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(String.Empty));

    public string IntervalAsString
    {
      get { return (string)GetValue(IntervalAsStringProperty); }
      set { SetValue(IntervalAsStringProperty, value); }
    }

    /// <summary>
    /// Selection mark read by the page's Edit and Delete commands; its only effect here is to
    /// notify the owner.
    /// </summary>
    public static readonly DependencyProperty FlagProperty =
      DependencyProperty.Register("Flag", typeof(bool), typeof(SequenceTimeWrapper),
      new UIPropertyMetadata(false, OnChange));

    public bool Flag
    {
      get { return (bool)GetValue(FlagProperty); }
      set { SetValue(FlagProperty, value); }
    }

    #endregion

    /// <summary>
    /// Leaves every property at its registered default (no days, Repeat null, Interval -1) with no
    /// owner callback. Derived strings stay empty because no change callback runs.
    /// </summary>
    protected SequenceTimeWrapper()
    {
    }

    /// <summary>
    /// Each static callback casts the source, refreshes derived values, then notifies the owner.
    /// Sets nested inside these updates fire their own callbacks, so changing Repeat can also run
    /// OnIntervalChange and notify twice.
    /// </summary>
    private static void OnWeekdayChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      SequenceTimeWrapper wrapper = source as SequenceTimeWrapper;
      wrapper.OnWeekdayChange();
      wrapper.OnChange();
    }

    private static void OnStartChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      SequenceTimeWrapper wrapper = source as SequenceTimeWrapper;
      wrapper.OnStartChange();
      wrapper.OnChange();
    }

    private static void OnEndChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      SequenceTimeWrapper wrapper = source as SequenceTimeWrapper;
      wrapper.OnEndChange();
      wrapper.OnChange();
    }

    private static void OnRepeatChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      SequenceTimeWrapper wrapper = source as SequenceTimeWrapper;
      wrapper.OnRepeatChange();
      wrapper.OnChange();
    }

    private static void OnIntervalChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      SequenceTimeWrapper wrapper = source as SequenceTimeWrapper;
      wrapper.OnIntervalChange();
      wrapper.OnChange();
    }

    private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      SequenceTimeWrapper wrapper = source as SequenceTimeWrapper;
      wrapper.OnChange();
    }

    private static void OnIsTimeRangeChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      SequenceTimeWrapper wrapper = source as SequenceTimeWrapper;
      wrapper.OnIsTimeRangeChange();
      wrapper.OnChange();
    }

    private SequenceTimeWrapper(Action onChange)
      : this(new TourDaysAndTime(), onChange)
    {
    }

    private SequenceTimeWrapper(TourDaysAndTime tourDaysAndTime, Action onChange)
    {
      // Loading runs before the callback is assigned, so the property sets made while loading
      // reach no owner.
      FromTourDaysAndTime(tourDaysAndTime);
      this.OnChangeCallback = onChange;
    }

    private void FromTourDaysAndTime(TourDaysAndTime tourDaysAndTime)
    {
      Monday = tourDaysAndTime.Days[0];
      Tuesday = tourDaysAndTime.Days[1];
      Wednesday = tourDaysAndTime.Days[2];
      Thursday = tourDaysAndTime.Days[3];
      Friday = tourDaysAndTime.Days[4];
      Saturday = tourDaysAndTime.Days[5];
      Sunday = tourDaysAndTime.Days[6];
      // Days index 0 is Monday through 6 Sunday; an array without an eighth slot takes Holiday
      // from Sunday.
      if (tourDaysAndTime.Days.Length < 8)
      { Holiday = Sunday; }
      else
      { Holiday = tourDaysAndTime.Days[7]; }

      DateTime now = DateTime.Now;
      // IsTimeRange is set before Start so that OnStartChange knows whether End must follow Start.
      IsTimeRange = tourDaysAndTime.Times.IsTimeRange;
      if (tourDaysAndTime.Times.TimeStart > (long)-1)
      {
        Start = DateTimeDefault.AddMilliseconds(tourDaysAndTime.Times.TimeStart);
        // Called explicitly because the change callback runs only when the value differs. A stored
        // 0 yields exactly DateTimeDefault, which would otherwise leave StartAsString empty.
        OnStartChange();
      }
      else
      {
        // A start of -1 or less means unset and falls back to the current time; only its time of
        // day is kept on save.
        Start = now;
        OnStartChange();
      }

      if (IsTimeRange)
      {
        if (tourDaysAndTime.Times.TimeEnd > (long)-1)
        {
          End = DateTimeDefault.AddMilliseconds(tourDaysAndTime.Times.TimeEnd);
          OnEndChange();
        }
        else
        {
          End = now;
          OnEndChange();
        }

        // Setting Repeat runs OnRepeatChange, whose Interval value is overwritten just below.
        Repeat = tourDaysAndTime.Times.Repeat;
        if (Repeat != true)
        {
          // Stored milliseconds become whole minutes by integer division: 300000 gives 5, 90000
          // gives 1, and anything below 60000 gives 0. A non-positive value falls back to 1.
          if (tourDaysAndTime.Times.Interval > 0)
            Interval = tourDaysAndTime.Times.Interval / 60000;
          else
            Interval = 1;
        }
        else
          Interval = 0;
      }
      else
      {
        // These are set directly because OnIsTimeRangeChange enforces this state only when
        // IsTimeRange actually changes.
        End = Start;
        Repeat = null;
        Interval = -1;
      }
    }

    private TourDaysAndTime ToTourDaysAndTime()
    {
      TourDaysAndTime tourDaysAndTime = new TourDaysAndTime();

      // Widens a shorter Days array to eight slots, copying the existing flags, so Holiday at
      // index 7 has room.
      if (tourDaysAndTime.Days.Length < 8)
      {
        bool[] newArray = new bool[8];
        Array.Copy(tourDaysAndTime.Days, newArray, tourDaysAndTime.Days.Length);
        tourDaysAndTime.Days = newArray;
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
      // Only the time of day is stored; the date part of Start and End is dropped.
      tourDaysAndTime.Times.TimeStart = (long)Start.TimeOfDay.TotalMilliseconds;
      tourDaysAndTime.Times.TimeEnd = IsTimeRange ? (long)End.TimeOfDay.TotalMilliseconds : -1;
      tourDaysAndTime.Times.Repeat = IsTimeRange ? Repeat == true : false;
      // Interval is -1 for a single time or a repeating range; otherwise it is minutes times
      // 60000, so 5 becomes 300000.
      tourDaysAndTime.Times.Interval = IsTimeRange ? Repeat == true ? -1 : Interval * 60000 : -1;

      return tourDaysAndTime;
    }

    public static SequenceTimeWrapper CreateNew(Action onChange)
    {
      return new SequenceTimeWrapper(onChange);
    }

    /// <summary>
    /// Creates one wrapper per entry in list order, all sharing the same callback.
    /// </summary>
    public static List<SequenceTimeWrapper> Convert(List<TourDaysAndTime> entries, Action onChange)
    {
      return entries.ConvertAll(
        delegate (TourDaysAndTime e) { return new SequenceTimeWrapper(e, onChange); }
        );
    }

    /// <summary>
    /// Builds a new TourDaysAndTime from each wrapper, keeping list order.
    /// </summary>
    public static List<TourDaysAndTime> Convert(List<SequenceTimeWrapper> entries)
    {
      return entries.ConvertAll(
        delegate (SequenceTimeWrapper e) { return e.ToTourDaysAndTime(); }
        );
    }

    /// <summary>
    /// The only path to the owner; every callback-bearing property ends here.
    /// </summary>
    private void OnChange()
    {
      if (OnChangeCallback != null)
        OnChangeCallback();
    }

    private void OnIntervalChange()
    {
      // Zero and -1 both show as empty, so only a real interval in minutes is displayed.
      IntervalAsString = Interval > 0 ? Interval.ToString() : String.Empty;
    }

    private void OnRepeatChange()
    {
      // Changing Repeat resets Interval: true gives 0, false gives 1 and null gives -1, so a
      // chosen interval is lost when Repeat is toggled.
      if (Repeat != null)
      {
        if ((bool)Repeat)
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
        RepeatAsString = String.Empty;
        Interval = -1;
      }
    }

    private void OnEndChange()
    {
      // A single time shows no end.
      if (IsTimeRange)
        EndAsString = End.ToString(TimeFormat);
      else
        EndAsString = String.Empty;
    }

    private void OnIsTimeRangeChange()
    {
      // Switching to a range starts as a non-repeating range with a 1-minute interval. Switching
      // back collapses End onto Start and clears Repeat and Interval.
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

    private void OnWeekdayChange()
    {
      // Joins the short names of the set days with single spaces, in Monday to Sunday order
      // followed by Holiday. If no day is set the string stays empty, which the page's
      // DataReasonable reports.
      string result = String.Empty;

      if (Monday)
      {
        if (!result.Equals(String.Empty))
          result += " ";
        result += Resource1.Monday_Short;
      }
      if (Tuesday)
      {
        if (!result.Equals(String.Empty))
          result += " ";
        result += Resource1.Tuesday_Short;
      }
      if (Wednesday)
      {
        if (!result.Equals(String.Empty))
          result += " ";
        result += Resource1.Wednesday_Short;
      }
      if (Thursday)
      {
        if (!result.Equals(String.Empty))
          result += " ";
        result += Resource1.Thursday_Short;
      }
      if (Friday)
      {
        if (!result.Equals(String.Empty))
          result += " ";
        result += Resource1.Friday_Short;
      }
      if (Saturday)
      {
        if (!result.Equals(String.Empty))
          result += " ";
        result += Resource1.Saturday_Short;
      }
      if (Sunday)
      {
        if (!result.Equals(String.Empty))
          result += " ";
        result += Resource1.Sunday_Short;
      }
      if (Holiday)
      {
        if (!result.Equals(String.Empty))
          result += " ";
        result += Resource1.Holiday;
      }

      WeekdaysAsString = result;
    }

    private void OnStartChange()
    {
      StartAsString = Start.ToString(TimeFormat);
      // For a single time End follows Start; that set runs OnEndChange, which keeps EndAsString
      // empty.
      if (!IsTimeRange)
        End = Start;
    }
  }
}
