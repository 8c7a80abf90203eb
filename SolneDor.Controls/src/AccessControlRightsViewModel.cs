/*
 * Lets the user pick access points of one type, give them a validity period and add them as rules
 * to an item editor. On construction it loads the points of the editor's first access control
 * system into a private full list and collects the distinct point types. Choosing a type filters
 * that full list into AvailablePoints. The Add command turns every checked entry into an
 * AccessControlRuleViewModel and hands it to the editor's AddRule. The filtered list and the full
 * list hold the same entry objects, so check marks survive a change of type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class AccessControlRightsViewModel : DependencyObject
    {
        /// <summary>
        /// The owning editor supplies the systems that points are loaded from and receives the
        /// rules built by AddCommandHandler; it is set first in the constructor because
        /// InitPointsAndTypes reads it.
        /// </summary>
        private AccessControlMasterDataItemViewModel ItemEditorVm;

        #region dependencyProperties

        /// <summary>
        /// Registered with OnSelectedTypeChanged, so assigning a different type refilters
        /// AvailablePoints; WPF calls the callback only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty SelectedTypeProperty =
            DependencyProperty.Register("SelectedType", typeof(string), typeof(AccessControlRightsViewModel), new UIPropertyMetadata("", OnSelectedTypeChanged));

        public static readonly DependencyProperty ValidFromProperty =
            DependencyProperty.Register("ValidFrom", typeof(DateTime), typeof(AccessControlRightsViewModel), new UIPropertyMetadata(default(DateTime)));

        public static readonly DependencyProperty ValidToProperty =
            DependencyProperty.Register("ValidTo", typeof(DateTime), typeof(AccessControlRightsViewModel), new UIPropertyMetadata(default(DateTime)));

        /// <summary>
        /// AlwaysValid starts as true, and its current value is copied into each rule created by
        /// Add.
        /// </summary>
        public static readonly DependencyProperty AlwaysValidProperty =
            DependencyProperty.Register("AlwaysValid", typeof(Boolean), typeof(AccessControlRightsViewModel), new UIPropertyMetadata(true));
        #endregion 

        #region Properties
        /// <summary>
        /// Filtered view for the selected type; it holds the same CheckableEntryViewModel objects
        /// as AllPoints, not copies, so a check made here is seen by AddCommandHandler.
        /// </summary>
        public GenericCheckableListViewModel<AccessControlPoint> AvailablePoints { get; protected set; }

        /// <summary>
        /// Distinct point types, in the order they were first met during loading, offered as the
        /// choices for SelectedType.
        /// </summary>
        public ObservableCollection<string> Types { get; protected set; }

        public string SelectedType
        {
            get { return (string)GetValue(SelectedTypeProperty); }
            set { SetValue(SelectedTypeProperty, value); }
        }

        public DateTime ValidFrom
        {
            get { return (DateTime)GetValue(ValidFromProperty); }
            set { SetValue(ValidFromProperty, value); }
        }

        public DateTime ValidTo
        {
            get { return (DateTime)GetValue(ValidToProperty); }
            set { SetValue(ValidToProperty, value); }
        }

        public bool AlwaysValid
        {
            get { return (bool)GetValue(AlwaysValidProperty);  }
            set { SetValue(AlwaysValidProperty, value); }
        }

        public ICommand AddCommand { get; protected set; }
        #endregion

        public List<AccessControlPoint> SelectedPoints { get; protected set; }

        /// <summary>
        /// Every loaded point regardless of the selected type; Add walks this list rather than
        /// AvailablePoints.
        /// </summary>
        private GenericCheckableListViewModel<AccessControlPoint> AllPoints = new GenericCheckableListViewModel<AccessControlPoint>();

        public AccessControlRightsViewModel(AccessControlMasterDataItemViewModel itemEditorVm)
        {
            ItemEditorVm = itemEditorVm;

            SelectedPoints = new List<AccessControlPoint>();
            Types = new ObservableCollection<string>();

            // AvailablePoints is always null at this point in the constructor, so the filtered
            // list always starts empty.
            if (AvailablePoints == null)
                AvailablePoints = new GenericCheckableListViewModel<AccessControlPoint>();

            ValidFrom = DateTime.Now;
            // The default period runs for one day from now: a start of 09:30 gives an end of 09:30
            // the next day.
            ValidTo = ValidFrom + new System.TimeSpan(1, 0, 0, 0);
            InitCommands();
            // Loading needs ItemEditorVm, Types and AllPoints, and all of them are set above.
            InitPointsAndTypes();
        }

        /// <summary>
        /// Creates the commands required for this viewmodel
        /// </summary>
        private void InitCommands()
        {
            AddCommand = new RelayCommand(delegate(object param) { AddCommandHandler(); });
        }

        /// <summary>
        /// Gets all points and creates all the types available for them
        /// </summary>
        private void InitPointsAndTypes()
        {
            // Only the editor's first system is queried; with no systems, both lists stay empty
            // and no error is shown.
            if (ItemEditorVm.ACSystems.Count > 0)
            {
                AccessControlSystem acs = ItemEditorVm.ACSystems[0];

                var result = acs.GetPoints();

                // On an error, the user sees a dialog with the system's message, and no points or
                // types are loaded.
                if (result.Item1.IsError)
                    VmsDialogs.ShowError(Resource1.AccessControlMasterDataEditor_ErrorOnPointsLoading_Msg, result.Item1.ErrorMsg);
                else
                {
                    List<AccessControlPoint> points = result.Item2;

                    foreach (AccessControlPoint point in points)
                    {
                        // Each point gets its own entry wrapper, which AllPoints and, after
                        // filtering, AvailablePoints share.
                        CheckableEntryViewModel<AccessControlPoint> newPoint = new CheckableEntryViewModel<AccessControlPoint>();
                        newPoint.Value = point;
                        AllPoints.Elements.Add(newPoint);                        

                        // Each type is added once: points typed A, A, B give Types A, B.
                        if (Types.Find(item => item.Equals(point.Type)) == null)
                            Types.Add(point.Type);
                    }
                }
            }
        }

        /// <summary>
        /// adds all the selected points as rules
        /// </summary>
        private void AddCommandHandler()
        {
            // This walks all points, not only the visible ones, so entries checked under a type
            // that is no longer selected are added too.
            foreach (CheckableEntryViewModel<AccessControlPoint> item in AllPoints.Elements)
            {
                if (item.IsChecked)
                {
                    // Each rule is built from its point and then gets the period and AlwaysValid
                    // currently set here, so all rules from one Add share those values.
                    AccessControlRuleViewModel newPointVm = new AccessControlRuleViewModel(ItemEditorVm, item.Value);                    
                    newPointVm.ID = item.Value.ID;
                    newPointVm.Name = item.Value.Name;
                    newPointVm.ValidFrom = ValidFrom;
                    newPointVm.ValidTo = ValidTo;
                    newPointVm.AlwaysValid = AlwaysValid;
                    // The rule's Type comes from the point's own Type, not from the current
                    // selection.
                    newPointVm.Type = item.Value.Type;
                    ItemEditorVm.AddRule(newPointVm);

                    // Unchecking after adding keeps a second Add from creating the same rule
                    // again.
                    item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// This is called when the selected type changes. Adds the points to the right listview.
        /// </summary>
        private void SelectedTypeChanged()
        {
            // Both comparisons test for the empty string; an empty selection leaves
            // AvailablePoints as it was instead of clearing it.
            if (SelectedType != "" && SelectedType != string.Empty)
            {
                // The list is cleared first, so it shows only the points of the newly selected
                // type.
                AvailablePoints.Elements.Clear();

                foreach (CheckableEntryViewModel<AccessControlPoint> item in AllPoints.Elements)
                {
                    // The type match uses string ==, which is ordinal and case-sensitive.
                    if (item.Value.Type == SelectedType)
                        AvailablePoints.Elements.Add(item);
                }
            }
        }

        #region DependencyPropertyCallbacks

        /// <summary>
        /// Delegete DependencyProperty changed (selected type changed)
        /// </summary>
        /// <param name="source">sourcce</param>
        /// <param name="args">event args</param>
        private static void OnSelectedTypeChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            // The callback is static, so the instance comes from source; the as-cast skips any
            // other DependencyObject.
            AccessControlRightsViewModel accessControlRightsViewModel = source as AccessControlRightsViewModel;

            if (accessControlRightsViewModel != null)
                accessControlRightsViewModel.SelectedTypeChanged();
        }

        #endregion
    }
}
