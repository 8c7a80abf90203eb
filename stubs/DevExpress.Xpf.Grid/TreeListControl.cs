// Stand-in for DevExpress.Xpf.Grid.TreeListControl with its TreeListView and TreeListColumn (DevExpress.Xpf.Grid),
// built on WPF's TreeView: each node shows its row's column values side by side, with the row's children (the
// view's ChildNodesPath) as nodes under it. The view expands or collapses every node and raises RowDoubleClick for a
// double click on a node; the control keeps its selected row in the bound SelectedItems list and hides the nodes of
// the rows that don't fit its FixedFilter (leaving the rows' collection and its shared view as they are).
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.Grid
{
    public class TreeListControl : TreeView
    {
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
            nameof(SelectedItems), typeof(IList), typeof(TreeListControl));

        private TreeListView view;
        private CriteriaOperator fixedFilter;

        public ObservableCollection<TreeListColumn> Columns { get; } = new ObservableCollection<TreeListColumn>();

        public TreeListView View
        {
            get => view;
            set
            {
                view = value;
                view.Control = this;
            }
        }

        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        // A tree view selects one node at a time, whatever the mode.
        public MultiSelectMode SelectionMode { get; set; }

        // Enables the user's own filter, which the stand-in has none of; the fixed filter always applies.
        public bool IsFilterEnabled { get; set; }

        // Applies to the top-level rows, whose nodes it hides where they don't fit; null shows them all.
        public CriteriaOperator FixedFilter
        {
            get => fixedFilter;
            set
            {
                fixedFilter = value;
                foreach (var item in Items)
                {
                    if (ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem node)
                    {
                        ShowIfFits(node, item);
                    }
                }
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // AutoWidth shares the width equally between the cells.
            var cells = new FrameworkElementFactory(View?.AutoWidth == true ? typeof(UniformGrid) : typeof(StackPanel));
            cells.SetValue(View?.AutoWidth == true ? UniformGrid.RowsProperty : StackPanel.OrientationProperty,
                View?.AutoWidth == true ? (object)1 : Orientation.Horizontal);
            foreach (var column in Columns)
            {
                var cell = new FrameworkElementFactory(typeof(TextBlock));
                cell.SetBinding(TextBlock.TextProperty, new Binding(column.FieldName));
                cell.SetValue(MarginProperty, new Thickness(0, 0, 12, 0));
                cells.AppendChild(cell);
            }

            ItemTemplate = new HierarchicalDataTemplate
            {
                VisualTree = cells,
                ItemsSource = View?.ChildNodesPath == null ? null : new Binding(View.ChildNodesPath)
            };
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ShowIfFits((TreeViewItem)element, item);
        }

        private void ShowIfFits(TreeViewItem node, object item) =>
            node.Visibility = fixedFilter == null || fixedFilter.Fit(item) ? Visibility.Visible : Visibility.Collapsed;

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            SelectedItems?.Clear();
            if (e.NewValue != null)
            {
                SelectedItems?.Add(e.NewValue);
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (RowClick.IsOnRow<TreeViewItem>(e, this))
            {
                View?.OnRowDoubleClick();
            }
        }
    }

    public class TreeListView : DependencyObject
    {
        internal TreeListControl Control;

        public event RowDoubleClickEventHandler RowDoubleClick;

        public bool AutoWidth { get; set; }

        // The property of a row that holds its child rows; without it the rows have none.
        public string ChildNodesPath { get; set; }

        public void ExpandAllNodes() => SetExpanded(Control, true);

        public void CollapseAllNodes() => SetExpanded(Control, false);

        internal void OnRowDoubleClick() => RowDoubleClick?.Invoke(this, new RowDoubleClickEventArgs());

        private static void SetExpanded(ItemsControl parent, bool expanded)
        {
            foreach (var item in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem node)
                {
                    node.IsExpanded = expanded;
                    // An expanded node makes its children's nodes on layout.
                    node.UpdateLayout();
                    SetExpanded(node, expanded);
                }
            }
        }
    }

    // A column: the property of the rows that its cells show.
    public class TreeListColumn
    {
        public string FieldName { get; set; }
    }
}
