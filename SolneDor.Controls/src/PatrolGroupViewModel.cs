/*
 * Wraps a patrol group for a WPF tree: a caption from the group name, selection and expansion
 * state as dependency properties, and one entry view model per patrol entry, built in the model's
 * order. UpdateModel writes the other way: it copies the edited caption back to the group name and
 * rebuilds the group's entry list from the current Entries collection. The model therefore picks
 * up any added, removed or reordered items in Entries only when UpdateModel is called.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls
{
    public class PatrolGroupViewModel : DependencyObject
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(PatrolGroupViewModel), new UIPropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
            "IsExpanded", typeof(bool), typeof(PatrolGroupViewModel), new UIPropertyMetadata(false));

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public PatrolGroup Model { get; private set; }

        /// <summary>
        /// The setter is public; UpdateModel reads whatever collection is assigned at that time.
        /// </summary>
        public ObservableCollection<PatrolEntryViewModel> Entries { get; set; }

        public static readonly DependencyProperty DisplayTextProperty = DependencyProperty.Register(
            "DisplayText", typeof(string), typeof(PatrolGroupViewModel), new UIPropertyMetadata(""));

        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }

        public PatrolGroupViewModel(Guid installationID, PatrolGroup pg)
        {
            Model = pg;
            Entries = new ObservableCollection<PatrolEntryViewModel>();
            DisplayText = pg.Name;
            foreach (PatrolEntry p in pg.PatrolEntries)
            {
                Entries.Add(new PatrolEntryViewModel(installationID, p));
            }
        }

        public override string ToString()
        {
            return string.Format("[{0}] Name={1}, Entires={2}", GetType().Name, DisplayText, Entries.Count);
        }

        public void UpdateModel()
        {
            Model.Name = DisplayText;
            // A new list is built instead of editing the old one, so the saved order is exactly
            // the order of Entries, and entries removed from Entries are dropped.
            ArrayList list = new ArrayList();
            foreach (var entry in Entries)
            {
                entry.UpdateModel();
                list.Add(entry.Model);
            }
            Model.PatrolEntries = list;
        }
    }
}
