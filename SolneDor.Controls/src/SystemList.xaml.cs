/*
 * Restores a saved column order into the system-event grid view when the control first loads, and
 * reports every later column move back to the view model. On the first Loaded with a main-window
 * data context, the saved order is read from the view model's column infos and applied one column
 * at a time. The collection-changed handler is attached on each load and detached on unload, so
 * moves made by the user, by the setup pass, or by MoveHideColumnsToRight all reach the view
 * model. MoveHideColumnsToRight needs that first load to have set the view model.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using SolneDor.Controls.ViewModels;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for SystemList.xaml
    /// </summary>
    public partial class SystemList : UserControl
    {
        /// <summary>
        /// Set only in the first OnLoaded, and only when the DataContext is a
        /// VmsMainWindowViewModel. It stays null otherwise, and OnColumnOrderChanged then does not
        /// report moves.
        /// </summary>
        private SystemEventListViewModel _viewmodel;
        /// <summary>
        /// Loaded can fire again when the control is re-shown; this flag makes column setup happen
        /// only once.
        /// </summary>
        bool _loadReady = false;
        public SystemList()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler before adding it keeps one subscription when Loaded fires again
            // after an unload or re-show.
            SystemEventGridView.Columns.CollectionChanged -= OnColumnOrderChanged;
            SystemEventGridView.Columns.CollectionChanged += OnColumnOrderChanged;
            if ( !_loadReady )
            {
                // The flag is set before the DataContext check, so if that check fails the setup
                // is not retried on later loads.
                _loadReady = true;

                if (DataContext is VmsMainWindowViewModel)
                {
                    _viewmodel = ((VmsMainWindowViewModel)DataContext).SystemEventList;
                }
                else { return; }

                int ColumnCount = SystemEventGridView.Columns.Count;
                // ColumnOrders[i] is the current index of the column that belongs at position i.
                // It must hold at least ColumnCount entries.
                int[] ColumnOrders = _viewmodel.ColumnInfos.GetColumnOrders();
                string[] ColumnNames = new string[ColumnCount];

                //get current column orders into a string and store them in ColumnNames
                for ( int i = 0; i < ColumnCount; i++ )
                {
                    // Names are captured before any move, because moving columns changes which
                    // header sits at each index.
                    ColumnNames[i] = GetColumnNameByIndex(ColumnOrders[i]);
                }

                //loop though all columns and move them according to ColumnOrders
                //no sorting required, because each column is only moved once. and the loop starts at the first column.
                for ( int i = 0; i < ColumnCount; i++ )
                {
                    // Example: headers A,B,C with orders [2,0,1] give names [C,A,B]. At i=0, C is
                    // found at 2 and moved to 0, giving C,A,B. At i=1 and i=2 nothing moves. A
                    // name that is not found gives -1, and an index at or below i is already
                    // placed; neither causes a move.
                    int Idx_New = GetColumnOrderByName(ColumnNames[i]);
                    if ( Idx_New > i )
                    {
                        ReorderColumn(Idx_New, i);
                    }
                }
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            SystemEventGridView.Columns.CollectionChanged -= OnColumnOrderChanged;
        }

        /// <summary>
        /// Headers that are not plain strings map to an empty string. Several such columns
        /// therefore share one name.
        /// </summary>
        private string GetColumnNameByIndex(int idx)
        {
            if (!(SystemEventGridView.Columns[idx].Header is string))
            {
                return string.Empty;
            }
            else
            {
                return (SystemEventGridView.Columns[idx].Header as string);
            }
        }

        /// <summary>
        /// Returns the first match, or -1 when no header has the name.
        /// </summary>
        private int GetColumnOrderByName(string name)
        {
            int idx = -1;
            for (int i = 0; i < SystemEventGridView.Columns.Count; i++)
            {
                if (name.Equals(GetColumnNameByIndex(i)))
                {
                    idx = i;
                    break;
                }
            }
            return idx;
        }

        /// <summary>
        /// Takes the first hidden column that has a visible column to its right and moves it to the
        /// end. It then recurses so the visibility list is read again after the move. It stops when
        /// no hidden column sits before a visible one.
        /// </summary>
        public void MoveHideColumnsToRight()
        {
            bool[] Visible = _viewmodel.ColumnInfos.GetVisibilityList();
            int Count = Visible.Length;
            for ( int i = 0; i < Count; i++ )
            {
                if ( !Visible[i] )
                {
                    for ( int j = i + 1; j < Count; j++ )
                    {
                        if ( Visible[j] )
                        {
                            ReorderColumn(i, Count - 1);
                            MoveHideColumnsToRight();
                            return;
                        }
                    }
                }
            }
        }

        public void ReorderColumn(int oldIndex, int newIndex)
        {
            SystemEventGridView.Columns.Move(oldIndex, newIndex);
        }

        /// <summary>
        /// Only Move actions are reported. Adds and removes do not reach the view model.
        /// </summary>
        void OnColumnOrderChanged(object o, NotifyCollectionChangedEventArgs e)
        {
            if ( e.Action == NotifyCollectionChangedAction.Move )
            {
                string[] ColumnNames = new string[SystemEventGridView.Columns.Count()];
                for ( int i = 0; i < SystemEventGridView.Columns.Count(); i++ )
                {
                    string Col = SystemEventGridView.Columns[i].Header.ToString();
                    // A GridViewColumnHeader header's ToString includes its type name. Stripping
                    // that prefix leaves only the header content, so the names match the string
                    // headers.
                    ColumnNames[i] = Col.Replace("System.Windows.Controls.GridViewColumnHeader: ", "");
                }

                if ( _viewmodel != null )
                {
                    _viewmodel.OnColumnOrderChanged(ColumnNames);
                }
            }
        }
    }
}
