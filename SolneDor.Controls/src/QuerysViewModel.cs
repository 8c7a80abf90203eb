/*
 * Holds the list of saved queries, each wrapped with a check flag, and loads the checked ones into
 * the shared NewQueryViewModel editor. UpdateCommandHandler distinguishes between one checked
 * query, several checked queries and none. With one query, it copies all of that query's settings
 * into the editor and rebuilds the charts. With several, it shows only the settings they share and
 * disables input. DeleteQueryCommand removes every checked query. SetViewModels must be called
 * before UpdateCommand runs, because the handler reads the editor and chart view models without
 * checking them.
 */
namespace SolneDor.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using System.Windows;
    using System.Windows.Input;
    using SolneDor.Base;
    using SolneDor.TextResources;



    public class QuerysViewModel : DependencyObject
    {

        public static readonly DependencyProperty QuerysProperty = DependencyProperty.Register("Querys", typeof(ObservableCollection<CheckableViewModel<NewQueryViewModel>>), typeof(QuerysViewModel), new UIPropertyMetadata(null));

        NewQueryViewModel NewQueryVm;
        public CountingTabControlViewModel CountingTabVm;

        public void SetViewModels(NewQueryViewModel newQuery, CountingTabControlViewModel countingTab)
        {
            this.NewQueryVm = newQuery;
            this.CountingTabVm = countingTab;
        }


        public ICommand UpdateCommand { get; protected set; }

        public ICommand SaveQueryAsTemplate { get; set; }
        public QuerysViewModel()
        {
            UpdateCommand = new RelayCommand(new Action<object>(param => UpdateCommandHandler()));
            Querys = new ObservableCollection<CheckableViewModel<NewQueryViewModel>>();
            DeleteQueryCommand = new RelayCommand(new Action<object>(param => DeleteQuery()));
        }

        public void UpdateCommandHandler()
        {

            // If the editor holds unsaved edits, the user must confirm; answering No leaves the
            // editor and the charts untouched.
            if (NewQueryVm.NewQueryModified == true)
            {
                if (VmsDialogs.ShowQuestion(Resource1.CountingNewQuery_ContinueIfEditedDialog, string.Empty, false) == VmsDialogResult.No)
                    return;
                NewQueryVm.NewQueryModified = false;
            }
            
            int selectedIndex = -1;

            bool moreThanOne = false;
            // After this loop, selectedIndex is the last checked position and moreThanOne is set
            // once a second checked item is found. For example, items 1 and 3 checked give
            // selectedIndex 3 and moreThanOne true; no checked item leaves -1.
            for (int i = 0; i < Querys.Count; i++)
            {
                if (Querys[i].IsChecked)
                {
                    if (i != selectedIndex && selectedIndex != -1)
                        moreThanOne = true;

                    selectedIndex = i;
                }
            }

            if (!moreThanOne && selectedIndex >= 0)
            {

                NewQueryVm.InputEnabled = true;
                // Channel and rule are looked up in the editor's own lists by ID, so the editor
                // holds its own instances. Find returns null when no match exists.
                NewQueryVm.QueryName = Querys[selectedIndex].Value.QueryName;
                NewQueryVm.SelectedChannel = NewQueryVm.Channels.Find(r => r.ID == Querys[selectedIndex].Value.SelectedChannel.ID);
                NewQueryVm.SelectedRule = NewQueryVm.Rules.Find(r => r.UniqueID == Querys[selectedIndex].Value.SelectedRule.UniqueID);
                NewQueryVm.PeriodTime = Querys[selectedIndex].Value.PeriodTime;
                NewQueryVm.StartDate = Querys[selectedIndex].Value.StartDate;
                NewQueryVm.EndDate = Querys[selectedIndex].Value.EndDate;

                NewQueryVm.AverageIsChecked = Querys[selectedIndex].Value.AverageIsChecked;
                NewQueryVm.SelectedMathSign = Querys[selectedIndex].Value.SelectedMathSign;
                NewQueryVm.MathSignCount = Querys[selectedIndex].Value.MathSignCount;
                NewQueryVm.EnableBetween = Querys[selectedIndex].Value.EnableBetween;
                NewQueryVm.MathSignCountBetween = Querys[selectedIndex].Value.MathSignCountBetween; 

                // Charts are rebuilt after the editor has been filled, so they reflect the query
                // just loaded.
                CountingTabVm.CreateCharts();

                NewQueryVm.NewQueryButton = false;
                NewQueryVm.ButtonName = Resource1.QuerysViewModel_SaveButton;
            }
            else if(selectedIndex != -1)
            {
                List<int> selectedQuerys = new List<int>();

                for (int i = 0; i < Querys.Count; i++)
                { 
                    if(Querys[i].IsChecked)
                    {
                        NewQueryVm.QueryName = Querys[selectedIndex].Value.QueryName;
                        selectedQuerys.Add(i);
                    }
                }

                // In the multi-select branch, charts are rebuilt before the shared fields are
                // filled in below.
                CountingTabVm.CreateCharts();

                NewQueryVm.QueryName = Resource1.QuerysViewModel_MultipleQuerys;
                NewQueryVm.SelectedChannel = NewQueryVm.Channels.Find(r => r.ID == Querys[selectedIndex].Value.SelectedChannel.ID);
                NewQueryVm.SelectedRule = NewQueryVm.Rules.Find(r => r.UniqueID == Querys[selectedIndex].Value.SelectedRule.UniqueID);
                NewQueryVm.SelectedMathSign = NewQueryVm.MathSigns.Find(r => r == Querys[selectedIndex].Value.SelectedMathSign);
                NewQueryVm.MathSignCount = Querys[selectedIndex].Value.MathSignCount;


                // Each adjacent pair of checked queries is compared. Any difference clears that
                // field, so a field keeps a value only if all checked queries agree. For example,
                // channels A, A, B clear SelectedChannel on the second pair.
                for(int i = 0; i < selectedQuerys.Count-1; i++)
                {
                    if (Querys[selectedQuerys[i]].Value.SelectedChannel.ID != Querys[selectedQuerys[i + 1]].Value.SelectedChannel.ID)
                        NewQueryVm.SelectedChannel = null;
                    if (Querys[selectedQuerys[i]].Value.SelectedRule.UniqueID != Querys[selectedQuerys[i + 1]].Value.SelectedRule.UniqueID)
                        NewQueryVm.SelectedRule = null;
                    if (Querys[selectedQuerys[i]].Value.SelectedMathSign != Querys[selectedQuerys[i + 1]].Value.SelectedMathSign)
                        NewQueryVm.SelectedMathSign = null;
                    if (Querys[selectedQuerys[i]].Value.MathSignCount != Querys[selectedQuerys[i + 1]].Value.MathSignCount)
                        NewQueryVm.MathSignCount = string.Empty;
                }

                // These Changed flags are all reset, so that none of them is marked as changed
                // right after several queries are loaded.
                NewQueryVm.ChangedStartDate = false;
                NewQueryVm.ChangedEndDate = false;
                NewQueryVm.ChangedPeriodTime = false;
                NewQueryVm.ChangedMathCount = false;
                NewQueryVm.ChangedMathCountBetween = false;
                NewQueryVm.ChangedAverage = false;

                // Input is disabled so that a mixed selection cannot be edited as if it were one
                // query.
                NewQueryVm.InputEnabled = false;

                NewQueryVm.NewQueryButton = false;
                NewQueryVm.ButtonName = Resource1.QuerysViewModel_SaveButton;
            }
            else
                VmsDialogs.ShowInfo(Resource1.QuerysViewModel_NoQuery, string.Empty);

        }

        public ICommand DeleteQueryCommand { get; set; }

        private void DeleteQuery()
        {
            // Checked items are collected first because removing from an ObservableCollection
            // while enumerating it throws InvalidOperationException.
            List<CheckableViewModel<NewQueryViewModel>> toDeleteQueries = new List<CheckableViewModel<NewQueryViewModel>>();
            foreach (CheckableViewModel<NewQueryViewModel> query in Querys)
            {
                if (query.IsChecked)
                    toDeleteQueries.Add(query);
            }

            foreach (CheckableViewModel<NewQueryViewModel> query in toDeleteQueries)
                Querys.Remove(query);
        }

        public ObservableCollection<CheckableViewModel<NewQueryViewModel>> Querys
        {
            get { return (ObservableCollection<CheckableViewModel<NewQueryViewModel>>)GetValue(QuerysProperty); }
            set { SetValue(QuerysProperty, value); }
        }
    }
}
