/*
 * Wraps a named group of EventType values with a bindable checked flag, so a view can offer one
 * checkbox per group; ToString reports the name, the comma-joined types and the flag.
 */
namespace SolneDor.Controls
{
    using System.Collections.Generic;
    using System.Windows;

    using SolneDor.Base;

    public class EventTypeViewModel : DependencyObject
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(EventTypeViewModel), new UIPropertyMetadata(false));

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public string DisplayName { get; set; }

        public List<EventType> EventTypes { get; private set; }

        public EventTypeViewModel(string name, IEnumerable<EventType> models)
        {
            this.DisplayName = name;
            this.EventTypes = new List<EventType>();
            // AddRange copies the items into this object's own list, so later changes to the
            // passed sequence don't reach it; a null sequence throws.
            this.EventTypes.AddRange(models);
        }

        public override string ToString()
        {
            string eventTypeString = string.Join(",", this.EventTypes.ConvertAll((e) => e.ToString()));
            string checkFlag = this.IsChecked ? "checked" : "unchecked";
            return "EventTypeViewModel " + this.DisplayName + " (" + eventTypeString + ") " + checkFlag;
        }
    }
}
