/*
 * Edits the holiday dates of a Calendar entity on a configuration page. UpdateViewModel loads
 * Calendar.Holidates into MultiCalendarViewModel, and UpdateEntity writes that view model's
 * SelectedDates back. The SelectedDates collection of this class holds only the dates inside the
 * range last passed to SetVisibleDateRange, while _allSelectedDates keeps the rest. CheckModified
 * compares a snapshot of the visible range against SelectedDates to decide whether to raise
 * Modified. Import reads a file the user picks, lets them tick entries in a second dialog, and
 * either replaces or extends the selected dates. IgnoreModified stays true during construction and
 * loading, so those changes raise no Modified event through ModifiedHandler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using Calendar = SolneDor.BusinessLogic.HeavyweightEntities.Calendar;
using Microsoft.Win32;

namespace SolneDor.ConfigurationUI
{
    public class CalendarConfigPageGeneralViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// Holds the selected dates across every range shown so far. After SetVisibleDateRange it
        /// also holds the dates of the new range as they were when that range was shown, which is
        /// the snapshot CheckModified compares against.
        /// </summary>
        private List<DateTime> _allSelectedDates = new List<System.DateTime>();
        /// <summary>
        /// True only while SetVisibleDateRange rebuilds SelectedDates, so CheckModified returns at
        /// once instead of comparing a collection that is still being filled.
        /// </summary>
        private bool _ignoreCheckModified;
        /// <summary>
        /// Both bounds start at MinValue, so before the first SetVisibleDateRange the "previous
        /// range" covers only DateTime.MinValue itself, and the first RemoveAll removes nothing
        /// else.
        /// </summary>
        private DateTime _previousFirstVisibleDate = DateTime.MinValue;
        private DateTime _previousLastVisibleDate = DateTime.MinValue;

        /// <summary>
        /// Casts LayerHeavyweightEntity explicitly, so reading it throws InvalidCastException when
        /// the page holds an entity of another type.
        /// </summary>
        public Calendar Calendar
        {
            get { return (Calendar)LayerHeavyweightEntity; }
        }

        public ObservableCollection<DateTime> SelectedDates { get; private set; }
        public ICommand ImportCommand { get; private set; }

        public MultiCalendarControlViewModel MultiCalendarViewModel { get; protected set; }

        public CalendarConfigPageGeneralViewModel()
        {
            // Held true while the child view model is wired up, so ModifiedHandler ignores
            // anything the child reports during setup.
            IgnoreModified = true;

            PageCaption = Resource1.Common_General;

            SelectedDates = new ObservableCollection<DateTime>();
            ImportCommand = new RelayCommand(Import);
            MultiCalendarViewModel = new MultiCalendarControlViewModel();
            // The calendar control gets the same command instance, so executing it from the
            // control also runs Import.
            MultiCalendarViewModel.ImportCommand = ImportCommand;
            MultiCalendarViewModel.OnModified = ModifiedHandler;

            IgnoreModified = false;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // Loading Holidates into the control reports through ModifiedHandler. Keeping
            // IgnoreModified true stops that load from marking the page modified.
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);
            MultiCalendarViewModel.SetDates(Calendar.Holidates);

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Saves from MultiCalendarViewModel, not from the SelectedDates collection of this
            // class, so a date must reach the control to be saved.
            Calendar.Holidates = MultiCalendarViewModel.SelectedDates;
        }

        public void CheckModified()
        {
            if (_ignoreCheckModified)
                return;

            // Once the layer is already modified, there is nothing more to report.
            if (ConfigLayerViewModel.IsModified)
                return;

            // the Lists have to be equal
            var previousDatesInView = _allSelectedDates.FindAll(date => date >= _previousFirstVisibleDate && date <= _previousLastVisibleDate);
            // The _previous bounds hold the range currently on screen. Both lists therefore cover
            // the same range: the snapshot taken when it was shown, and the dates selected in it
            // now.
            var currentDatesInView = new List<DateTime>();

            foreach (DateTime date in SelectedDates)
            {
                if (date >= _previousFirstVisibleDate && date <= _previousLastVisibleDate)
                    currentDatesInView.Add(date);
            }

            // Different counts mean a date was added or removed, so Modified is raised without
            // comparing items.
            if (previousDatesInView.Count != currentDatesInView.Count)
            {
                Modified(this, System.EventArgs.Empty);
                return;
            }

            // Equal counts still need the item check. A snapshot of {Jan 1, Jan 6} and a current
            // list of {Jan 1, Jan 7} both have 2 entries, but Jan 6 is missing, so Modified is
            // raised.
            foreach (var date in previousDatesInView)
            {
                if (!currentDatesInView.Contains(date))
                {
                    Modified(this, System.EventArgs.Empty);
                    return;
                }
            }
        }

        public void SetVisibleDateRange(DateTime firstVisibleDate, DateTime lastVisibleDate)
        {
            // Example: _allSelectedDates is {Jan 5, Feb 10}, the previous range is January, and
            // SelectedDates is {Jan 5, Jan 20}. Moving to February removes Jan 5, adds Jan 5 and
            // Jan 20 back, then fills SelectedDates with Feb 10 alone.
            _ignoreCheckModified = true;

            // save all selected dates, from all visible date ranges
            // remove previous visible date range
            _allSelectedDates.RemoveAll(date => date >= _previousFirstVisibleDate && date <= _previousLastVisibleDate);

            // SelectedDates is cleared before the new range is added, so its old entries are not
            // copied again on the next call.
            foreach (DateTime date in SelectedDates)
                _allSelectedDates.Add(date);
            SelectedDates.Clear();

            // set visible daterange. all selected dates of this date range are selected
            foreach (DateTime date in _allSelectedDates)
            {
                // Both bounds are inclusive, matching the filter in the RemoveAll above and the
                // filters in CheckModified.
                if (date >= firstVisibleDate && date <= lastVisibleDate)
                {
                    Console.WriteLine("Added " + date);
                    SelectedDates.Add(date);
                }
            }

            // Stored last, so the RemoveAll above used the range being left, and the next call
            // will remove this one.
            _previousFirstVisibleDate = firstVisibleDate;
            _previousLastVisibleDate = lastVisibleDate;

            _ignoreCheckModified = false;
        }

        public void SetSelectedDates(IEnumerable<DateTime> dates)
        {
            // Replaces the dates in both collections and raises Modified directly, without the
            // IgnoreModified check that ModifiedHandler applies.
            SelectedDates.ClearAndAddRange(dates);
            MultiCalendarViewModel.SetDates(dates);
            Modified(this, System.EventArgs.Empty);
        }

        public void AddSelectedDates(IEnumerable<DateTime> dates)
        {
            // Appends to both collections and raises Modified unconditionally, like
            // SetSelectedDates.
            SelectedDates.AddRange(dates);
            MultiCalendarViewModel.AddDates(dates);

            Modified(this, System.EventArgs.Empty);
        }


        /// <summary>
        /// Imports holiday entries from a file into the currently selected dates
        /// </summary>
        private void Import(object state)
        {
            // select file
            OpenFileDialog dialog = new OpenFileDialog();

            bool? result;

            // search for client directory containing the import files
            String installationDirectory = EnvironmentUtils.GetInstallationDirectory();
            // The dialog starts in the Client64 calendar folder if it exists, otherwise in the
            // Client one. With no installation directory, or neither folder present, no initial
            // directory is set.
            if (installationDirectory != null && !installationDirectory.Equals(String.Empty))
            {
                String directory64 = FileUtils.CombinePath(installationDirectory, "Client64", "calendar");
                String directory = FileUtils.CombinePath(installationDirectory, "Client", "calendar");

                if (Directory.Exists(directory64))
                    dialog.InitialDirectory = directory64;
                else if (Directory.Exists(directory))
                    dialog.InitialDirectory = directory;
            }
            result = dialog.ShowDialog(Window.GetWindow(this));
            // ShowDialog returns a nullable bool, and only an explicit true continues, so cancel
            // or null ends the import.
            if (result.HasValue && result.Value)
            {
                CalendarImport import = new CalendarImport();

                // get possible data
                List<string> possibleData = import.Parse(dialog.FileName);
                // Parse yields the entries the file offers. If there are none, an error is shown
                // and the dates stay unchanged.
                if (possibleData.Count == 0)
                {
                    VmsDialogs.ShowError(Resource1.Calendar_ImportError, Resource1.Calendar_NoSchemeDesc);
                    return;
                }

                // show import dialog
                CalendarImportViewModel viewModel = new CalendarImportViewModel();
                viewModel.SetElements(possibleData);

                CalendarImportView calendarView = new CalendarImportView();
                calendarView.DataContext = viewModel;

                result = calendarView.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    // import checked keywords from file
                    List<string> checkedData = new List<string>(viewModel.GetCheckedElements());
                    // The file is read a second time, now taking only the entries the user ticked.
                    List<DateTime> importedData = import.Import(dialog.FileName, checkedData);

                    // ReplaceExistingEntries decides whether the imported dates replace the
                    // current selection or are added to it.
                    if (viewModel.ReplaceExistingEntries)
                    {
                        SetSelectedDates(importedData);
                        MultiCalendarViewModel.SetDates(importedData);
                    }
                    else
                    {
                        AddSelectedDates(importedData);
                        MultiCalendarViewModel.AddDates(importedData);
                    }
                }
            }
        }
        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register("DisplayMode", typeof (CalendarMode), typeof (CalendarConfigPageGeneralViewModel));

        private void ModifiedHandler()
        {
            // Called by MultiCalendarViewModel through OnModified, and suppressed while
            // IgnoreModified is true during construction or UpdateViewModel.
            if (!IgnoreModified)
                Modified(this, new System.EventArgs());
        }
    }
}
