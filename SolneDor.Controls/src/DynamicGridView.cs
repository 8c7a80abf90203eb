namespace SolneDor.Controls
{
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using SolneDor.Controls.Helpers;

    /// <summary>
    /// Grid view whose columns are created from a column collection and can be shown or hidden at runtime.
    /// </summary>
    public class DynamicGridView : GridView
    {
        #region Properties

        public static readonly DependencyProperty ColumnsCollectionProperty =
            DependencyProperty.Register(
                "ColumnsCollection",
                typeof(IColumnCollection),
                typeof(DynamicGridView),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the collection of columns which can be visible or not
        /// </summary>
        public IColumnCollection ColumnsCollection
        {
            get
            {
                return (IColumnCollection)GetValue(ColumnsCollectionProperty);
            }

            set
            {
                SetValue(DynamicGridView.ColumnsCollectionProperty, value);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Passes a moved column on to the column collection.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Contains the changed indexes.</param>
        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only moves carry both indexes; adds and removes report -1 for one of them, so this
            // must not run during programmatic inserts or removals.
            ColumnsCollection.MoveColumn(e.OldStartingIndex, e.NewStartingIndex);
        }

        /// <summary>
        /// Initialized the column collection and creates all visible columns.
        /// </summary>
        public void InitializeColumns()
        {
            //// Go through all visible columns and add new GridViewColums    
            foreach (GridViewColumnInfo col in ColumnsCollection.GetVisibleColumns())
            {
                // Columns are added before RegisterEvents, so these adds never reach
                // Columns_CollectionChanged.
                Columns.Add(CreateGridViewColumn(col));
            }

            // Calling this twice would add the columns again and attach each handler twice.
            RegisterEvents();
        }

        private void RegisterEvents()
        {
            Columns.CollectionChanged += Columns_CollectionChanged;
            ColumnsCollection.ColumnsVisibilityChanged += OnColumnVisibilityChanged;
        }

        /// <summary>
        /// Called by the column collection when a column is shown or hidden; index is the position
        /// in Columns.
        /// </summary>
        private void OnColumnVisibilityChanged(int id, int index, bool delete)
        {
            // Events are detached while Columns is edited, so this insert or remove is not passed
            // back to MoveColumn as a move.
            UnregisterEvents();

            // An unknown id leaves the grid unchanged; the events are attached again.
            if (!ColumnsCollection.TryGetColumnInfo(id, out GridViewColumnInfo col))
            {
                RegisterEvents();
                return;
            }

            if (delete)
            {
                Columns.RemoveAt(index);
            }
            else
            {
                Columns.Insert(index, CreateGridViewColumn(col));
            }

            RegisterEvents();
        }

        private void UnregisterEvents()
        {
            this.Columns.CollectionChanged -= Columns_CollectionChanged;
            this.ColumnsCollection.ColumnsVisibilityChanged -= OnColumnVisibilityChanged;
        }

        private GridViewColumn CreateGridViewColumn(GridViewColumnInfo columnInfo)
        {
            // Header, binding and template are copied once; later changes to the info are not
            // reflected in the column.
            GridViewColumn newColumn = new GridViewColumn
            {
                // Assign the properties    
                Header = columnInfo.Header,
                DisplayMemberBinding = columnInfo.Binding,
                CellTemplate = columnInfo.CellTemplate
            };

            //// Range dependent columns get the dark sortable header style
            if (columnInfo.IsRangeDependant)
            {
                newColumn.HeaderContainerStyle = ResourceDictionaryExtensions.CayugaResources["GridViewSortableColumnHeaderDark"] as Style;
            }

            // Set the sorting behavior
            if (string.IsNullOrEmpty(columnInfo.SortBehaviourBinding))
            {
                // Use the binding path for sorting        
                if (columnInfo.Binding != null)
                {
                    SortBehavior.SetSortExpression(newColumn, columnInfo.Binding.Path.Path);
                }
            }
            else
            {
                // use a different sort expression than the default                              
                SortBehavior.SetSortExpression(newColumn, columnInfo.SortBehaviourBinding);
            }

            return newColumn;
        }

        #endregion Methods
    }
}
