/*
 * Edits one event group as a name plus one checkable entry for each value of
 * TDSIEventType.GetAllValues(). The constructor builds the whole list unchecked, Init copies a
 * model's name and ID in and ticks the matching entries, and CreateModel builds a new model from
 * the current state. Any name change, or any property change raised by an entry, fires Changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SolneDor.TextResources;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Windows;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    public class TDSIEventGroupViewModel : DependencyObject
    {
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(TDSIEventGroupViewModel), new UIPropertyMetadata(string.Empty, OnNameChanged));

        /// <summary>
        /// A plain field, not a dependency property, so assigning it raises no Changed.
        /// </summary>
        public long ID;

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public GenericListViewModel<CheckableEntryViewModel<TDSIEventType>> EventTypes
        {
            get;
            private set;
        }

        public event Action Changed;

        internal TDSIEventGroupViewModel()
        {
            EventTypes = new GenericListViewModel<CheckableEntryViewModel<TDSIEventType>>();

            foreach (TDSIEventType type in TDSIEventType.GetAllValues())
            {
                CheckableEntryViewModel<TDSIEventType> entry = new CheckableEntryViewModel<TDSIEventType>();
                entry.IsChecked = false;
                entry.Value = type;
                // Subscribed after IsChecked and Value are set, so building the list fires
                // nothing. The handler ignores which property changed.
                entry.PropertyChanged += OnIsCheckedChanged;
                EventTypes.Elements.Add(entry);
            }
        }

        /// <summary>
        /// Setting Name and IsChecked here fires Changed, so the page subscribes only after calling
        /// Init.
        /// </summary>
        internal void Init(TDSIEventGroup model)
        {
            Name = model.Name;
            ID = model.ID;

            foreach (CheckableEntryViewModel<TDSIEventType> entry in EventTypes.Elements)
            {
                // An ID in the model with no matching event type has no entry, so CreateModel will
                // drop it.
                entry.IsChecked = model.EventTypes.Contains(entry.Value.Value);
            }
        }

        internal TDSIEventGroup CreateModel()
        {
            TDSIEventGroup model = new TDSIEventGroup();
            model.Name = Name;
            model.ID = ID;
            // A fresh list, filled in GetAllValues order rather than the loaded model's order.
            model.EventTypes = new List<long>();

            foreach (CheckableEntryViewModel<TDSIEventType> entry in EventTypes.Elements)
            {
                if (entry.IsChecked)
                {
                    model.EventTypes.Add(entry.Value.Value);
                }
            }

            return model;
        }
        
        private void RaiseChanged()
        {
            if (Changed != null)
                Changed();
        }

        private void OnIsCheckedChanged(object sender, EventArgs e)
        {
            RaiseChanged();
        }

        /// <summary>
        /// Called by WPF only when Name really changes, so assigning the same string again raises
        /// nothing.
        /// </summary>
        public static void OnNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((TDSIEventGroupViewModel)source).RaiseChanged();
        }
    }
}
