/*
 * Code-behind for the merged alarm and system event grid, with the same column handling as the
 * alarm list. On first load it takes MergedAlarmSystemList from the main window view model in the
 * DataContext and moves the GridView columns into the order the view model stores. While loaded,
 * every column move sends the current captions to the view model. Column names are read from
 * GridViewColumnHeader content here. The host calls MoveHideColumnsToRight to put hidden columns
 * behind the visible ones.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Controls.ViewModels;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for MergedAlarmSystemList.xaml
    /// </summary>
    public partial class MergedAlarmSystemList : UserControl
    {
        /// <summary>
        /// Stays null until a first load finds a VmsMainWindowViewModel DataContext.
        /// </summary>
        private MergedAlarmSystemEventListViewModel _viewmodel = null;

        public MergedAlarmSystemList()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first keeps a single handler when Loaded fires more than once.
            this.MergedAlarmAndSystemEventGridView.Columns.CollectionChanged -= this.OnColumnOrderChanged;
            this.MergedAlarmAndSystemEventGridView.Columns.CollectionChanged += this.OnColumnOrderChanged;

            if (!this._loadReady)
            {
                this._loadReady = true;

                VmsMainWindowViewModel parent = this.DataContext as VmsMainWindowViewModel;
                if (parent != null)
                {
                    this._viewmodel = parent.MergedAlarmSystemList;
                }
                else
                {
                    return;
                }
                int nbColumns = this.MergedAlarmAndSystemEventGridView.Columns.Count;

                // 1. get list with names of columns, not indices
                int[] indicesOld = this._viewmodel.ColumnInfos.GetColumnOrders();
                string[] names = new string[nbColumns];
                for (int i = 0; i < nbColumns; ++i)
                {
                    names[i] = this.GetColumnNameByIndex(indicesOld[i]);
                }
                // 2. reorder columns by names
                for (int i = 0; i < nbColumns; ++i)
                {
                    int newIdx = this.GetColumnOrderByName(names[i]);
                    // Columns before i are already placed, so only a match further right is moved
                    // to i, and an unknown caption (-1) is skipped. Each move here also raises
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
            this.MergedAlarmAndSystemEventGridView.Columns.CollectionChanged -= this.OnColumnOrderChanged;
        }

        private string GetColumnNameByIndex(int idx)
        {
            string ret = string.Empty;

            // A header that isn't a GridViewColumnHeader gives an empty string, and one whose
            // content isn't a string gives null.
            if (this.MergedAlarmAndSystemEventGridView.Columns[idx].Header is GridViewColumnHeader)
            {
                ret = (this.MergedAlarmAndSystemEventGridView.Columns[idx].Header as GridViewColumnHeader).Content as string;
            }
            return ret;
        }

        /// <summary>
        /// Returns the index of the first column whose caption equals name, or -1 when none does.
        /// </summary>
        private int GetColumnOrderByName(string name)
        {
            int idx = -1;
            for (int i = 0; i < this.MergedAlarmAndSystemEventGridView.Columns.Count; ++i)
            {
                if (name.Equals(GetColumnNameByIndex(i)))
                {
                    idx = i;
                    break;
                }
            }
            return idx;
        }
        public void MoveHideColumnsToRight()
        {
            // Restarts after each move with a freshly fetched list and ends once no hidden column
            // lies left of a visible one; with [true,false,true], column 1 goes to index 2.
            bool[] visibilities = this._viewmodel.ColumnInfos.GetVisibilityList();
            int length = visibilities.Length;
            for (int i = 0; i < length; ++i)
            {
                if (!visibilities[i])
                {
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

        public void ReorderColumn(int oldIndex, int newIndex)
        {
            this.MergedAlarmAndSystemEventGridView.Columns.Move(oldIndex, newIndex);
        }

        private void OnColumnOrderChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only moves are reported; other collection changes are ignored.
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                int columnCount = this.MergedAlarmAndSystemEventGridView.Columns.Count();
                string[] newColumnOrder = new string[columnCount];
                for (int i = 0; i < this.MergedAlarmAndSystemEventGridView.Columns.Count(); i++)
                {
                    // The ToString text of a GridViewColumnHeader is its type name, a colon and
                    // its content; dropping that prefix leaves the same caption that
                    // GetColumnNameByIndex reads.
                    string columnName = this.MergedAlarmAndSystemEventGridView.Columns[i].Header.ToString();
                    columnName = columnName.Replace("System.Windows.Controls.GridViewColumnHeader: ", "");
                    newColumnOrder[i] = columnName;
                }

                if (this._viewmodel != null)
                {
                    this._viewmodel.OnColumnOrderChanged(newColumnOrder);
                }
            }
        }

        private bool _loadReady = false;
    }
}
