/*
 * Edits a schedule entry (weekdays, holiday, start/end time, repeat and interval) on a private
 * copy of a SequenceTimeWrapper. The constructor copies the passed wrapper's values into this view
 * model's own inherited properties. The OK command writes the edited values back to the wrapper,
 * and the Cancel command reloads them from it. Both set DialogResult. OkEnabled stays true only
 * while at least one day or the holiday flag is set.
 */
using System;
using System.Windows;
using SolneDor.ConfigurationUI.ViewModels.Sequence;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class EdgeStorageTimeViewModel : SequenceTimeWrapper
    {
        /// <summary>
        /// Registered as plain dependency properties so the dialog view can bind to them; both
        /// start at their type defaults (null and false).
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(bool?), typeof(EdgeStorageTimeViewModel));
        public static readonly DependencyProperty OkEnabledProperty = DependencyProperty.Register("OkEnabled", typeof(bool), typeof(EdgeStorageTimeViewModel));

        public bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        public bool OkEnabled
        {
            get { return (bool)GetValue(OkEnabledProperty); }
            set { SetValue(OkEnabledProperty, value); }
        }

        /// <summary>
        /// Each read builds a new RelayCommand, so a binding gets a fresh instance every time it
        /// evaluates the property.
        /// </summary>
        public RelayCommand OK
        {
            get
            {
                return new RelayCommand(obj => DoOK());
            }
        }

        /// <summary>
        /// Copies the edits into the wrapper before DialogResult is set to true, so the wrapper is
        /// already updated when the result changes.
        /// </summary>
        private void DoOK()
        {
            ToSequenceTimeWrapper();
            DialogResult = true;
        }
        
        public RelayCommand Cancel
        {
            get
            {
                return new RelayCommand(obj => DoCancel());
            }
        }

        /// <summary>
        /// Overwrites any unsaved edits with the wrapper's values, then sets DialogResult to false;
        /// the wrapper itself is left as it was.
        /// </summary>
        private void DoCancel()
        {
            FromSequenceTimeWrapper();
            DialogResult = false;
        }

        /// <summary>
        /// Runs on every dependency property change of this object and recomputes OkEnabled from
        /// the eight day flags, so OK is disabled when none is set.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (Monday || Tuesday || Wednesday || Thursday || Friday || Saturday || Sunday || Holiday)
                OkEnabled = true;
            else
                OkEnabled = false;

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// The wrapper being edited; it is read in FromSequenceTimeWrapper and written only in
        /// ToSequenceTimeWrapper.
        /// </summary>
        private SequenceTimeWrapper _wrapper;

        public EdgeStorageTimeViewModel(SequenceTimeWrapper wrapper)
        {
            _wrapper = wrapper;
            FromSequenceTimeWrapper();
        }

        private void FromSequenceTimeWrapper()
        {
            Monday = _wrapper.Monday;
            Tuesday = _wrapper.Tuesday;
            Wednesday = _wrapper.Wednesday;
            Thursday = _wrapper.Thursday;
            Friday = _wrapper.Friday;
            Saturday = _wrapper.Saturday;
            Sunday = _wrapper.Sunday;
            Holiday = _wrapper.Holiday;

            if (Monday || Tuesday || Wednesday || Thursday || Friday || Saturday || Sunday || Holiday)
                OkEnabled = true;
            else
                OkEnabled = false;

            // Start and End both lose the seconds and milliseconds of Start, so Start falls on a
            // whole minute and End moves by the same amount. Example: Start 08:15:42.500 and End
            // 09:00:42.500 become 08:15:00 and 09:00:00.
            TimeSpan sec = new TimeSpan(0, 0, 0, _wrapper.Start.Second, _wrapper.Start.Millisecond);

            IsTimeRange = _wrapper.IsTimeRange;
            Start = _wrapper.Start - sec;
            End = _wrapper.End - sec;
            Repeat = _wrapper.Repeat;
            Interval = _wrapper.Interval;
            Flag = false;
        }

        private void ToSequenceTimeWrapper()
        {
            _wrapper.Monday = Monday;
            _wrapper.Tuesday = Tuesday;
            _wrapper.Wednesday = Wednesday;
            _wrapper.Thursday = Thursday;
            _wrapper.Friday = Friday;
            _wrapper.Saturday = Saturday;
            _wrapper.Sunday = Sunday;
            _wrapper.Holiday = Holiday;

            _wrapper.IsTimeRange = IsTimeRange;
            // Same truncation on the way back, using the edited Start: Start 07:30:20 with End
            // 08:00:50 stores 07:30:00 and 08:00:30.
            TimeSpan seconds = new TimeSpan(0, 0, 0, Start.Second, Start.Millisecond);
            _wrapper.Start = Start - seconds;
            _wrapper.End = End - seconds;
            _wrapper.Repeat = Repeat;
            _wrapper.Interval = Interval;
            _wrapper.Flag = false;
        }
    }
}
