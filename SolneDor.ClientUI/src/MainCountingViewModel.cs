/*
 * Holds the counting window's three tab view models (entry, query window, complex scenario), all
 * created for one installation ID, and wires their delegate hooks back to itself so each tab can
 * move the user to another one. SelectedTabIndex picks the visible tab: 0 is where scenarios and
 * templates are created, 1 is the complex-scenario canvas and 2 is the query view. Moving to tab 1
 * sets a flag that the canvas LayoutUpdated handler uses once to centre the last image. Saving a
 * query as a scenario or template fills a NewScenarioViewModel from the query, and GetTimeRange
 * turns the query's start and end into a period type and a zero-based count.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.DataAccess;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Counting;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// ViewModel for the main counting window that manages the CountingWindow, CountingWindowEntry and ComplexScenarioTab.
    /// </summary>
    public class MainCountingViewModel : DependencyObject
    {
        /// <summary>
        /// Defaults to tab 0; every change goes through OnSelectedTabChanged, which arms the
        /// one-shot canvas centring when tab 1 is chosen.
        /// </summary>
        public static readonly DependencyProperty SelectedTabIndexProperty = DependencyProperty.Register("SelectedTabIndex", typeof(int), typeof(MainCountingViewModel), new UIPropertyMetadata(0, new PropertyChangedCallback(OnSelectedTabChanged)));
        private readonly Guid installationID;

        /// <summary>
        /// Set when tab 1 is selected and cleared by CanvasCopy_LayoutUpdated once an image has
        /// been centred and repositioned, so the centring runs after only one selection of tab 1.
        /// </summary>
        private bool isLoaded;

        public CountingWindowViewModel CountingWindow { get; protected set; }

        public CountingWindowEntryViewModel CountingWindowEntry { get; protected set; }

        public ComplexScenarioTabViewModel ComplexScenarioTab { get; protected set; }

        public int SelectedTabIndex
        {
            get => (int)GetValue(SelectedTabIndexProperty);
            set => SetValue(SelectedTabIndexProperty, value);
        }

        /// <summary>
        /// A dependency property callback runs only when the value actually changes, so assigning 1
        /// while tab 1 is already selected does not set isLoaded again.
        /// </summary>
        private static void OnSelectedTabChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is MainCountingViewModel vm && vm.SelectedTabIndex == 1)
            {
                vm.isLoaded = true;
            }
        }

        public MainCountingViewModel(Guid installationID)
        {
            this.installationID = installationID;
            this.CountingWindowEntry = new CountingWindowEntryViewModel(this.installationID);
            this.CountingWindow = new CountingWindowViewModel(this.installationID);
            ComplexScenarioTab = new ComplexScenarioTabViewModel(this.installationID);

            // Rebuilds the complex-scenario canvas from the given elements, but only if the canvas
            // already holds an Image named DeleteAreaBorder; that image is kept and every other
            // child is discarded.
            this.CountingWindowEntry.ChooseScenarioViewModel.UpdateComplexCanvas = (Collection<UIElement> canvas) =>
            {
                if (canvas != null)
                {
                    Image image = null;
                    // If several images carry that name, the last one found is the one kept.
                    foreach (var child in ComplexScenarioTab.DropViewModel.CanvasCopy.Children)
                    {
                        if (child.GetType() == typeof(Image))
                        {
                            if (child is Image img && img.Name == "DeleteAreaBorder")
                            {
                                image = img;
                            }
                        }
                    }
                    if (image != null)
                    {
                        // The border image is added back first, so the items added after it draw
                        // above it.
                        ComplexScenarioTab.DropViewModel.CanvasCopy.Children.RemoveRange(0, ComplexScenarioTab.DropViewModel.CanvasCopy.Children.Count);
                        ComplexScenarioTab.DropViewModel.CanvasCopy.Children.Add(image);
                        foreach (var item in canvas)
                        {
                            ComplexScenarioTab.DropViewModel.CanvasCopy.Children.Add(item);
                            if (item is Image item_img)
                            {
                                // Any image whose name contains MathOp is given a fixed height of
                                // 64.
                                if (item_img.Name.Contains("MathOp"))
                                {
                                    item_img.Height = 64;
                                }
                                // An image's label is added right after the image itself, so each
                                // pair stays next to each other in the child order.
                                if (item_img.DataContext is DragScenarioViewModel scen_drag_vm)
                                {
                                    if (scen_drag_vm.Label != null)
                                    {
                                        ComplexScenarioTab.DropViewModel.CanvasCopy.Children.Add(scen_drag_vm.Label);
                                    }
                                }
                            }
                        }
                        // Switching to tab 1 arms isLoaded, and the LayoutUpdated subscription
                        // below then centres an image on the next layout pass.
                        SelectedTabIndex = 1;
                        ComplexScenarioTab.DropViewModel.CanvasCopy.LayoutUpdated += this.CanvasCopy_LayoutUpdated;
                    }
                }
            };

            this.CountingWindow.NewQueryVm.ChangeView = (int tab) => SelectedTabIndex = tab;
            this.CountingWindowEntry.ChooseScenarioViewModel.UpdateExistingScenario = (Collection<NewScenarioViewModel> data) => UpdateExistingScenarioViewModel(data);
            this.CountingWindowEntry.CreateViewFromTemplate = (NewScenarioViewModel data) => CreateQueryFromTemplate(data);
            // A tuple whose first collection is empty is ignored: the tab does not change and the
            // query view model is not called.
            ComplexScenarioTab.CreateViewFromComplex = (Tuple<Collection<long>, Collection<long>, Collection<DateTime>, Collection<DateTime>, List<int>, Collection<string>> data, string name) =>
            {
                if (data.Item1.Count != 0)
                {
                    SelectedTabIndex = 2;
                    this.CountingWindow.NewQueryVm.SetComplexScenario(data, name);
                }
            };
            // Asks whether the query should be saved as a template or as a scenario; an aborted
            // dialog saves nothing.
            this.CountingWindow.DelegateSaveTemplate = (NewQueryViewModel data) =>
            {
                ChooseTemplateScenario chooseTemplateScenario = new ChooseTemplateScenario();
                DialogViewModel.ChooseTemplateScenarioViewModel chooseTemplateScenarioViewModel = new DialogViewModel.ChooseTemplateScenarioViewModel();
                chooseTemplateScenario.DataContext = chooseTemplateScenarioViewModel;
                VmsDialogs.ShowDialog(chooseTemplateScenario);
                if (!chooseTemplateScenarioViewModel.Abort)
                {
                    if (chooseTemplateScenarioViewModel.Template)
                    {
                        this.CreateTemplate(data);
                    }
                    else
                    {
                        this.CreateScenario(data);
                    }
                }
            };
        }

        /// <summary>
        /// Does nothing unless isLoaded is set. Each Image child has its Width fixed to its current
        /// ActualWidth, and only the last Image child is centred.
        /// </summary>
        private void CanvasCopy_LayoutUpdated(object sender, EventArgs e)
        {
            if (isLoaded)
            {
                Image image = null;
                foreach (var child in ComplexScenarioTab.DropViewModel.CanvasCopy.Children)
                {
                    if (child.GetType() == typeof(Image))
                    {
                        image = child as Image;
                        if (image != null)
                        {
                            image.Width = image.ActualWidth;
                        }
                    }
                }
                if (image != null)
                {
                    // Centring uses half the canvas size minus half the image size; on an 800 by
                    // 600 canvas a 100 by 50 image gets Left 350 and Top 275.
                    Canvas.SetLeft(image, ComplexScenarioTab.DropViewModel.CanvasCopy.ActualWidth / 2 - image.ActualWidth / 2);
                    Canvas.SetTop(image, ComplexScenarioTab.DropViewModel.CanvasCopy.ActualHeight / 2 - image.ActualHeight / 2);
                    if (image.DataContext as DragScenarioViewModel is DragScenarioViewModel model)
                    {
                        // A forced layout pass applies the new Left and Top to the image before it
                        // is handed to SetNewPosition.
                        ComplexScenarioTab.DropViewModel.CanvasCopy.UpdateLayout();
                        model.SetNewPosition(image);
                        // Only an image backed by a DragScenarioViewModel clears the flag;
                        // otherwise centring runs again on the next layout pass.
                        isLoaded = false;
                    }
                }
            }
        }

        private void UpdateExistingScenarioViewModel(Collection<NewScenarioViewModel> data)
        {
            ComplexScenarioTab.ExistingScenario.UpdateScenarios(data);
        }

        /// <summary>
        /// Opens a template as a query. A multiple-query template is parsed into canvas elements
        /// and sent through CreateViewFromComplex to tab 2. A single template fills the query
        /// parameters and runs the query dialog.
        /// </summary>
        private void CreateQueryFromTemplate(NewScenarioViewModel data)
        {
            this.CountingWindow.NewQueryVm.NewQueryButton = true;
            this.CountingWindow.NewQueryVm.ButtonName = Resource1.NewQueryViewModel_NewQueryButton;
            if (data.IsMultipleQueryTemplate)
            {
                var tempCanvas = new Canvas();
                var theCollection = ComplexScenarioManager.ParseScenarioToComplex(data, InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent);
                // If parsing returns null, nothing is shown and the tab stays as it was.
                if (theCollection != null)
                {
                    foreach (var item in theCollection)
                    {
                        tempCanvas.Children.Add(item);
                    }
                    ComplexScenarioTab.CreateViewFromComplex(ComplexScenarioManager.FireDirect(tempCanvas), data.ScenarioName);
                    SelectedTabIndex = 2;
                }
            }
            else
            {
                this.CountingWindow.NewQueryVm.SetTemplateParameters(data);
            }

            // A multiple-query template never opens the dialog, so its result stays Ok and the
            // cancel branch cannot apply to it.
            VmsDialogResult queryResult = VmsDialogResult.Ok;
            if (!data.IsMultipleQueryTemplate)
            {
                queryResult = this.CountingWindow.NewQueryVm.NewQuery(false);
            }

            if (queryResult != VmsDialogResult.Cancel)
            {
                // A multiple-query template stays on the query tab that shows it.
                if (!data.IsMultipleQueryTemplate)
                {
                    SelectedTabIndex = 0;
                }
                if (queryResult == VmsDialogResult.SaveScenario)
                {
                    // Choosing SaveScenario runs this whole flow again for the same template.
                    this.CreateQueryFromTemplate(data);
                }
            }
            else
            {
                // After a cancel the user is left on the query tab, and the query is marked as not
                // modified.
                SelectedTabIndex = 2;
                this.CountingWindow.NewQueryVm.NewQueryModified = false;
            }
        }

        /// <summary>
        /// Copies the query's settings into a new scenario view model and shows the scenario dialog
        /// modally. The new window is first registered with the scenario chooser.
        /// </summary>
        private void CreateScenario(NewQueryViewModel data)
        {
            SelectedTabIndex = 0;
            NewScenario newScenario = new NewScenario();
            this.CountingWindowEntry.ChooseScenarioViewModel.Scenario = newScenario;
            NewScenarioViewModel vm = new NewScenarioViewModel(installationID);
            vm.AverageIsChecked = data.AverageIsChecked;
            vm.StartTime = data.StartDate;
            vm.EndTime = data.EndDate;
            vm.MathNumber = data.MathSignCount;
            vm.MathSignCountBetween = data.MathSignCountBetween;
            vm.ScenarioName = data.QueryName;
            // Channel and rule are matched by ID against the view model's own lists; List.Find
            // yields null when there is no match.
            vm.SelectedChannel = vm.Channels.Find((r) => r.ID == data.SelectedChannel.ID);
            vm.SelectedIntervall = data.PeriodTime;
            vm.SelectedRule = vm.Rules.Find((VideoAnalysisRule r) => r.UniqueID == data.SelectedRule.UniqueID);
            // IndexOf gives -1 when the sign is not in the list.
            vm.SelectedMathSign = vm.MathSigns.IndexOf(data.SelectedMathSign);
            var range = this.GetTimeRange(vm.StartTime, vm.EndTime);
            vm.SelectedPeriod = (int)range.Item1;
            vm.SelectedNumberIndex = range.Item2;
            newScenario.DataContext = vm;
            // Any sign index other than 0, including -1, or a checked average marks the scenario
            // as an expert-mode one.
            if (vm.SelectedMathSign != 0 || vm.AverageIsChecked)
            {
                vm.ExpertModeModified = true;
            }
            vm.SetChooseScenarioViewModel(this.CountingWindowEntry.ChooseScenarioViewModel);

            // Show scenario creation window
            VmsDialogs.ShowDialog(newScenario);
        }

        /// <summary>
        /// Same as CreateScenario, except that channel and rule are not copied and the data context
        /// is set before the properties are filled.
        /// </summary>
        private void CreateTemplate(NewQueryViewModel data)
        {
            SelectedTabIndex = 0;
            NewTemplate newTemplate = new NewTemplate();
            this.CountingWindowEntry.ChooseTemplateViewModel.Template = newTemplate;
            NewScenarioViewModel vm = new NewScenarioViewModel(installationID);
            newTemplate.DataContext = vm;
            vm.AverageIsChecked = data.AverageIsChecked;
            vm.StartTime = data.StartDate;
            vm.EndTime = data.EndDate;
            vm.MathNumber = data.MathSignCount;
            vm.MathSignCountBetween = data.MathSignCountBetween;
            vm.ScenarioName = data.QueryName;
            vm.SelectedIntervall = data.PeriodTime;
            vm.SelectedMathSign = vm.MathSigns.IndexOf(data.SelectedMathSign);
            var range = this.GetTimeRange(vm.StartTime, vm.EndTime);
            vm.SelectedPeriod = (int)range.Item1;
            vm.SelectedNumberIndex = range.Item2;
            if (vm.SelectedMathSign != 0 || vm.AverageIsChecked)
            {
                vm.ExpertModeModified = true;
            }
            vm.SetChooseTemplateViewModel(this.CountingWindowEntry.ChooseTemplateViewModel);

            // Show template creation window
            VmsDialogs.ShowDialog(newTemplate);
        }

        /// <summary>
        /// Picks the coarsest unit that fits the span, testing month, week, day, hour and minute in
        /// that order, and returns the count minus one.
        /// </summary>
        private Tuple<NewScenarioViewModel.PeriodTypes, int> GetTimeRange(DateTime start, DateTime end)
        {
            TimeSpan endTime = end - start;
            NewScenarioViewModel.PeriodTypes type;
            int number;
            double divWeek;
            int dayDiff = (end.Date - start.Date).Days;
            // Counts calendar months between the two dates, ignoring days; for example, January 31
            // to February 1 gives 1.
            int monthDiff = ((end.Year - start.Year) * 12) + end.Month - start.Month;

            // Calculate the week difference
            if (dayDiff >= 0)
            {
                divWeek = (dayDiff / 7d);
            }
            else
            {
                divWeek = (-dayDiff / 7d);
            }
            // This leaves the days beyond whole weeks, using the absolute day difference; for
            // example, 13 days gives 1.857 weeks, and 0.857 × 7 rounds to 6.
            divWeek = Math.Round((divWeek - (int)divWeek) * 7);
            int divDayOfWeek = (int)divWeek;

            // Set type and number for range object
            if (monthDiff != 0)
            {
                // For example, January 1 to March 20 in a non-leap year: monthDiff 2 and 78 days,
                // so 78 / 30 = 2. That is not 3, and day 20 is over 15, so the number is 2.
                type = NewScenarioViewModel.PeriodTypes.Month;
                if (endTime.Days / 30 == (monthDiff + 1))
                {
                    number = (endTime.Days / 30) - 1;
                }
                else if (end.Day <= 15)
                {
                    number = (endTime.Days / 30) - 1;
                }
                else
                {
                    number = (endTime.Days / 30);
                }
            }
            else if ((dayDiff / 7) >= 1 && (dayDiff / 7) <= 4 && (divDayOfWeek == 0 || divDayOfWeek == 1 || divDayOfWeek == 6))
            {
                // A week range needs 7 to 34 calendar days with 0, 1 or 6 days over whole weeks;
                // for example, March 1 to March 15 is 14 days, giving Week and number 1.
                type = NewScenarioViewModel.PeriodTypes.Week;
                number = (endTime.Days / 7) - 1;
            }
            else if (end.Day - start.Day > 0)
            {
                // This compares day-of-month values; for example, the 5th at 08:00 to the 8th at
                // 08:00 is 3 days, too short for a week, giving Day and number 2.
                type = NewScenarioViewModel.PeriodTypes.Day;
                number = endTime.Days - 1;
            }
            else if (end.Hour - start.Hour > 0)
            {
                // This compares hour-of-day values; for example, 08:00 to 12:00 on the same day
                // gives Hour and number 3.
                type = NewScenarioViewModel.PeriodTypes.Hour;
                number = endTime.Hours - 1;
            }
            else
            {
                // Reached when neither the day nor the hour component increases; the count is the
                // span's Minutes component minus one.
                type = NewScenarioViewModel.PeriodTypes.Minute;
                number = endTime.Minutes - 1;
            }

            return new Tuple<NewScenarioViewModel.PeriodTypes, int>(type, number);
        }
    }
}
