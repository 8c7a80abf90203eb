/*
 * An attached property that mirrors an ObservableCollection<DateTime> onto a WPF Calendar's
 * SelectedDates and pushes the calendar's own selection changes back into that collection.
 * Assigning a new collection copies it into the calendar and re-hooks SelectedDatesChanged. After
 * that, selection changes on the calendar add or remove the matching items in the collection.
 */
namespace SolneDor.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;

    public class SelectedDatesBehavior
    {
        public static readonly DependencyProperty MySelectedDatesProperty = DependencyProperty.RegisterAttached("MySelectedDates",
                                                               typeof(ObservableCollection<DateTime>),
                                                               typeof(SelectedDatesBehavior),
                                                               new FrameworkPropertyMetadata(OnSelectedDatesPropertyChanged));

        public static void SetMySelectedDates(UIElement calendar, ObservableCollection<DateTime> value)
        {
            calendar.SetValue(MySelectedDatesProperty, value);
        }

        public static ObservableCollection<DateTime> GetMySelectedDates(UIElement calendar)
        {
            return (ObservableCollection<DateTime>)calendar.GetValue(MySelectedDatesProperty);
        }

        /// <summary>
        /// An overload for Calendar, used by the change handler. It does the same lookup as the
        /// UIElement version.
        /// </summary>
        public static ObservableCollection<DateTime> GetMySelectedDates(Calendar calendar)
        {
            return (ObservableCollection<DateTime>)calendar.GetValue(MySelectedDatesProperty);
        }

        private static void OnSelectedDatesPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var dates = e.NewValue as ObservableCollection<DateTime>;

            var calendar = dependencyObject as Calendar;
            if (calendar != null)
            {
                // Unhooking first keeps the Clear and Add calls in UpdateSelectedDates from coming
                // back through OnSelectedDatesChanged and altering the collection being copied. It
                // also prevents a double subscription.
                calendar.SelectedDatesChanged -= OnSelectedDatesChanged;

                // A null collection leaves the calendar's selection as it is and the handler
                // unhooked.
                if (dates != null)
                {
                    UpdateSelectedDates(calendar, dates);
                    calendar.SelectedDatesChanged += OnSelectedDatesChanged;
                }
            }
        }

        private static void UpdateSelectedDates(Calendar calendar, ObservableCollection<DateTime> dates)
        {
            calendar.SelectedDates.Clear();
            foreach (var date in dates)
            {
                calendar.SelectedDates.Add(date);
            }
        }

        private static void OnSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            var calendar = sender as Calendar;
            if (calendar != null)
            {
                var selecteddates = GetMySelectedDates(calendar);
                // Additions and removals on the calendar are applied to the attached collection
                // one item at a time, so each one raises its own CollectionChanged.
                foreach (DateTime item in e.AddedItems)
                {
                    selecteddates.Add(item);
                }

                foreach (DateTime item in e.RemovedItems)
                {
                    selecteddates.Remove(item);
                }
            }
        }
    }
}
