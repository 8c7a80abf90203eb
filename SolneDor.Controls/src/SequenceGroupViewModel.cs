/*
 * Holds one TourGroup for display as a named, expandable node. The constructor wraps the group's
 * entries as SequenceEntryViewModel objects once, in TourEntries order. UpdateModel writes edits
 * back: the display text becomes the group name, and the current Entries order becomes the model's
 * entry list.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls
{
    public class SequenceGroupViewModel : DependencyObject
    {

        public static readonly DependencyProperty IsSelectedProperty =
             DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(SequenceGroupViewModel), new UIPropertyMetadata(false));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsExpandedProperty =
             DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(SequenceGroupViewModel), new UIPropertyMetadata(false));
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public static readonly DependencyProperty DisplayTextProperty =
             DependencyProperty.Register(nameof(DisplayText), typeof(string), typeof(SequenceGroupViewModel), new UIPropertyMetadata(""));
        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }

        public TourGroup Model { get; private set; }
        /// <summary>
        /// Has a public setter; UpdateModel reads whichever collection is assigned when it runs.
        /// </summary>
        public ObservableCollection<SequenceEntryViewModel> Entries { get; set; }

        public SequenceGroupViewModel(Guid installationID, TourGroup tg)
        {
            Model = tg;
            Entries = new ObservableCollection<SequenceEntryViewModel>();
            DisplayText = tg.Name;

            foreach (TourEntry te in tg.TourEntries)
            {
                Entries.Add(new SequenceEntryViewModel(installationID, te));
            }
        }

        public override string ToString()
        {
            // For example, a group named Night with three entries gives "[SequenceGroupViewModel]
            // Name=Night, Entires=3".
            return string.Format("[{0}] Name={1}, Entires={2}", GetType().Name, DisplayText, Entries.Count);
        }

        public void UpdateModel()
        {
            Model.Name = DisplayText;
            // A new ArrayList replaces TourEntries instead of editing it, so entries added,
            // removed or reordered in Entries carry over in their current order. Each entry's
            // UpdateModel runs before its Model is collected.
            ArrayList teArray = new ArrayList();
            foreach (SequenceEntryViewModel ste in Entries)
            {
                ste.UpdateModel();
                teArray.Add(ste.Model);
            }

            Model.TourEntries = teArray;
        }
    }
}
