/*
 * Lists the bandwidth-optimization entries of a VideoClassifications entity and lets the user add,
 * edit and delete them. UpdateViewModel turns the entity's BandwidthOptimizations into list-entry
 * models and rebuilds the Add and Delete commands. Entries and commands then call back into DoAdd,
 * DoEdit and DoDelete, which open the edit dialog through EditByDialog and report each change
 * through OnEntriesChange. UpdateEntity converts the list back, gives new entries IDs from the
 * entity's NextID and replaces the entity's list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
   public class VideoClassificationsBandwidthOptimizationConfigPageViewModel : ConfigPageViewModel
   {
      private ObservableCollection<VideoClassificationBandwidthOptimizationListEntryViewModel> _entries;
      private RelayCommand _add;
      private RelayCommand _delete;

      public VideoClassificationsBandwidthOptimizationConfigPageViewModel()
      {
         IgnoreModified = true;

         PageCaption = Resource1.VideoClassification_BandwidthOptimization;

         IgnoreModified = false;
      }

      public ObservableCollection<VideoClassificationBandwidthOptimizationListEntryViewModel> Entries
      {
         get
         {
            return _entries;
         }

         private set
         {
            if (Equals(_entries, value))
            {
               return;
            }

            _entries = value;
            RaisePropertyChanged(nameof(Entries));
         }
      }

      public RelayCommand Add
      {
         get
         {
            return _add;
         }

         private set
         {
            if (Equals(_add, value))
            {
               return;
            }

            _add = value;
            RaisePropertyChanged(nameof(Add));
         }
      }

      public RelayCommand Delete
      {
         get
         {
            return _delete;
         }

         private set
         {
            if (Equals(_delete, value))
            {
               return;
            }

            _delete = value;
            RaisePropertyChanged(nameof(Delete));
         }
      }

      public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
      {
         base.UpdateViewModel(entityAgent, ignoreModified);

         IgnoreModified = true;

         // Each entry receives CheckName for its name checks and a callback that opens DoEdit for
         // that entry.
         var newEntries = VideoClassificationBandwidthOptimizationListEntryViewModel.Convert(((VideoClassifications) LayerHeavyweightEntity).BandwidthOptimizations,
            CheckName,
            e => DoEdit(e));

         // A fresh collection is built on each load, and the handler is subscribed after filling,
         // so the initial entries raise no change.
         Entries = new ObservableCollection<VideoClassificationBandwidthOptimizationListEntryViewModel>(newEntries);

         Entries.CollectionChanged += (sender, e) => OnEntriesChange();

         // Commands are created on each load, not in the constructor, so Add and Delete stay null
         // until the first UpdateViewModel.
         Add = new RelayCommand(obj => DoAdd());

         Delete = new RelayCommand(obj => DoDelete());

         IgnoreModified = false;
      }

      public override void UpdateEntity(IEntityAgent entityAgent)
      {
         var newEntries = VideoClassificationBandwidthOptimizationListEntryViewModel.Convert(Entries.ToList());

         // set new IDs, only for new entries
         newEntries.ForEach(e =>
         {
            // Negative IDs mark entries not yet stored. With NextID at 7 and two new entries, they
            // get 7 and 8 and NextID ends at 9; existing IDs are kept.
            if (e.ID < 0)
            {
               e.ID = ((VideoClassifications)LayerHeavyweightEntity).NextID++;
            }
         });

         ((VideoClassifications)LayerHeavyweightEntity).BandwidthOptimizations.Clear();
         ((VideoClassifications)LayerHeavyweightEntity).BandwidthOptimizations.AddRange(newEntries);
      }

      private void DoDelete()
      {
         var newEntries = new List<VideoClassificationBandwidthOptimizationListEntryViewModel>(Entries);
         // Keeps only the entries whose Delete flag is not set.
         newEntries.RemoveAll(e => e.Delete);

         Entries.ClearAndAddRange(newEntries);
      }

      private void DoAdd()
      {
         var viewModel = EditVideoClassificationBandwidthOptimizationViewModel.ConvertFrom(null);

         // For a new entry, a name is invalid when any listed entry already has it; entry is null
         // here, and the check ignores it.
         var result = EditByDialog(null, viewModel, e => !CheckName(viewModel.Name));

         if (result != true)
         {
            return;
         }

         // The list entry is created only after OK with a free name; Entries.Add raises
         // CollectionChanged, which also calls OnEntriesChange.
         var listEntryViewModel = VideoClassificationBandwidthOptimizationListEntryViewModel.CreateNew(CheckName,
            e => DoEdit(e));

         viewModel.UpdateListEntryViewModel(listEntryViewModel);

         Entries.Add(listEntryViewModel);

         OnEntriesChange();
      }

      private void DoEdit(VideoClassificationBandwidthOptimizationListEntryViewModel entry)
      {
         var viewModel = EditVideoClassificationBandwidthOptimizationViewModel.ConvertFrom(entry);

         // Whether the edited name is acceptable is decided by the entry itself through
         // NameChangedAndInvalid.
         var result = EditByDialog(entry, viewModel, e => e.NameChangedAndInvalid(viewModel.Name));

         if (result != true)
         {
            return;
         }

         viewModel.UpdateListEntryViewModel(entry);

         OnEntriesChange();
      }

      /// <summary>
      /// Shows a new dialog window each round over the same model, so typed values survive a
      /// reopen. The loop ends on cancel or close (result false or null) or on OK with a valid
      /// name; an OK with an invalid name reopens the dialog.
      /// </summary>
      private bool? EditByDialog(VideoClassificationBandwidthOptimizationListEntryViewModel entry,
                                 EditVideoClassificationBandwidthOptimizationViewModel viewModel,
                                 Func<VideoClassificationBandwidthOptimizationListEntryViewModel, bool> isNameInvalid)
      {
         bool? result;
         do
         {
            var dialog = new EditVideoClassificationBandwidthOptimizationView();
            dialog.DataContext = viewModel;

            if (!viewModel.Initialized)
            {
               dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            result = VmsDialogs.ShowDialog(dialog);

            // Writes the position into the stored bounds after every showing, including a
            // cancelled one.
            viewModel.UpdateConfiguration();
         }
         while (result == true && isNameInvalid(entry));

         return result;
      }

      private void OnEntriesChange()
      {
         // Runs the same hook the dependency properties register, with empty event args, so list
         // changes pass through the page's change handling like property edits.
         ConfigPageViewModel.OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
      }

      private bool CheckName(string name)
      {
         // The comparison is exact and case-sensitive: with an entry named "Day", "Day" is taken
         // and "day" is free. During an edit, the entry's own name is also in the list.
         return !Entries.ToList().Exists(e => e.Name.Equals(name));
      }
   }
}
