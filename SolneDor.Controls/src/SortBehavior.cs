/*
 * Adds click-to-sort to a ListView whose View is a GridView. Turning on CanUserSortColumns hooks
 * header clicks and runs an initial sort from any column preset with a SortDirection. Each click
 * toggles that column's direction, clears every other column, and either adds SortDescriptions to
 * the items view or, when the DataContext is a SortableViewModel and BindingName is set, forwards
 * the sort to the view model. BindingName also registers a reset callback with the view model and
 * moves it when the DataContext changes, so the view model can clear the visible sort state.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Linq;

namespace SolneDor.Controls
{
    using Lanratra.Shared.UI;

    public static class SortBehavior
    {
        /// <summary>
        /// Key under which the list view registers with a SortableViewModel; setting it also
        /// subscribes to DataContextChanged so the registration follows the data context.
        /// </summary>
        public static readonly DependencyProperty BindingNameProperty =
            DependencyProperty.RegisterAttached("BindingName",
                typeof (string),
                typeof (SortBehavior),
                new FrameworkPropertyMetadata(string.Empty, OnBindingNameChange));

        /// <summary>
        /// True hooks header clicks and the initial sort; false only unhooks the click handler.
        /// </summary>
        public static readonly DependencyProperty CanUserSortColumnsProperty =
            DependencyProperty.RegisterAttached("CanUserSortColumns",
                typeof (bool),
                typeof (SortBehavior),
                new FrameworkPropertyMetadata(false, OnCanUserSortColumnsChanged));

        public static readonly DependencyProperty ShowAdornerProperty =
           DependencyProperty.RegisterAttached("ShowAdorner",
                typeof(bool),
                typeof(SortBehavior),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Property path used to sort this column; when empty, ResolveSortExpression falls back to
        /// the path of the column's DisplayMemberBinding.
        /// </summary>
        public static readonly DependencyProperty SortExpressionProperty =
            DependencyProperty.RegisterAttached("SortExpression",
                typeof (string),
                typeof (SortBehavior),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Optional tie-breaker path, always applied ascending whatever the primary direction, and
        /// only when sorting in the items view.
        /// </summary>
        public static readonly DependencyProperty SecondSortExpressionProperty =
            DependencyProperty.RegisterAttached("SecondSortExpression",
                typeof(string),
                typeof(SortBehavior),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to true, so every column sorts unless it is set to false.
        /// </summary>
        public static readonly DependencyProperty CanUseSortProperty =
            DependencyProperty.RegisterAttached("CanUseSort",
                typeof (bool),
                typeof (SortBehavior),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Null means unsorted. After DoSort only the clicked column holds a value, because
        /// ResetSorting clears the rest first; a value preset before loading marks the initial sort
        /// column.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty =
            DependencyProperty.RegisterAttached("SortDirection",
                typeof (ListSortDirection?),
                typeof (SortBehavior),
                new FrameworkPropertyMetadata(null));

        #region ListView attached properties

        [AttachedPropertyBrowsableForType(typeof (ListView))]
        public static string GetBindingName(ListView element)
        {
            return (string) element.GetValue(BindingNameProperty);
        }

        [AttachedPropertyBrowsableForType(typeof (ListView))]
        public static void SetBindingName(ListView element, string value)
        {
            element.SetValue(BindingNameProperty, value);
        }

        /// <summary>
        /// Gets whether sorting should be enabled for this ListView.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof (ListView))]
        public static bool GetCanUserSortColumns(ListView element)
        {
            return (bool) element.GetValue(CanUserSortColumnsProperty);
        }

        /// <summary>
        /// Sets whether sorting should be enabled for this ListView.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof (ListView))]
        public static void SetCanUserSortColumns(ListView element, bool value)
        {
            element.SetValue(CanUserSortColumnsProperty, value);
        }

        #endregion

        #region GridViewColumn attached properties

        /// <summary>
        /// Gets whether a sort adorner should be shown for the selected Listview.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof (ListView))]
        public static bool GetShowAdorner(ListView element, bool value)
        {
            return (bool)element.GetValue(ShowAdornerProperty);
        }

        /// <summary>
        /// Sets whether a sort adorner should be shown for the selected Listview.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof (ListView))]
        public static void SetShowAdorner(ListView element, bool value)
        {
            element.SetValue(ShowAdornerProperty, value);
        }

        /// <summary>
        /// Gets the name of the property as it exists on the source data associated with a GridViewColumn of a GridView attached to the selected ListView.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof (GridViewColumn))]
        public static string GetSortExpression(GridViewColumn element)
        {
            return (string) element.GetValue(SortExpressionProperty);
        }

        /// <summary>
        /// Sets the name of the property as it exists on the source data associated with a GridViewColumn of a GridView attached to the selected ListView.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof (GridViewColumn))]
        public static void SetSortExpression(GridViewColumn element, string value)
        {
            element.SetValue(SortExpressionProperty, value);
        }

        /// <summary>
        /// Gets the name of the property as it exists on the source data associated with a GridViewColumn of a GridView attached to the selected ListView.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(GridViewColumn))]
        public static string GetSecondSortExpression(GridViewColumn element)
        {
            return (string)element.GetValue(SecondSortExpressionProperty);
        }

        /// <summary>
        /// Sets the name of the property as it exists on the source data associated with a GridViewColumn of a GridView attached to the selected ListView.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(GridViewColumn))]
        public static void SetSecondSortExpression(GridViewColumn element, string value)
        {
            element.SetValue(SecondSortExpressionProperty, value);
        }

        
        /// <summary>
        /// Gets whether sorting should be enabled for this GridViewColumn.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof (GridViewColumn))]
        public static bool GetCanUseSort(GridViewColumn element)
        {
            return (bool) element.GetValue(CanUseSortProperty);
        }

        /// <summary>
        /// Sets whether sorting should be enabled for this GridViewColumn.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof (GridViewColumn))]
        public static void SetCanUseSort(GridViewColumn element, bool value)
        {
            element.SetValue(CanUseSortProperty, value);
        }

        /// <summary>
        /// Gets the actual current sort direction associated with a GridViewColumn of a GridView attached to the selected ListView.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof (GridViewColumn))]
        public static ListSortDirection? GetSortDirection(GridViewColumn element)
        {
            return (ListSortDirection?) element.GetValue(SortDirectionProperty);
        }

        /// <summary>
        /// Sets the actual current sort direction associated with a GridViewColumn of a GridView attached to the selected ListView.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof (GridViewColumn))]
        public static void SetSortDirection(GridViewColumn element, ListSortDirection? value)
        {
            element.SetValue(SortDirectionProperty, value);
        }

        #endregion

        /// <summary>
        /// Ignores targets that are not ListViews. When the DataContext is not yet a
        /// SortableViewModel, registration is left to OnDataContextChanged.
        /// </summary>
        private static void OnBindingNameChange(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var listview = obj as ListView;
            if (listview == null)
                return;

            // Subscribing before the view model check lets registration happen later, when a view
            // model arrives as DataContext.
            listview.DataContextChanged += OnDataContextChanged;
            var sortableViewModel = listview.DataContext as SortableViewModel;
            if (sortableViewModel == null)
                return;

            // The old name is unregistered by passing a null callback; null or empty names are
            // skipped on both sides.
            string oldname = e.OldValue as String;
            string newname = e.NewValue as String;

            if (oldname != null && !oldname.Equals(string.Empty))
                sortableViewModel.RegisterRemoveViewSort(oldname, null);

            if (newname != null && !newname.Equals(string.Empty))
                sortableViewModel.RegisterRemoveViewSort(newname, () => ResetSorting(listview));
        }

        /// <summary>
        /// Moves the registration from the old view model to the new one under the current
        /// BindingName; does nothing while that name is empty.
        /// </summary>
        private static void OnDataContextChanged(Object obj, DependencyPropertyChangedEventArgs e)
        {
            var listview = obj as ListView;
            if (listview == null)
                return;

            string bindingName = GetBindingName(listview);
            
            if (bindingName == null || bindingName.Equals(string.Empty))
                return;

            var oldSortViewModel = e.OldValue as SortableViewModel;
            var newSortViewModel = e.NewValue as SortableViewModel;

            if (oldSortViewModel != null)
                oldSortViewModel.RegisterRemoveViewSort(bindingName, null);

            if (newSortViewModel != null)
                newSortViewModel.RegisterRemoveViewSort(bindingName, () => ResetSorting(listview));
        }

        /// <summary>
        /// Sets SortDirection to null on each sorted column and removes all SortDescriptions from
        /// the items view. The View must be a GridView, as the cast fails otherwise.
        /// </summary>
        private static void ResetSorting(ListView listView)
        {
            foreach (var column in from c in ((GridView) listView.View).Columns where GetSortDirection(c).HasValue select c)
                SetSortDirection(column, null);

            listView.Items.SortDescriptions.Clear();
        }

        /// <summary>
        /// The direct cast requires the target to be a ListView. If the list view is already loaded
        /// the initial sort runs at once; otherwise it waits for Loaded.
        /// </summary>
        private static void OnCanUserSortColumnsChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var listView = (ListView) d;
            if ((bool) e.NewValue)
            {
                if (!listView.IsLoaded)
                    listView.Loaded += OnLoaded;
                else
                    DoInitialSort(listView);

                // GridViewColumnHeader derives from ButtonBase, so header clicks bubble to the
                // list view as ButtonBase.ClickEvent; clicks from other buttons inside also arrive
                // and are filtered in OnColumnHeaderClick.
                listView.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnColumnHeaderClick));
            }
            else
            {
                // Delegates compare by target and method, so a fresh delegate for the same static
                // method removes the one added earlier.
                listView.RemoveHandler(ButtonBase.ClickEvent,
                    new RoutedEventHandler(OnColumnHeaderClick));
            }
        }

        /// <summary>
        /// Unsubscribes itself so the initial sort runs once for this subscription.
        /// </summary>
        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            var listView = (ListView) e.Source;
            listView.Loaded -= OnLoaded;
            DoInitialSort(listView);
        }

        /// <summary>
        /// The first column with a preset direction wins; DoSort then clears any other presets.
        /// </summary>
        private static void DoInitialSort(ListView listView)
        {
            GridViewColumn column = (from c in ((GridView) listView.View).Columns
                where GetSortDirection(c).HasValue
                select c).FirstOrDefault();

            // DoSort toggles the direction, so the preset is inverted first and then applied as given.
            if (column != null)
            {
                // Example: a preset of Descending is flipped to Ascending here, DoSort reads
                // Ascending and sets Descending, so the column ends with its preset.
                SetSortDirection(column, GetSortDirection(column) == ListSortDirection.Ascending
                    ? ListSortDirection.Descending
                    : ListSortDirection.Ascending);
                DoSort(listView, column);
            }
        }

        /// <summary>
        /// Acts only on clicks from a header that has a column allowing sorting; e.Source is the
        /// list view because the handler was added there.
        /// </summary>
        private static void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            var header = e.OriginalSource as GridViewColumnHeader;
            if (header != null && header.Column != null && GetCanUseSort(header.Column))
                DoSort((ListView) e.Source, header.Column);
        }

        /// <summary>
        /// Toggles the column's direction, Ascending to Descending and Descending or null to
        /// Ascending, then sorts either in the items view or in the view model, never both, since
        /// sortOnDataLevel is the negation of sortableViewModelAvailable.
        /// </summary>
        private static void DoSort(ListView listView, GridViewColumn newColumn)
        {
            var sortableViewModel = listView.DataContext as SortableViewModel;
            var bindingName = GetBindingName(listView);

            // The view model path needs both a SortableViewModel DataContext and a non-empty
            // BindingName; otherwise sorting happens in the ItemCollection.
            bool sortableViewModelAvailable = sortableViewModel != null && bindingName != null &&
                                              !bindingName.Equals(string.Empty);
            bool sortOnDataLevel = !sortableViewModelAvailable;

            // With no usable expression the click does nothing and the current sort stays in
            // place.
            var sortExpression = ResolveSortExpression(newColumn); // Source Content Name
            if (sortExpression != null && !sortExpression.Equals(string.Empty))
            {
                var newDir = ListSortDirection.Ascending;
                // The new direction must be read before ResetSorting, which sets every direction,
                // including this column's, back to null.
                if (GetSortDirection(newColumn) == ListSortDirection.Ascending)
                    newDir = ListSortDirection.Descending;

                ResetSorting(listView);

                // Set after the reset so this column is the only one carrying a direction.
                SetSortDirection(newColumn, newDir);

                if (sortOnDataLevel)
                {
                    // The primary description is added first so it takes precedence; the second
                    // only orders rows whose primary values are equal.
                    listView.Items.SortDescriptions.Add(new SortDescription(sortExpression, newDir));
                    var secondSortExpression = ResolveSecondSortExpression(newColumn);
                    if (secondSortExpression != null && secondSortExpression != string.Empty)
                        listView.Items.SortDescriptions.Add(new SortDescription(secondSortExpression, ListSortDirection.Ascending));
                }

                if (sortableViewModelAvailable)
                {
                    // Maps ListSortDirection onto the view model's own SortDirection; the items
                    // view keeps no SortDescriptions here, as ResetSorting cleared them.
                    if (newDir.Equals(ListSortDirection.Ascending))
                        sortableViewModel.ViewSort(bindingName, sortExpression, SortDirection.Ascending);
                    else if (newDir.Equals(ListSortDirection.Descending))
                        sortableViewModel.ViewSort(bindingName, sortExpression, SortDirection.Descending);
                }
            }
        }

        /// <summary>
        /// Returns SortExpression when set; otherwise the path of a DisplayMemberBinding of type
        /// Binding, and null when there is none. Example: a column bound to "Cells.[1]" with no
        /// SortExpression sorts by "Cells.[1]".
        /// </summary>
        private static string ResolveSortExpression(GridViewColumn column)
        {
            string sortExpression = GetSortExpression(column);
            if (string.IsNullOrEmpty(sortExpression))
            {
                Binding binfing = column.DisplayMemberBinding as Binding;
                if (binfing == null)
                    return null;

                return binfing.Path.Path;
            }

            return sortExpression;
        }

        /// <summary>
        /// Has no fallback; an empty or null value means no tie-breaker.
        /// </summary>
        private static string ResolveSecondSortExpression(GridViewColumn column)
        {
            string sortExpression = GetSecondSortExpression(column);
            return sortExpression;
        }
    }
}
