/*
 * Backs the general settings page of a sequence (a Tour entity). UpdateViewModel loads the
 * entity's enabled flag, name, schedule entries and PTZ priority into bindable properties, and
 * UpdateEntity writes them back. In between, the user adds, edits and deletes entries through
 * modal dialogs, and the page validates them. Every change to a property, to Entries, to an entry
 * or to the PTZ priority view model goes to OnPagePropertyChanged. Entries and the four commands
 * are assigned only in UpdateViewModel, so it must run before the page is bound or validated.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
  public class SequenceGeneralConfigPageViewModel : ConfigPageViewModel
  {
    public bool IsActivated
    {
      get { return (bool)GetValue(IsActivatedProperty); }
      set { SetValue(IsActivatedProperty, value); }
    }
    public static readonly DependencyProperty IsActivatedProperty =
      DependencyProperty.Register("IsActivated", typeof(bool), typeof(SequenceGeneralConfigPageViewModel),
      new UIPropertyMetadata(true, OnPagePropertyChanged));

    public string Name
    {
      get { return (string)GetValue(NameProperty); }
      set { SetValue(NameProperty, value); }
    }

    public static readonly DependencyProperty NameProperty =
      DependencyProperty.Register("Name", typeof(string), typeof(SequenceGeneralConfigPageViewModel),
      new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

    public ObservableCollection<SequenceTimeWrapper> Entries { get; private set; }

    /// <summary>
    /// Shared change hook. It is given to each wrapper as its callback and also attached to
    /// CollectionChanged, so both edits inside an entry and additions or removals mark the page as
    /// changed.
    /// </summary>
    private void OnEntriesChange()
    {
      OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
    }

    public RelayCommand AddTime { get; private set; }
    public RelayCommand AddTimeRange { get; private set; }
    /// <summary>
    /// Builds a fresh entry with the change callback already attached and opens the time dialog on
    /// it. Setting IsTimeRange runs the wrapper's OnIsTimeRangeChange only if the value differs
    /// from the one the wrapper was created with; that callback then resets Repeat and Interval.
    /// </summary>
    private void DoAdd(bool isTimeRange)
    {
      SequenceTimeWrapper entry = SequenceTimeWrapper.CreateNew(OnEntriesChange);
      entry.IsTimeRange = isTimeRange;
      SequenceTimeDialog dialog = new SequenceTimeDialog();
      SequenceTimeViewModel viewModel = new SequenceTimeViewModel(entry);
      dialog.DataContext = viewModel;

      // The entry joins Entries only when the dialog returns true; if the dialog is cancelled or
      // closed, the entry is dropped.
      if (dialog.ShowDialog() == true)
        Entries.Add(entry);
    }

    public RelayCommand Edit { get; private set; }
    private void DoEdit()
    {
      // Works on a copy of Entries and opens one modal dialog after another, one for each entry
      // whose Flag is set; the dialog result is not checked here.
      List<SequenceTimeWrapper> entries = new List<SequenceTimeWrapper>(Entries);
      foreach (SequenceTimeWrapper entry in entries.FindAll(e => e.Flag))
      {
        SequenceTimeDialog dialog = new SequenceTimeDialog();
        SequenceTimeViewModel viewModel = new SequenceTimeViewModel(entry);
        dialog.DataContext = viewModel;

        dialog.ShowDialog();
      }
    }

    public RelayCommand Delete { get; private set; }
    private void DoDelete()
    {
      // Keeps the entries whose Flag is false and passes them to ClearAndAddRange, keeping their
      // order.
      List<SequenceTimeWrapper> entries = new List<SequenceTimeWrapper>(Entries);
      entries.RemoveAll(e => e.Flag);
      Entries.ClearAndAddRange(entries);
    }

    public PTZPriorityViewModel PTZPriority
    {
      get { return (PTZPriorityViewModel)GetValue(PTZPriorityProperty); }
      set { SetValue(PTZPriorityProperty, value); }
    }

    public static readonly DependencyProperty PTZPriorityProperty =
      DependencyProperty.Register("PTZPriority", typeof(PTZPriorityViewModel), typeof(SequenceGeneralConfigPageViewModel),
      new UIPropertyMetadata());

    public SequenceGeneralConfigPageViewModel()
    {
      // IgnoreModified brackets the setup so that creating the PTZ view model does not count as a
      // user change.
      IgnoreModified = true;
      PageCaption = TextResources.Resource1.Common_General;
      PTZPriority = new PTZPriorityViewModel();
      PTZPriority.ValueChanged = PTZPriorityValueChanged;
      IgnoreModified = false;
    }

    public override List<DataValidResult> DataReasonable()
    {
      List<DataValidResult> result = new List<DataValidResult>();

      // An entry with no day selected has an empty WeekdaysAsString, and each such entry adds its
      // own failed result.
      foreach (SequenceTimeWrapper entry in Entries)
      {
        if (String.IsNullOrWhiteSpace(entry.WeekdaysAsString))
        {
          result.Add(new DataValidResult(false, TextResources.Resource1.SequenceEntryWithoutDay));
        }
      }

      result.AddRange(base.DataReasonable());

      return result;
    }

    public override DataValidResult DataValid()
    {
      DataValidResult result = NameValid(Name);
      if (!result.IsValid)
      {
        // A message from NameValid wins; the sequence-specific not-unique text, formatted with
        // Name, is used only when that message is null or empty.
        bool isMessage = result.Message != null && !result.Message.Equals(String.Empty);
        string message = String.Format(TextResources.Resource1.AddEntityNameNotUniqueSequence, Name);
        string messageTotal = isMessage ? result.Message : message;
        return new DataValidResult(false, messageTotal);
      }

      result = PTZPriority.DataValid();
      if (!result.IsValid) { return result; }

      return base.DataValid();
    }

    public override void UpdateViewModel()
    {
      base.UpdateViewModel();
      IgnoreModified = true;
      IsActivated = LayerHeavyweightEntity.Enabled;
      Name = LayerHeavyweightEntity.Name;

      List<SequenceTimeWrapper> save = new List<SequenceTimeWrapper>();
      // The TourDaysAndTime items of all TourTimes are flattened into one list in order;
      // UpdateEntity later writes each entry back as its own TourTime.
      foreach (TourTime tourTime in ((Tour)LayerHeavyweightEntity).TourTimes.Cast<TourTime>())
      {
        save.AddRange(
          SequenceTimeWrapper.Convert(
              tourTime.TourDaysAndTime.Cast<TourDaysAndTime>().ToList(), OnEntriesChange));
      }
      Entries = new ObservableCollection<SequenceTimeWrapper>(save);
      // The handler is attached after the collection is built, so the initial load raises no
      // change.
      Entries.CollectionChanged += (o, e) => { OnEntriesChange(); };

      AddTime = new RelayCommand(obj => DoAdd(false));
      AddTimeRange = new RelayCommand(obj => DoAdd(true));
      Edit = new RelayCommand(obj => DoEdit());
      Delete = new RelayCommand(obj => DoDelete());

      // PTZ priority counts as enabled only when both the priority and the timeout are positive.
      // The timeout is divided by 1000 for display, so 5000 shows as 5, and UpdateEntity
      // multiplies it back.
      PTZPriority.PTZPriorityEnabled = ((Tour)LayerHeavyweightEntity).PTZPriority > 0
        && ((Tour)LayerHeavyweightEntity).PTZPriorityTimeout > 0;
      PTZPriority.PTZPriority = PTZPriority.PTZPriorityEnabled ? ((Tour)LayerHeavyweightEntity).PTZPriority : 0;
      PTZPriority.PTZPriorityTimeout = PTZPriority.PTZPriorityEnabled
        ? ((Tour)LayerHeavyweightEntity).PTZPriorityTimeout / 1000 : 0;

      IgnoreModified = false;
    }

    public override void UpdateEntity()
    {
      base.UpdateEntity();
      LayerHeavyweightEntity.Enabled = IsActivated;
      LayerHeavyweightEntity.Name = Name;

      ((Tour)LayerHeavyweightEntity).TourTimes.Clear();
      // TourTimes, emptied above, is rebuilt with one TourTime per entry in display order, each
      // holding a single TourDaysAndTime.
      foreach (TourDaysAndTime daysAndTime in SequenceTimeWrapper.Convert(Entries.ToList()))
      {
        TourTime tourTime = new TourTime();
        tourTime.TourDaysAndTime.Add(daysAndTime);
        ((Tour)LayerHeavyweightEntity).TourTimes.Add(tourTime);
      }

      ((Tour)LayerHeavyweightEntity).PTZPriority = PTZPriority.PTZPriorityEnabled ? PTZPriority.PTZPriority : 0;
      ((Tour)LayerHeavyweightEntity).PTZPriorityTimeout = PTZPriority.PTZPriorityEnabled
        ? PTZPriority.PTZPriorityTimeout * 1000 : 0;
    }

    internal bool HasLoop()
    {
      return HasLoop(Entries);
    }

    /// <summary>
    /// Returns true as soon as any wrapper has Repeat set to true; null input or an empty list
    /// gives false.
    /// </summary>
    internal bool HasLoop(IEnumerable<SequenceTimeWrapper> timeWrappers)
    {
      if (timeWrappers == null) { return false; }
      bool result = false;
      foreach (SequenceTimeWrapper entry in timeWrappers)
      {
        if (entry.Repeat == true)
        {
          result = true;
          break;
        }
      }
      return result;
    }

    private void PTZPriorityValueChanged(PTZPriorityViewModel viewModel)
    {
      OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
    }
  }
}
