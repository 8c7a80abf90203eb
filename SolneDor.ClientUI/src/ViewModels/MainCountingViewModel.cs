/*
 * Hosts three counting view models created for one installation and lets them talk to each other
 * through delegate hooks set in the constructor, so the children never reference each other
 * directly. The shared SelectedTabIndex dependency property switches tabs: index 1 follows a
 * rebuild of the complex canvas copy, index 2 follows a complex or multi-query run, and index 0
 * follows creating a query, scenario or template. Rebuilding the canvas and setting tab 1 arms the
 * _isLoaded flag. The next layout pass of the canvas copy then centres the delete area and clears
 * the flag. Saving a query opens a chooser dialog and copies the query's settings into a new
 * scenario or template dialog, using GetTimeRange to turn its start and end dates into a period
 * unit and an index.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Counting;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;

namespace SolneDor.ClientUI.ViewModels
{
    public class MainCountingViewModel : DependencyObject
    {
        /// <summary>
        /// Passed to each child view model and used to look up the installation's entity agent when
        /// parsing multi-query templates.
        /// </summary>
        private readonly Guid _installationID;

        /// <summary>
        /// Set only when the tab index changes to 1, and cleared by CanvasCopy_LayoutUpdated once
        /// the delete area is centred, so the layout handler does its work once per switch to tab
        /// 1.
        /// </summary>
        private bool _isLoaded = false;

        public CountingWindowViewModel CountingWindow
        {
            get;
            protected set;
        }

        public CountingWindowEntryViewModel CountingWindowEntry
        {
            get;
            protected set;
        }

        public ComplexScenarioTabViewModel ComplexScenarioTab
        {
            get;
            protected set;
        }

        /// <summary>
        /// Defaults to 0. The change callback runs only when the value actually changes, so setting
        /// 1 while already on tab 1 does not re-arm _isLoaded.
        /// </summary>
        public static readonly DependencyProperty SelectedTabIndexProperty = DependencyProperty.Register("SelectedTabIndex", typeof(int), typeof(MainCountingViewModel), new UIPropertyMetadata(0, OnSelectedTabChanged));
        public int SelectedTabIndex
        {
            get { return (int)GetValue(SelectedTabIndexProperty); }
            set { SetValue(SelectedTabIndexProperty, value); }
        }

        /// <summary>
        /// Leaving tab 1 does not clear the flag; only the layout handler clears it.
        /// </summary>
        private static void OnSelectedTabChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            MainCountingViewModel viewModel = source as MainCountingViewModel;
            if (viewModel != null && viewModel.SelectedTabIndex == 1)
            {
                viewModel._isLoaded = true;
            }
        }

        public MainCountingViewModel(Guid installationID)
        {
            _installationID = installationID;
            this.CountingWindowEntry = new CountingWindowEntryViewModel(_installationID);
            this.CountingWindow = new CountingWindowViewModel(_installationID);
            ComplexScenarioTab = new ComplexScenarioTabViewModel(_installationID);

            // Rebuilds the complex canvas copy from the given elements while keeping its
            // delete-area image; a null collection is ignored.
            CountingWindowEntry.ChooseScenarioViewModel.UpdateComplexCanvas = delegate (Collection<UIElement> canvas)
            {
                if (canvas != null)
                {                    
                    Image deleteArea = null;
                    // If more than one Image is named DeleteAreaBorder, the last one found is
                    // kept.
                    foreach (var child in ComplexScenarioTab.DropViewModel.CanvasCopy.Children)
                    {
                        if (child.GetType() == typeof(Image))
                        {
                            Image img = (child as Image);
                            if (img != null && img.Name == "DeleteAreaBorder")
                            {
                                deleteArea = img;
                            }
                        }
                    }
                    // Without a delete-area image the canvas is left untouched and the tab does
                    // not change.
                    if (deleteArea != null)
                    {
                        // Clear Canvas beside copy area
                        ComplexScenarioTab.DropViewModel.CanvasCopy.Children.RemoveRange(0, ComplexScenarioTab.DropViewModel.CanvasCopy.Children.Count);
                        // Added back first so it sits at index 0, and the WPF Canvas draws the
                        // later elements over it.
                        ComplexScenarioTab.DropViewModel.CanvasCopy.Children.Add(deleteArea);

                        foreach (var child in canvas)
                        {
                            ComplexScenarioTab.DropViewModel.CanvasCopy.Children.Add(child);   
                            if (child is Image img)
                            {
                                // Update image height, to set label to right position
                                if (img.Name.Contains("MathOp"))
                                {
                                    img.Height = 64;
                                }

                                // An image whose data context is a DragScenarioViewModel with a
                                // label gets that label added as a separate canvas child right
                                // after the image.
                                DragScenarioViewModel viewModel = img.DataContext as DragScenarioViewModel;
                                if (viewModel != null && viewModel.Label != null)
                                {
                                    ComplexScenarioTab.DropViewModel.CanvasCopy.Children.Add(viewModel.Label);
                                }
                            }
                        }

                        // Setting tab 1 arms _isLoaded before the handler is attached, so the next
                        // layout pass centres the delete area.
                        SelectedTabIndex = 1;
                        // Register update events to change position and calc border after image changed her position.
                        ComplexScenarioTab.DropViewModel.CanvasCopy.LayoutUpdated += CanvasCopy_LayoutUpdated;
                    }
                }

            };
            // Lets the new-query view model select a tab by index.
            CountingWindow.NewQueryVm.ChangeView = delegate (int tab)
            {
                SelectedTabIndex = tab;
            };

            CountingWindowEntry.ChooseScenarioViewModel.UpdateExistingScenario = delegate(Collection<NewScenarioViewModel> data)
            {
                UpdateExistingScenarioViewModel(data);
            };

            CountingWindowEntry.CreateViewFromTemplate = delegate (NewScenarioViewModel data)
            {
                CreateQueryFromTemplate(data);
            };

            // An empty first collection is ignored; otherwise tab 2 is shown and the data and name
            // go to the new-query view model.
            ComplexScenarioTab.CreateViewFromComplex = delegate (Tuple<Collection<long>, Collection<long>, Collection<DateTime>, Collection<DateTime>, List<int>, Collection<string>> data, string name)
            {
                if (data.Item1.Count != 0)
                {
                    SelectedTabIndex = 2;
                    this.CountingWindow.NewQueryVm.SetComplexScenario(data, name);
                }
            };

            // Shows the chooser modally; if the user aborts nothing happens, otherwise the
            // Template choice decides between a template and a scenario built from the query.
            this.CountingWindow.DelegateSaveTemplate = delegate (NewQueryViewModel data)
            {
                var dialog = new SolneDor.Controls.Counting.Dialogs.ChooseTemplateScenario();
                var dialogViewModel = new SolneDor.Controls.ChooseTemplateScenarioViewModel();
                dialog.DataContext = dialogViewModel;
                SolneDor.Controls.VmsDialogs.ShowDialog(dialog);
                if (!dialogViewModel.Abort)
                {
                    if (dialogViewModel.Template)
                    {
                        CreateTemplate(data);
                    }
                    else
                    {
                        CreateScenario(data);
                    }
                }
            };
        }

        /// <summary>
        /// Runs on every layout pass of the canvas copy but works only while _isLoaded is set. It
        /// picks the last Image child by type, not by name, and pins every image's Width to its
        /// ActualWidth. It then centres the picked image: for example, a canvas of 800x600 and an
        /// image of 200x100 give left 300 and top 250.
        /// </summary>
        private void CanvasCopy_LayoutUpdated(object sender, EventArgs e)
        {
            if (_isLoaded)
            {
                Image deleteArea = null;
                foreach (var child in ComplexScenarioTab.DropViewModel.CanvasCopy.Children)
                {
                    if (child.GetType() == typeof(Image))
                    {
                        deleteArea = (child as Image);

                        if (deleteArea != null)
                        {
                            deleteArea.Width = deleteArea.ActualWidth;
                        }
                    }
                }
                if (deleteArea != null)
                {
                    Canvas.SetLeft(deleteArea, (ComplexScenarioTab.DropViewModel.CanvasCopy.ActualWidth / 2 - (deleteArea.ActualWidth / 2)));
                    Canvas.SetTop(deleteArea, (ComplexScenarioTab.DropViewModel.CanvasCopy.ActualHeight / 2 - (deleteArea.ActualHeight / 2)));

                    DragScenarioViewModel viewModel;
                    if ((viewModel = deleteArea.DataContext as DragScenarioViewModel) != null)
                    {
                        // Forces layout so SetNewPosition sees the new Canvas position. The flag
                        // is cleared only when a DragScenarioViewModel is found, so otherwise the
                        // centring repeats on the next pass.
                        ComplexScenarioTab.DropViewModel.CanvasCopy.UpdateLayout();
                        viewModel.SetNewPosition(deleteArea);
                        _isLoaded = false;
                    }
                }
            }
        }

        private void UpdateExistingScenarioViewModel(Collection<NewScenarioViewModel> data)
        {
            ComplexScenarioTab.ExistingScenario.UpdateScenarios(data);
        }

        /// <summary>
        /// Resets the new-query button, then takes one of two paths by template type. A multi-query
        /// template is parsed into canvas elements, turned by FireDirect into the tuple that
        /// CreateViewFromComplex expects, and shown on tab 2. A null parse result shows nothing. A
        /// single-query template fills the new-query parameters and runs NewQuery(false).
        /// </summary>
        private void CreateQueryFromTemplate(NewScenarioViewModel data)
        {
            CountingWindow.NewQueryVm.NewQueryButton = true;
            CountingWindow.NewQueryVm.ButtonName = SolneDor.TextResources.Resource1.NewQueryViewModel_NewQueryButton;
            if (data.IsMultipleQueryTemplate)
            {
                Canvas canvas = new Canvas();
                var list = ComplexScenarioManager.ParseScenarioToComplex(data, InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent);

                if (list != null)
                {
                    foreach (var child in list)
                    {
                        canvas.Children.Add(child);
                    }
                    this.ComplexScenarioTab.CreateViewFromComplex(ComplexScenarioManager.FireDirect(canvas), data.ScenarioName);
                    SelectedTabIndex = 2;
                }
            }
            else
            {
                this.CountingWindow.NewQueryVm.SetTemplateParameters(data);
            }
            // Multiple-query templates skip NewQuery, so Ok keeps them on tab 2 and
            // the method never recurses for them.
            var result = SolneDor.Base.VmsDialogResult.Ok;
            // Avoid that loop is always executed
            if (!data.IsMultipleQueryTemplate)
            {
                // The dialog result decides what comes next: Unknown goes back to tab 2, No
                // restarts the template flow, and other results go to tab 0.
                result = this.CountingWindow.NewQueryVm.NewQuery(false);
            }
            if (result != SolneDor.Base.VmsDialogResult.Unknown)
            {
                if (!data.IsMultipleQueryTemplate)
                    SelectedTabIndex = 0;
                if (result == SolneDor.Base.VmsDialogResult.No)
                {
                    // Calls itself again with the same template, so each No answer opens the
                    // new-query step again.
                    this.CreateQueryFromTemplate(data);
                }
            }
            else
            {
                SelectedTabIndex = 2;
                // Marks the query as unmodified after returning to tab 2.
                CountingWindow.NewQueryVm.NewQueryModified = false;
            }
        }

        /// <summary>
        /// Builds a scenario dialog from the query's settings. The channel and rule are matched by
        /// ID against the new view model's own lists, and the math sign is matched by its index in
        /// MathSigns.
        /// </summary>
        private void CreateScenario(NewQueryViewModel data)
        {
            SelectedTabIndex = 0;
            NewScenario newScenario = new NewScenario();
            CountingWindowEntry.ChooseScenarioViewModel.Scenario = newScenario;
            NewScenarioViewModel viewModel = new NewScenarioViewModel(_installationID)
            {
                AverageIsChecked = data.AverageIsChecked,
                StartTime = data.StartDate,
                EndTime = data.EndDate,
                MathNumber = data.MathSignCount,
                MathSignCountBetween = data.MathSignCountBetween,
                ScenarioName = data.QueryName,
            };
            viewModel.SelectedChannel = viewModel.Channels.Find(r => r.ID == data.SelectedChannel.ID);
            viewModel.SelectedIntervall = data.PeriodTime;
            viewModel.SelectedRule = viewModel.Rules.Find(r => r.UniqueID == data.SelectedRule.UniqueID);
            viewModel.SelectedMathSign = viewModel.MathSigns.IndexOf(data.SelectedMathSign);

            // The period unit and index come from the dates rather than from the query's own
            // period fields.
            var timeRange = GetTimeRange(viewModel.StartTime, viewModel.EndTime);
            viewModel.SelectedPeriod = (int)timeRange.Item1;
            viewModel.SelectedNumberIndex = timeRange.Item2;
            newScenario.DataContext = viewModel;
            // Expert mode is flagged when the math sign index is not 0 or averaging is checked.
            if (viewModel.SelectedMathSign != 0 || viewModel.AverageIsChecked)
            {
                viewModel.ExpertModeModified = true;
            }
            // Maybe add new scenario to display
            viewModel.SetChooseScenarioViewModel(CountingWindowEntry.ChooseScenarioViewModel);

            // Shown only after the data context and the choose-scenario view model are set.
            SolneDor.Controls.VmsDialogs.ShowDialog(newScenario);
        }

        /// <summary>
        /// Works like CreateScenario but copies no channel or rule, and it sets the data context
        /// before filling in the fields.
        /// </summary>
        private void CreateTemplate(NewQueryViewModel data)
        {
            SelectedTabIndex = 0;
            NewTemplate newTemplate = new NewTemplate();
            CountingWindowEntry.ChooseTemplateViewModel.Template = newTemplate;
            NewScenarioViewModel viewModel = new NewScenarioViewModel(_installationID);
            newTemplate.DataContext = viewModel;
            viewModel.AverageIsChecked = data.AverageIsChecked;
            viewModel.StartTime = data.StartDate;
            viewModel.EndTime = data.EndDate;
            viewModel.MathNumber = data.MathSignCount;
            viewModel.MathSignCountBetween = data.MathSignCountBetween;
            viewModel.ScenarioName = data.QueryName;

            viewModel.SelectedIntervall = data.PeriodTime;
            viewModel.SelectedMathSign = viewModel.MathSigns.IndexOf(data.SelectedMathSign);

            var timeRange = GetTimeRange(viewModel.StartTime, viewModel.EndTime);
            viewModel.SelectedPeriod = (int)timeRange.Item1;
            viewModel.SelectedNumberIndex = timeRange.Item2;
            if (viewModel.SelectedMathSign != 0 || viewModel.AverageIsChecked)
            {
                viewModel.ExpertModeModified = true;
            }

            // Maybe add new template to display
            viewModel.SetChooseTemplateViewModel(CountingWindowEntry.ChooseTemplateViewModel);

            SolneDor.Controls.VmsDialogs.ShowDialog(newTemplate);
        }

        /// <summary>
        /// Picks the coarsest unit that fits the span and returns that unit with a count minus one.
        /// </summary>
        private Tuple<NewScenarioViewModel.PeriodTypes, int> GetTimeRange(DateTime start, DateTime end)
        {
            TimeSpan range = end - start;
            // Calendar-day and calendar-month differences ignore the time of day, while range
            // keeps it.
            int dayDiff = (end.Date - start.Date).Days;
            int monthDiff = ((end.Year - start.Year) * 12) + end.Month - start.Month;
            // calc day diff
            double WeekDif;
            if (dayDiff >= 0)
            {
                WeekDif = (dayDiff / 7.0);
            }
            else
            {
                WeekDif = (-dayDiff / 7.0);
            }
            // Keeps only the days left over after whole weeks: for 13 days, 13/7 = 1.857, and
            // 0.857 × 7 rounds to 6.
            WeekDif = Math.Round((WeekDif - (int)WeekDif) * 7);
            int WeekDifInt = (int)WeekDif;
            NewScenarioViewModel.PeriodTypes selected;
            int start_value;
            // calc rest of month

            if (monthDiff != 0)
            {
                selected = NewScenarioViewModel.PeriodTypes.MONTHS;
                // Months: Jan 10 to Mar 20 gives monthDiff 2 and range.Days 69, so 69/30 = 2 is
                // not 3. The end day 20 is over 15, so the index is 2.
                if (range.Days / 30 == monthDiff + 1)
                    start_value = (range.Days / 30) - 1;
                else if (end.Day <= 15)
                    start_value = (range.Days / 30) - 1;
                else
                    start_value = range.Days / 30;
            }
            else if (dayDiff / 7 >= 1 && dayDiff / 7 <= 4 && (WeekDifInt == 0 || WeekDifInt == 1 || WeekDifInt == 6))
            {
                // Weeks need 7 to 34 days in the same month and a leftover of 0, 1 or 6 days: Jan
                // 1 to Jan 15 gives 14 days, so the index is 2 − 1 = 1.
                selected = NewScenarioViewModel.PeriodTypes.WEEKS;
                start_value = range.Days / 7 - 1;
            }
            // calc rest of days
            else if (end.Day - start.Day > 0)
            {
                // Days: Jan 1 to Jan 4 gives range.Days 3, so the index is 2.
                selected = NewScenarioViewModel.PeriodTypes.DAYS;
                start_value = range.Days - 1;
            }
            // calc rest of hours
            else if (end.Hour - start.Hour > 0)
            {
                // Hours on the same day: 08:00 to 12:00 gives range.Hours 4, so the index is 3.
                selected = NewScenarioViewModel.PeriodTypes.HOURS;
                start_value = range.Hours - 1;
            }
            else
            {
                // Minutes fallback: 08:00 to 08:30 gives range.Minutes 30, so the index is 29.
                selected = NewScenarioViewModel.PeriodTypes.MINUTES;
                start_value = range.Minutes - 1;
            }
            return new Tuple<NewScenarioViewModel.PeriodTypes, int>(selected, start_value);
        }
    }
}
