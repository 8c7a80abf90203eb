/*
 * Holds the state of one month calendar as WPF dependency properties: its date range, display
 * date, whether today is highlighted and the set of selected dates. SetDates swaps in a freshly
 * built selected-dates collection and moves the change subscription onto it, so only later edits
 * to that collection are reported. Each add or remove on the current collection is forwarded
 * through the OnSelectedDatesModified delegate as the changed items plus a deleted flag.
 */
namespace SolneDor.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Windows;

    public class CalendarViewModel : DependencyObject
    {
        public static readonly DependencyProperty StartDateProperty = DependencyProperty.Register("StartDate", typeof(DateTime), typeof(CalendarViewModel));

        public static readonly DependencyProperty EndDateProperty = DependencyProperty.Register("EndDate", typeof(DateTime), typeof(CalendarViewModel));

        public static readonly DependencyProperty DisplayDateProperty = DependencyProperty.Register("DisplayDate", typeof(DateTime), typeof(CalendarViewModel));

        public static readonly DependencyProperty IsTodayHighlightedProperty = DependencyProperty.Register("IsTodayHighlighted", typeof(bool),
            typeof(CalendarViewModel),
            new UIPropertyMetadata(true)
            );

        public static readonly DependencyProperty SelectedDatesProperty = DependencyProperty.Register("SelectedDates", typeof(ObservableCollection<DateTime>),
            typeof(CalendarViewModel)
            );


        /// <summary>
        /// Receives (items, deleted): added items come with false and removed items with true. When
        /// it is null, FireOnSelectedDatesModified drops the change.
        /// </summary>
        public Action<IList, bool> OnSelectedDatesModified;

        public DateTime StartDate
        {
            get
            {
                return (DateTime)this.GetValue(StartDateProperty);
            }

            set
            {
                this.SetValue(StartDateProperty, value);
            }
        }

        public DateTime EndDate
        {
            get
            {
                return (DateTime)this.GetValue(EndDateProperty);
            }

            set
            {
                this.SetValue(EndDateProperty, value);
            }
        }

        public DateTime DisplayDate
        {
            get
            {
                return (DateTime)this.GetValue(DisplayDateProperty);
            }

            set
            {
                this.SetValue(DisplayDateProperty, value);
            }
        }

        public bool IsTodayHighlighted
        {
            get
            {
                return (bool)this.GetValue(IsTodayHighlightedProperty);
            }

            set
            {
                this.SetValue(IsTodayHighlightedProperty, value);
            }
        }

        public ObservableCollection<DateTime> SelectedDates
        {
            get
            {
                return (ObservableCollection<DateTime>)this.GetValue(SelectedDatesProperty);
            }

            // Protected, so outside code replaces the collection through SetDates, which keeps the
            // CollectionChanged subscription on the current instance.
            protected set
            {
                this.SetValue(SelectedDatesProperty, value);
            }
        }



        public CalendarViewModel()
        {
            // This first collection has no CollectionChanged handler until SetDates runs.
            this.SelectedDates = new ObservableCollection<DateTime>();
        }

        public void SetDates(IEnumerable<DateTime> dates)
        {
            // The new collection is filled before the handler is attached, so loading, say, three
            // dates raises no Add notifications and nothing is echoed back to the owner.
            var selectedDates = new ObservableCollection<DateTime>();
            foreach (var date in dates)
            {
                selectedDates.Add(date);
            }

            // Detach from the old collection first, or edits to it would still be reported after
            // it has been replaced.
            this.SelectedDates.CollectionChanged -= this.SelectedDates_CollectionChanged;
            this.SelectedDates = selectedDates;
            this.SelectedDates.CollectionChanged += this.SelectedDates_CollectionChanged;
        }

        private void SelectedDates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are forwarded. Replace, Move and Reset, which a Clear raises,
            // produce no callback.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                this.FireOnSelectedDatesModified(e.NewItems, false);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                this.FireOnSelectedDatesModified(e.OldItems, true);
            }
        }

        public void ClearDates()
        {
            this.SelectedDates = new ObservableCollection<DateTime>();
        }

        private void FireOnSelectedDatesModified(IList dates, bool deleted)
        {
            if (this.OnSelectedDatesModified != null)
            {
                this.OnSelectedDatesModified(dates, deleted);
            }
        }
    }
}
