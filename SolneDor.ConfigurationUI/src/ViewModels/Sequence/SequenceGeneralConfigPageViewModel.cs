/*
 * Edits the general settings of a sequence layer: activation, name, a list of time entries and a
 * PTZ priority block, all backed by the layer's Tour entity. UpdateViewModel has to run first,
 * because it loads the entity into the properties, builds the observable Entries collection and
 * creates the four commands. Edits to IsActivated and Name, changes to the entry list, the
 * wrappers' OnEntriesChange callback and PTZ value changes all lead to OnPagePropertyChanged.
 * UpdateEntity writes the state back, rebuilding the tour times from Entries. DataValid and
 * DataReasonable check the name, the PTZ values and that every entry has weekdays.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using DataValidResult = SolneDor.Controls.DataValidResult;
using Resource1 = SolneDor.TextResources.Resource1;
using OemResources = SolneDor.TextResources.OemResources;

namespace SolneDor.ConfigurationUI.ViewModels.Sequence
{
    /// <summary>
    /// Allgemeine Konfigurationsseite einer Sequenz.
    /// </summary>
    public class SequenceGeneralConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// Defines the activation state dependency property. Default value is true.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated", typeof(bool), typeof(SequenceGeneralConfigPageViewModel), new UIPropertyMetadata(true, OnPagePropertyChanged));

        /// <summary>
        /// Defines the name dependency property. Default value is string.Empty.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(SequenceGeneralConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

        /// <summary>
        /// Defines PTZ Priority
        /// </summary>
        public static readonly DependencyProperty PTZPriorityProperty = DependencyProperty.Register("PTZPriority", typeof(PTZPriorityViewModel), typeof(SequenceGeneralConfigPageViewModel), new UIPropertyMetadata());

        /// <summary>
        /// Defines whether the sequence is activated.
        /// </summary>
        public bool IsActivated
        {
            get { return (bool)GetValue(IsActivatedProperty); }
            set { SetValue(IsActivatedProperty, value); }
        }

        /// <summary>
        /// Defines the name of the sequence.
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Stays null until UpdateViewModel assigns it, and that method replaces it with a new
        /// collection on every load.
        /// </summary>
        private ObservableCollection<SequenceTimeWrapper> _entries;

        /// <summary>
        ///     Defines the time entries of the sequence.
        /// </summary>
        public ObservableCollection<SequenceTimeWrapper> Entries
        {
            get { return _entries; }

            private set
            {
                // Raises no notification when the same collection instance is assigned again.
                if (Equals(_entries, value))
                {
                    return;
                }

                _entries = value;
                RaisePropertyChanged(nameof(Entries));
            }
        }

        /// <summary>
        /// Gives entry edits the same effect as an IsActivated or Name change by calling the
        /// page-changed handler with empty event arguments.
        /// </summary>
        private void OnEntriesChange()
        {
            // we erwirken hier eine Änderung des Tours. 
            // Einen PropertyChange für Entries selber brauchen wir nicht
            // da jede Veränderung in die Entries von außen passiert ist
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        
        #region AddTime

        private RelayCommand _addTime;

        /// <summary>
        ///     AddTime command
        /// </summary>
        public RelayCommand AddTime
        {
            get { return _addTime; }

            private set
            {
                if (Equals(_addTime, value))
                {
                    return;
                }

                _addTime = value;
                RaisePropertyChanged(nameof(AddTime));
            }
        }

        #endregion

        #region AddTimeRange

        private RelayCommand _addTimeRange;

        /// <summary>
        ///     AddTimeRange command
        /// </summary>
        public RelayCommand AddTimeRange
        {
            get { return _addTimeRange; }

            private set
            {
                if (Equals(_addTimeRange, value))
                {
                    return;
                }

                _addTimeRange = value;
                RaisePropertyChanged(nameof(AddTimeRange));
            }
        }

        #endregion

        /// <summary>
        /// Builds a fresh wrapper with the change callback, lets the user fill it in a modal
        /// dialog, and keeps it only if the dialog returns true. On cancel the wrapper is simply
        /// dropped.
        /// </summary>
        private void DoAdd(bool isTimeRange)
        {
            var twrapper = SequenceTimeWrapper.CreateNew(OnEntriesChange);
            twrapper.IsTimeRange = isTimeRange;

            var dialog = new SequenceTimeDialog();
            var viewModel = new SequenceTimeViewModel(twrapper);
            dialog.DataContext = viewModel;
            if (dialog.ShowDialog() == true)
            {
                // Adding raises CollectionChanged, which the handler attached in UpdateViewModel
                // turns into a page change.
                Entries.Add(twrapper);
            }
            
        }

        #region Edit

        private RelayCommand _edit;

        /// <summary>
        ///     Edit command
        /// </summary>
        public RelayCommand Edit
        {
            get { return _edit; }

            private set
            {
                if (Equals(_edit, value))
                {
                    return;
                }

                _edit = value;
                RaisePropertyChanged(nameof(Edit));
            }
        }

        #endregion

        /// <summary>
        /// Opens one modal dialog after another, one for each flagged entry. Each dialog's view
        /// model works on the existing wrapper, so no entry is replaced or re-added here.
        /// </summary>
        private void DoEdit()
        {
            // Iterates over a copy, so the loop does not enumerate the live collection while the
            // dialogs are open.
            var entries = new List<SequenceTimeWrapper>(Entries);
            var markedEntries = entries.FindAll(e => e.Flag);

            foreach (var timeWrapper in markedEntries)
            {
                var dialog = new SequenceTimeDialog();
                var viewModel = new SequenceTimeViewModel(timeWrapper);
                dialog.DataContext = viewModel;
                dialog.ShowDialog();
            }
        }

        #region Delete

        private RelayCommand _delete;

        /// <summary>
        ///     Delete command
        /// </summary>
        public RelayCommand Delete
        {
            get { return _delete; }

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

        #endregion

        /// <summary>
        /// Keeps the unflagged entries in their original order and puts them back into the same
        /// collection instance. This keeps the CollectionChanged subscription from UpdateViewModel
        /// attached.
        /// </summary>
        private void DoDelete()
        {
            var entries = new List<SequenceTimeWrapper>(Entries);
            entries.RemoveAll(e => e.Flag);

            Entries.ClearAndAddRange(entries);
        }

        /// <summary>
        ///     Sets or Gets the PTZPriority
        /// </summary>
        public PTZPriorityViewModel PTZPriority
        {
            get => (PTZPriorityViewModel)GetValue(PTZPriorityProperty);
            set => SetValue(PTZPriorityProperty, value);
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public SequenceGeneralConfigPageViewModel() : base()
        {
            // IgnoreModified is set around the initial PTZ setup and cleared again once the
            // callback is wired.
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;
            PTZPriority = new PTZPriorityViewModel();
            // PTZPriorityProperty has no change callback of its own, so this hook is the only way
            // PTZ edits reach OnPagePropertyChanged.
            PTZPriority.ValueChanged = PTZPriorityValueChanged;
            IgnoreModified = false;
        }

        /// <summary>
        ///     Prüft, ob die Daten in einem Kontext, der von mehreren Datensätzen umgeben ist, sinnvoll sind.
        ///     Diese Methode führt keine ExceptionChecks und keine DataBaseChecks durch. 
        ///     Es werden ausschließlich logische Checks durchgeführt.
        /// </summary>
        public override List<DataValidResult> DataReasonable()
        {
            var result = new List<DataValidResult>();

            // Entries must already be loaded by UpdateViewModel before this loop runs.
            foreach (var entry in Entries)
            {
                // Adds one result for each entry without weekdays. Three such entries give three
                // identical warnings.
                if (string.IsNullOrWhiteSpace(entry.WeekdaysAsString))
                {
                    result.Add(new DataValidResult(false, Resource1.SequenceEntryWithoutDay));
                }
            }

            result.AddRange(base.DataReasonable());
            return result;
        }

        /// <summary>
        /// Prüft ob alle Daten gültig sind. Diese Methode prüft keine Relationen zwischen Entitäten.
        /// </summary>
        /// <returns>Ein DataValidResult.IsValid ist true wenn alle Daten gültig sind. Andernfalls false.</returns>
        public override DataValidResult DataValid()
        {
            // Checks run in a fixed order (name, then PTZ, then base), and the first failure is
            // returned.
            var result = NameValid(Name);
            if (!result.IsValid)
            {
                // A failed name check with a null or empty message falls back to the not-unique
                // text formatted with the current Name. Otherwise the checker's own message is
                // kept.
                var isErrorOccurs = result.Message == null || result.Message.Equals(string.Empty);
                var validationText = string.Format(Resource1.AddEntityNameNotUniqueSequence, Name);
                var message = isErrorOccurs ? validationText : result.Message;
                return new DataValidResult(false, message);
            }

            result = this.PTZPriority.DataValid();
            if (!result.IsValid)
            {
                return result; 
            }

            return base.DataValid();
        }

        /// <summary>
        /// Übernimmt die originalen Daten aus dem Entity und wandelt sie in die formatierten Daten um.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // The base update runs first, so LayerHeavyweightEntity is read afterwards.
            base.UpdateViewModel(entityAgent, ignoreModified);

            // als Update den ViewModel nicht ändern
            IgnoreModified = true;
            IsActivated = LayerHeavyweightEntity.Enabled;
            Name = LayerHeavyweightEntity.Name;

            var entries = new List<SequenceTimeWrapper>();
            // Each TourTime may hold several TourDaysAndTime items. All of them are flattened into
            // one list of wrappers, each given OnEntriesChange.
            foreach (var tt in ((Tour)LayerHeavyweightEntity).TourTimes.Cast<TourTime>())
            {
                entries.AddRange(SequenceTimeWrapper.Convert(tt.TourDaysAndTime.Cast<TourDaysAndTime>().ToList(), OnEntriesChange));
            }

            Entries = new ObservableCollection<SequenceTimeWrapper>(entries);
            // The handler is attached to every new collection, so list additions and removals
            // count as page changes.
            Entries.CollectionChanged += (o, e) => OnEntriesChange();

            // The commands are created here rather than in the constructor, so they are null until
            // the first load.
            AddTime = new RelayCommand(obj => DoAdd(false));
            AddTimeRange = new RelayCommand(obj => DoAdd(true));
            Edit = new RelayCommand(obj => DoEdit());
            Delete = new RelayCommand(obj => DoDelete());

            // PTZ counts as enabled only when both stored values are positive. For example,
            // priority 3 with timeout 0 is disabled, and both fields are shown as 0.
            this.PTZPriority.PTZPriorityEnabled = ((Tour)LayerHeavyweightEntity).PTZPriority > 0 && ((Tour)LayerHeavyweightEntity).PTZPriorityTimeout > 0;
            this.PTZPriority.PTZPriority = this.PTZPriority.PTZPriorityEnabled ? ((Tour)LayerHeavyweightEntity).PTZPriority: 0;
            // The entity stores the timeout 1000 times larger than the value shown here. For
            // example, a stored 5000 is shown as 5.
            this.PTZPriority.PTZPriorityTimeout = this.PTZPriority.PTZPriorityEnabled ? ((Tour)LayerHeavyweightEntity).PTZPriorityTimeout / 1000 : 0;

            IgnoreModified = false;
        }

        /// <summary>
        /// Übernimmt die formatierten GUI-Daten in das Entity. 
        /// Durch den Entity-Relation-Bezug können nicht alle Daten direkt übernommen werden!
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Unlike UpdateViewModel, this method does not call the base method or set
            // IgnoreModified.
            LayerHeavyweightEntity.Enabled = IsActivated;
            LayerHeavyweightEntity.Name = Name;

            ((Tour)LayerHeavyweightEntity).TourTimes.Clear();
            // Existing tour times are cleared first, then each converted TourDaysAndTime gets its
            // own new TourTime. A loaded TourTime with two items is therefore saved back as two
            // TourTimes.
            foreach (var tDaysAndTime in SequenceTimeWrapper.Convert(Entries.ToList()))
            {
                var tournitem = new TourTime();
                tournitem.TourDaysAndTime.Add(tDaysAndTime);
                ((Tour)LayerHeavyweightEntity).TourTimes.Add(tournitem);
            }

            ((Tour)LayerHeavyweightEntity).PTZPriority = this.PTZPriority.PTZPriorityEnabled ? this.PTZPriority.PTZPriority : 0;
            ((Tour)LayerHeavyweightEntity).PTZPriorityTimeout = this.PTZPriority.PTZPriorityEnabled ? this.PTZPriority.PTZPriorityTimeout * 1000 : 0;
        }

        internal bool HasLoop()
        {
            // Delegates to the overload, which returns false while Entries is still null.
            return HasLoop(Entries);
        }

        /// <summary>
        /// True as soon as one wrapper has Repeat set to true, and the loop stops there. The layer
        /// warns when this is true for an active sequence whose actions have no pause.
        /// </summary>
        internal bool HasLoop(IEnumerable<SequenceTimeWrapper> timeWrappers)
        {
            if (timeWrappers == null)
            {
                return false;
            }

            var loop = false;
            foreach (var timeWrapper in timeWrappers)
            {
                // Only an explicit true counts as a loop.
                if (timeWrapper.Repeat == true)
                {
                    loop = true;
                    break;
                }
            }

            return loop;
        }

        /// <summary>
        /// Reports any PTZ value change as a page change with empty event arguments, the same way
        /// OnEntriesChange does.
        /// </summary>
        private void PTZPriorityValueChanged(PTZPriorityViewModel viewModel)
        {
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }
    }
}
