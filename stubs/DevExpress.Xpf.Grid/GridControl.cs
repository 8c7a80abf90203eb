// Stand-in for DevExpress.Xpf.Grid.GridControl with its GridColumn and master-detail descriptor (DevExpress.Xpf.Grid),
// built on WPF's DataGrid: the grid shows the rows of its ItemsSource in its columns (or in columns made from the
// rows' properties when it is given none), addresses rows by their visible index, and on ExpandMasterRow shows a
// row's detail grid, made like the descriptor's grid and bound to the row's ItemsSourcePath. Its view is a TableView.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid.Native;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]
[assembly: XmlnsPrefix("http://schemas.devexpress.com/winfx/2008/xaml/grid", "dxg")]

namespace DevExpress.Xpf.Grid
{
    public class GridControl : DataGrid
    {
        public static readonly DependencyProperty DetailDescriptorProperty = DependencyProperty.Register(
            nameof(DetailDescriptor), typeof(DataControlDetailDescriptor), typeof(GridControl),
            new PropertyMetadata(null, (d, e) => ((GridControl)d).RowDetailsTemplate = e.NewValue == null
                ? null
                : new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(ContentControl)) }));

        private TableView view;

        public GridControl()
        {
            CanUserAddRows = false;
            // Master rows start collapsed.
            RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.Collapsed;
            View = new TableView();
        }

        // A detail grid: the same columns as the grid of the descriptor it is made from.
        public GridControl(IDataControlOriginationElement item)
            : this()
        {
            foreach (var column in ((DataControlDetailDescriptor)item).DataControl.Columns.OfType<GridColumn>())
            {
                var copy = new GridColumn { Header = column.Header, FieldName = column.FieldName, EditSettings = column.EditSettings };
                ((DataGridColumn)copy).Width = ((DataGridColumn)column).Width;
                Columns.Add(copy);
            }
        }

        public TableView View
        {
            get => view;
            set
            {
                view = value;
                view.Grid = this;
            }
        }

        public DataControlDetailDescriptor DetailDescriptor
        {
            get => (DataControlDetailDescriptor)GetValue(DetailDescriptorProperty);
            set => SetValue(DetailDescriptorProperty, value);
        }

        public int VisibleRowCount => Items.Count;

        public IList VisibleItems => Items;

        // A row's handle is its visible index.
        public int GetRowHandleByVisibleIndex(int visibleIndex) => visibleIndex;

        public object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < Items.Count ? Items[rowHandle] : null;

        public void ExpandMasterRow(int rowHandle) => SetDetailsVisibility(rowHandle, Visibility.Visible);

        public void CollapseMasterRow(int rowHandle) => SetDetailsVisibility(rowHandle, Visibility.Collapsed);

        private void SetDetailsVisibility(int rowHandle, Visibility visibility)
        {
            var row = GetRow(rowHandle);
            if (row != null && DetailDescriptor != null)
            {
                SetDetailsVisibilityForItem(row, visibility);
            }
        }

        protected override void OnLoadingRowDetails(DataGridRowDetailsEventArgs e)
        {
            base.OnLoadingRowDetails(e);
            var descriptor = DetailDescriptor;
            // Made through the descriptor grid's own type, so a derived grid's detail is of that type too.
            var detail = (GridControl)Activator.CreateInstance(descriptor.DataControl.GetType(), descriptor);
            detail.SetBinding(ItemsSourceProperty, new Binding(descriptor.ItemsSourcePath) { Source = e.Row.Item });
            ((ContentControl)e.DetailsElement).Content = detail;
        }

        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            // Columns are made from the rows only where the grid was given none.
            e.Cancel = Columns.OfType<GridColumn>().Any();
            base.OnAutoGeneratingColumn(e);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (RowClick.IsOnRow<DataGridRow>(e, this))
            {
                View.OnRowDoubleClick();
            }
        }
    }

    // A column that shows its rows' FieldName property, formatted by its edit settings; its header is the field
    // name unless one is given.
    public class GridColumn : DataGridTextColumn
    {
        private string fieldName;
        private GridColumnWidth width;
        private DateEditSettings editSettings;

        public string FieldName
        {
            get => fieldName;
            set
            {
                fieldName = value;
                Header = Header ?? value;
                Bind();
            }
        }

        public new GridColumnWidth Width
        {
            get => width;
            set
            {
                width = value;
                base.Width = new DataGridLength(value.Value,
                    value.UnitType == GridColumnUnitType.Star ? DataGridLengthUnitType.Star : DataGridLengthUnitType.Pixel);
            }
        }

        public DateEditSettings EditSettings
        {
            get => editSettings;
            set
            {
                editSettings = value;
                Bind();
            }
        }

        private void Bind() => Binding = new Binding(fieldName)
        {
            Mode = BindingMode.OneWay,
            StringFormat = editSettings == null ? null : "{0:" + editSettings.DisplayFormat + "}"
        };
    }

    // The detail of a master row: the grid to show it in, bound to the row's ItemsSourcePath.
    public class DataControlDetailDescriptor : IDataControlOriginationElement
    {
        public string ItemsSourcePath { get; set; }

        public GridControl DataControl { get; set; }
    }

    // The containers of a master row's detail that a detail view is made with (061's SimpleTableView passes them
    // on); the stand-in keeps a row's detail in the DataGrid's row details, so they hold nothing.
    public class MasterNodeContainer
    {
    }

    public class MasterRowsContainer
    {
    }

    // The arguments of a view's ShowingEditor: the row whose cell editor is about to open. 061's SimpleGridControl
    // has a handler for them that no XAML wires, so no view raises the event.
    public class ShowingEditorEventArgs : EventArgs
    {
        public ShowingEditorEventArgs(object row)
        {
            Row = row;
        }

        public object Row { get; }
    }
}
