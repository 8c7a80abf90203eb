/*
 * Keeps a calendar date and a time of day as two separate dependency properties and combines them
 * into a single DateTime through Value. A change to either property raises ValueChanged through
 * the shared property-changed callback.
 */
using SolneDor.Controls.ViewModels;
using System.Windows;

namespace SolneDor.Controls
{
    public class DateAndTimeOfDayViewModel : DependencyObject
    {
        public static readonly DependencyProperty DateProperty = DependencyProperty.Register(
            "Date", typeof (System.DateTime), typeof (DateAndTimeOfDayViewModel), new UIPropertyMetadata(OnPropertyChanged));

        public static readonly DependencyProperty TimeOfDayProperty = DependencyProperty.Register(
            "TimeOfDay", typeof (System.DateTime), typeof (DateAndTimeOfDayViewModel),
            new UIPropertyMetadata(OnPropertyChanged));

        /// <summary>
        /// Shared by both properties, so listeners cannot tell which part changed.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args )
        {
            var self = source as DateAndTimeOfDayViewModel;
            self?.RaiseValueChangedEvent();
        }

        public event System.Action ValueChanged;

        public System.DateTime Date
        {
            // Drops any time part, so only the day stored in the Date property counts.
            get { return ((System.DateTime) GetValue( DateProperty )).Date; }
            set { SetValue( DateProperty, value ); }
        }

        public System.DateTime TimeOfDay
        {
            get { return (System.DateTime) GetValue( TimeOfDayProperty ); }
            set { SetValue( TimeOfDayProperty, value ); }
        }

        public System.DateTime Value
        {
            // Takes the day from Date and only the time from TimeOfDay. For example, a TimeOfDay
            // holding 14:30 on any day yields Date's day at 14:30.
            get { return Date + TimeOfDay.TimeOfDay; }
            set
            {
                // Writes both parts, so one assignment can raise ValueChanged twice. It raises
                // once if only one part changes.
                Date = value.Date;
                TimeOfDay = value;
            }
        }

        public DateAndTimeOfDayViewModel()
        {
        }

        public DateAndTimeOfDayViewModel(System.DateTime value)
        {
            Value = value;
        }

        private void RaiseValueChangedEvent()
        {
            ValueChanged?.Invoke();
        }
    }
}
