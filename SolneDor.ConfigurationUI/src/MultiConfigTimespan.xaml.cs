/*
 * Splits a millisecond duration held by a long-valued view model into day, hour and minute parts,
 * and writes their sum back. As filled here, the Days, Hours and Minutes properties each hold
 * milliseconds, not counts. Assigning the Timespan view model fills the three parts. Any later
 * change to a part sums all three into Timespan.Value, while _ignoreChanges stops the fill itself
 * from writing sums back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using SolneDor.BusinessLogic;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interactionlogic for MultiConfigTimespan.xaml
    /// </summary>
    public partial class MultiConfigTimespan
    {
        /// <summary>
        /// Each part set by UpdateViewModel fires TimeChanged. Without this flag, Value would be
        /// rewritten after Days with stale Hours and Minutes.
        /// </summary>
        private bool _ignoreChanges = false;

        public static readonly DependencyProperty DaysProperty = DependencyProperty.Register(
            "Days",
            typeof(long),
            typeof(MultiConfigTimespan),
            new UIPropertyMetadata(TimeChanged));

        public static readonly DependencyProperty HoursProperty = DependencyProperty.Register(
            "Hours",
            typeof(long),
            typeof(MultiConfigTimespan),
            new UIPropertyMetadata(TimeChanged));

        public static readonly DependencyProperty MinutesProperty = DependencyProperty.Register(
            "Minutes",
            typeof(long),
            typeof(MultiConfigTimespan),
            new UIPropertyMetadata(TimeChanged));

        /// <summary>
        /// The callback fires when a different view model object is assigned, not when the assigned
        /// one's Value changes.
        /// </summary>
        public static readonly DependencyProperty TimespanProperty = DependencyProperty.Register(
            "Timespan",
            typeof(MultiConfigViewModel<long>),
            typeof(MultiConfigTimespan),
            new UIPropertyMetadata(OnValueChanged));

        public long Days
        {
            get
            {
                return (long) GetValue(DaysProperty);
            }
            set
            {
                SetValue(DaysProperty, value);
            }
        }

        public long Hours
        {
            get
            {
                return (long) GetValue(HoursProperty);
            }
            set
            {
                SetValue(HoursProperty, value);
            }
        }

        public long Minutes
        {
            get
            {
                return (long) GetValue(MinutesProperty);
            }
            set
            {
                SetValue(MinutesProperty, value);
            }
        }

        public MultiConfigViewModel<long> Timespan
        {
            get
            {
                return (MultiConfigViewModel<long>) GetValue(TimespanProperty);
            }

            set
            {
                SetValue(TimespanProperty, value);
            }
        }

        public static void OnValueChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var timeSpan = (MultiConfigTimespan) source;

            // A null view model leaves the parts untouched.
            if (timeSpan != null && timeSpan.Timespan != null)
            {
                timeSpan.UpdateViewModel();
            }
        }

        /// <summary>
        /// Copies the view model's value into the three parts; an undefined value leaves them
        /// unchanged.
        /// </summary>
        private void UpdateViewModel()
        {
            if (!Timespan.IsUndefined)
            {
                _ignoreChanges = true;

                long ms = Timespan.Value;

                long msPerDay = 86400000;
                long msPerhour = 3600000;
                long msPerMin = 60000;

                // Example: 90,061,000 ms gives days 1, dayMS 3,661,000, hours 1 and minutes 1. The
                // leftover 1,000 ms is not kept in any part.
                int days = (int) (ms / msPerDay);
                long dayMS = ms - (msPerDay * days);
                int hours = (int) (dayMS / msPerhour);
                int minutes = (int) ((dayMS - (msPerhour * hours)) / msPerMin);

                // In the example, Days becomes 86,400,000, Hours 3,600,000 and Minutes 60,000.
                // Editing any part then writes back 90,060,000.
                Days = msPerDay * days;
                Hours = msPerhour * hours;
                Minutes = msPerMin * minutes;

                _ignoreChanges = false;
            }
        }

        public static void TimeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var timeSpan = (MultiConfigTimespan) source;

            // Forwards the dependency property change to the instance handler below.
            timeSpan?.TimeChanged(source, new EventArgs());
        }

        protected void TimeChanged(object sender, EventArgs args)
        {
            if (!_ignoreChanges)
            {
                // The parts are already in milliseconds, so a plain sum gives the new value.
                Timespan.Value = Hours + Days + Minutes;
            }
        }

        public MultiConfigTimespan()
        {
            InitializeComponent();
        }
    }
}
