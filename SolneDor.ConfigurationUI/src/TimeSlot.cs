/*
 * Holds a fixed row of on/off slots as dependency objects, so each IsSet value can be bound from
 * the UI. The container creates every slot unset and can switch all of them on or off at once.
 */
using System.Collections.Generic;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class TimeSlotsViewModel : DependencyObject
    {
        public List<TimeSlotViewModel> TimeSlots { get; set; }

        public TimeSlotsViewModel()
        {
            TimeSlots = new List<TimeSlotViewModel>();
            // Creates 96 slots, each starting with IsSet false.
            for (int i = 0; i < 96; i++)
                TimeSlots.Add(new TimeSlotViewModel() { IsSet = false });
        }

        public void SetAll()
        {
            foreach (TimeSlotViewModel viewModel in TimeSlots)
                viewModel.IsSet = true;
        }

        public void ClearAll()
        {
            foreach (TimeSlotViewModel viewModel in TimeSlots)
                viewModel.IsSet = false;
        }
    }

    public class TimeSlotViewModel : DependencyObject
    {
        /// <summary>
        /// Defaults to false and has no change callback.
        /// </summary>
        public static readonly DependencyProperty IsSetProperty =
            DependencyProperty.Register("IsSet", typeof(bool), typeof(TimeSlotViewModel), new UIPropertyMetadata(false));

        public bool IsSet
        {
            get { return (bool)GetValue(IsSetProperty); }
            set { SetValue(IsSetProperty, value); }
        }
    }
}
