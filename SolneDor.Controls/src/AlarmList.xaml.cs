/*
 * Code-behind for the alarm grid. On first load it takes its view model from the main window view
 * model in the DataContext and moves the GridView columns into the stored order. While loaded,
 * every column move sends the full list of column captions to the view model. Double-clicking a
 * row activates its alarm through the AlarmManager singleton. The host calls
 * MoveHideColumnsToRight to push columns that the view model marks hidden behind the visible ones.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Base.Interfaces;
using SolneDor.BusinessLogic.Events;
using SolneDor.Controls.ViewModels;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for AlarmList.xaml
    /// </summary>
    public partial class AlarmList : UserControl
    {
        #region --- Private Fields ---

        /// <summary>
        /// Alarm list view model taken from the parent view model on first load; it stays null when
        /// the DataContext is of another type, which is why the event handlers check it.
        /// </summary>
        private AlarmListViewModel _viewmodel = null;
        #endregion

        #region --- Constructor ---
        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmList"/> class.
        /// </summary>
        public AlarmList()
        {
            InitializeComponent();
        }
        #endregion

        #region --- Event Callbacks ---
        /// <summary>
        /// Occurs when double click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens before the view model is attached or while no row is selected.
            if (_viewmodel != null && _viewmodel.SelectedEntry != null)
            {
                AlarmManager.GetInstance().AlarmActivated(_viewmodel.SelectedEntry.TriggeredAlarm);
            }
        }

        #endregion

        #region --- Helper Methods ---

        private string GetColumnNameByIndex(int idx) {
            string ret = string.Empty;

            // Only plain string headers give a name; any other header yields an empty string, so
            // such a column can't be found by name.
            if (this.AlarmGridView.Columns[idx].Header is string)
            {
                ret = (string) this.AlarmGridView.Columns[idx].Header;
            }
            return ret;
        }

        /// <summary>
        /// Returns the index of the first column whose header string equals name, or -1 when none
        /// does.
        /// </summary>
        private int GetColumnOrderByName(string name) {
            int idx = -1;
            for (int i = 0; i < this.AlarmGridView.Columns.Count; ++i) {
                if (name.Equals(GetColumnNameByIndex(i)) ) {
                    idx = i;
                    break;
                }
            }
            return idx;
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a single subscription even when Loaded fires more than
            // once.
            this.AlarmGridView.Columns.CollectionChanged -= this.OnColumnOrderChanged;
            this.AlarmGridView.Columns.CollectionChanged += this.OnColumnOrderChanged;

            if (!this._loadReady)
            {
                this._loadReady = true;

                VmsMainWindowViewModel parent = this.DataContext as VmsMainWindowViewModel;
                if (parent != null)
                {
                    this._viewmodel = parent.AlarmList;
                }
                else
                {
                    return;
                }
                int nbColumns = this.AlarmGridView.Columns.Count;

                // 1. get list with names of columns, not indices
                int[] indicesOld = this._viewmodel.ColumnInfos.GetColumnOrders();
                string[] names = new string[nbColumns];
                for (int i = 0; i < nbColumns; ++i) {
                    // indicesOld[i] is the current index of the column that belongs at position i,
                    // so names holds the captions in their target order; for example, orders
                    // [2,0,1] over columns A,B,C give names C,A,B.
                    names[i] = this.GetColumnNameByIndex(indicesOld[i]);
                }
                // 2. reorder columns by names
                for (int i = 0; i < nbColumns; ++i) {
                    int newIdx = this.GetColumnOrderByName(names[i]);
                    // Positions before i are already settled, so only a column found further right
                    // is moved left, and an unknown name (-1) is skipped. With names C,A,B, C
                    // moves from 2 to 0 and A and B are then in place. Each move also raises
                    // OnColumnOrderChanged.
                    if (newIdx > i)
                    {
                        this.ReorderColumn(newIdx, i);
                    }
                }
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e) 
        {
            this.AlarmGridView.Columns.CollectionChanged -= this.OnColumnOrderChanged;
        }

      
        public void ReorderColumn(int oldIndex, int newIndex)
        {
            this.AlarmGridView.Columns.Move(oldIndex, newIndex);
        }

        /// <summary>
        /// Finds the first hidden column that still has a visible column to its right, moves it to
        /// the last index and restarts the scan with a freshly fetched visibility list. It returns
        /// once no hidden column lies left of a visible one; for example, [false,true,true] moves
        /// column 0 to index 2.
        /// </summary>
        public void MoveHideColumnsToRight()
        {
            bool[] visibilities = this._viewmodel.ColumnInfos.GetVisibilityList();
            int length = visibilities.Length;
            for (int i = 0; i < length; ++i)
            {
                if (!visibilities[i]) {
                    for (int j = i + 1; j < length; ++j)
                    {
                        if (visibilities[j])
                        {
                            // move hidden column to rightside
                            this.ReorderColumn(i, length - 1);
                            // and look for next hidden column
                            this.MoveHideColumnsToRight();
                            return;
                        }
                    }
                }
            }
        }

        private void OnColumnOrderChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only moves are reported; adds, removes and resets are ignored.
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                int columnCount = this.AlarmGridView.Columns.Count();
                string[] newColumnOrder = new string[columnCount];
                for (int i = 0; i < this.AlarmGridView.Columns.Count(); i++)
                {
                    string columnName = this.AlarmGridView.Columns[i].Header.ToString();
                    // Drops the type-name prefix that a GridViewColumnHeader puts in its ToString
                    // text, so both string and header-object headers give the bare caption.
                    columnName = columnName.Replace("System.Windows.Controls.GridViewColumnHeader: ", "");
                    newColumnOrder[i] = columnName;
                }
                 
                if (this._viewmodel != null)
                {
                    this._viewmodel.OnColumnOrderChanged(newColumnOrder);
                }
            }
        }

        #endregion

        #region --- Private Member Variables ---

        /// <summary>
        /// set once the control has been loaded
        /// </summary>
        private bool _loadReady = false;
        #endregion

    }
}
