using System;
using System.Diagnostics.CodeAnalysis;
using GalaSoft.MvvmLight;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// DateAndTimeOfDayViewModel offers a <see cref="DateTime"/> as two components: <see cref="Date"/> and <see cref="TimeOfDay"/>.
    /// </summary>
    public class DateAndTimeOfDayViewModel : ObservableObject
    {
        private DateTime _value;

        public DateAndTimeOfDayViewModel()
        {
        }
        public DateAndTimeOfDayViewModel(DateTime value)
        {
            Value = value;
        }

        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", Justification = "Used in XAML scenario")]
        public DateTime Value
        {
            get => _value;
            set
            {
                Set(ref _value, value, nameof(Value));

                // Date and TimeOfDay are derived from _value, so bindings to them must be notified
                // on every assignment to Value.
                RaisePropertyChanged(nameof(Date));
                RaisePropertyChanged(nameof(TimeOfDay));
            }
        }
        public DateTime Date
        {
            get => _value.Date;
            // Only the calendar day is taken from the incoming value and the current time of day
            // is kept. For example, picking another day while the value holds 14:30 still gives
            // 14:30.
            set => Value = value.Date + _value.TimeOfDay;
        }
        public DateTime TimeOfDay
        {
            get => _value; // we need a full date value here to properly switch between both properties
            // Only the time of day is taken from the incoming value, so the date part of whatever
            // the time picker sends is ignored.
            set => Value = _value.Date + value.TimeOfDay;
        }
    }
}
