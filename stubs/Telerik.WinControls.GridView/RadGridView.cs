// Stand-in for Telerik UI for WinForms' RadGridView (Telerik.WinControls.GridView), built on the Windows
// Forms DataGridView. Rows are Telerik-style row objects with cells by column name; the grid shows each
// added row, keeps them sorted by its sort descriptors, and raises the current-row and formatting events,
// applying the colours a formatting handler chooses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Data;

namespace Telerik.WinControls.UI
{
    public enum GridViewAutoSizeColumnsMode { None, Fill }
    public enum GridUINotifyAction { DataChanged, Reset }

    public class RadGridView : DataGridView
    {
        private readonly GridViewRowCollection rows;
        private readonly GridTableElement table;
        private readonly Dictionary<DataGridViewCell, GridCellElement> cellElements = new Dictionary<DataGridViewCell, GridCellElement>();
        private GridViewRowInfo lastCurrent;
        private BaseGridBehavior behavior;

        public event CurrentRowChangedEventHandler CurrentRowChanged;
        public event RowFormattingEventHandler RowFormatting;
        public event RowFormattingEventHandler ViewRowFormatting;
        public new event CellFormattingEventHandler CellFormatting;

        public RadGridView()
        {
            rows = new GridViewRowCollection(this);
            table = new GridTableElement(this);
            MasterTemplate = new GridViewTemplate();
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            RowTemplate.Height = 35;
            GridBehavior = new BaseGridBehavior();
        }

        public GridViewTemplate MasterTemplate { get; private set; }
        public GridViewTemplate MasterGridViewTemplate { get { return MasterTemplate; } }
        public object MasterView { get { return this; } }
        public new GridViewRowCollection Rows { get { return rows; } }
        public GridTableElement TableElement { get { return table; } }
        public GridTableElement GridElement { get { return table; } }
        public GridTableElement CurrentView { get { return table; } }
        public GridTableElement GridViewElement { get { return table; } }
        public GridRootElement RootElement { get { return table.RootElement; } }
        public ComponentElementTree ElementTree { get { return table.ElementTree; } }
        public GridNavigator GridNavigator { get { return new GridNavigator(this); } }
        public bool ShowGroupPanel { get; set; }
        public bool EnableAlternatingRowColor { get; set; }
        public new int RowCount { get { return base.Rows.Count; } }

        public BaseGridBehavior GridBehavior
        {
            get { return behavior; }
            set { behavior = value; behavior.Attach(this); }
        }

        public new GridViewRowInfo CurrentRow { get { return base.CurrentRow == null ? null : (GridViewRowInfo)base.CurrentRow.Tag; } }

        public List<GridViewRowInfo> SelectedRows
        {
            get
            {
                var selected = new List<GridViewRowInfo>();
                foreach (DataGridViewRow row in base.SelectedRows) selected.Add((GridViewRowInfo)row.Tag);
                return selected;
            }
        }

        internal DataGridViewRow ViewRowOf(GridViewRowInfo info)
        {
            foreach (DataGridViewRow row in base.Rows)
                if (row.Tag == info) return row;
            return null;
        }

        /// <summary>Shows a new row, then keeps the rows in the order of the sort descriptors.</summary>
        internal void ShowRow(GridViewRowInfo info)
        {
            info.Grid = this;
            var values = new object[Columns.Count];
            foreach (DataGridViewColumn column in Columns) values[column.Index] = info.Cells[column.Name].Value;
            DataGridViewRow row = base.Rows[base.Rows.Add(values)];
            row.Tag = info;
            ApplySort();
            if (info.IsCurrent) info.IsCurrent = true;
        }

        internal void ApplySort()
        {
            if (!MasterTemplate.EnableSorting) return;
            foreach (SortDescriptor sort in MasterTemplate.SortDescriptors)
                if (Columns.Contains(sort.PropertyName))
                    Sort(Columns[sort.PropertyName], sort.Direction);
        }

        internal void ClearRows()
        {
            base.Rows.Clear();
            cellElements.Clear();
        }

        internal GridCellElement CellElement(DataGridViewCell cell)
        {
            GridCellElement element;
            if (!cellElements.TryGetValue(cell, out element))
                cellElements[cell] = element = new GridDataCellElement((GridViewRowInfo)cell.OwningRow.Tag);
            return element;
        }

        internal GridCellElement ElementAt(Point location)
        {
            HitTestInfo hit = HitTest(location.X, location.Y);
            if (hit.RowIndex < 0) return null;
            if (hit.ColumnIndex < 0) return new GridRowHeaderCellElement((GridViewRowInfo)base.Rows[hit.RowIndex].Tag);
            return CellElement(base.Rows[hit.RowIndex].Cells[hit.ColumnIndex]);
        }

        internal GridCellElement CurrentCellElement { get { return CurrentCell == null ? null : CellElement(CurrentCell); } }

        protected override void OnCurrentCellChanged(EventArgs e)
        {
            base.OnCurrentCellChanged(e);
            GridViewRowInfo current = CurrentRow;
            if (current == lastCurrent) return;
            GridViewRowInfo old = lastCurrent;
            lastCurrent = current;
            if (CurrentRowChanged != null) CurrentRowChanged(this, new CurrentRowChangedEventArgs(old, current));
        }

        protected override void OnRowPrePaint(DataGridViewRowPrePaintEventArgs e)
        {
            DataGridViewRow row = base.Rows[e.RowIndex];
            if (RowFormatting != null && row.Tag != null)
            {
                var element = new GridRowElement((GridViewRowInfo)row.Tag) { IsSelected = row.Selected, IsCurrent = row == base.CurrentRow, IsOdd = e.RowIndex % 2 == 1 };
                RowFormatting(this, new RowFormattingEventArgs(element));
                if (element.DrawFill && row.DefaultCellStyle.BackColor != element.BackColor) row.DefaultCellStyle.BackColor = element.BackColor;
            }
            base.OnRowPrePaint(e);
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (CellFormatting != null && e.RowIndex >= 0 && e.ColumnIndex >= 0 && base.Rows[e.RowIndex].Tag != null)
                CellFormatting(this, new CellFormattingEventArgs(CellElement(base.Rows[e.RowIndex].Cells[e.ColumnIndex])));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (ViewRowFormatting != null)
            {
                var header = new GridTableHeaderRowElement();
                ViewRowFormatting(this, new RowFormattingEventArgs(header));
                if (header.DrawFill && ColumnHeadersDefaultCellStyle.BackColor != header.BackColor)
                {
                    EnableHeadersVisualStyles = false;
                    ColumnHeadersDefaultCellStyle.BackColor = header.BackColor;
                    ColumnHeadersDefaultCellStyle.ForeColor = header.ForeColor;
                }
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e) { behavior.OnMouseDown(e); }
        protected override void OnMouseMove(MouseEventArgs e) { behavior.OnMouseMove(e); }
        internal void BaseMouseDown(MouseEventArgs e) { base.OnMouseDown(e); }
        internal void BaseMouseMove(MouseEventArgs e) { base.OnMouseMove(e); }
    }

    public class GridViewTemplate
    {
        public bool EnableSorting { get; set; }
        public bool AllowRowReorder { get; set; }
        public bool AllowRowResize { get; set; }
        public bool ShowRowHeaderColumn { get; set; }
        public GridViewAutoSizeColumnsMode AutoSizeColumnsMode { get; set; }
        public Collection<SortDescriptor> SortDescriptors { get; } = new Collection<SortDescriptor>();
    }

    public class GridViewCellInfo
    {
        private readonly GridViewRowInfo row;
        private readonly string column;
        private object value;

        internal GridViewCellInfo(GridViewRowInfo row, string column)
        {
            this.row = row;
            this.column = column;
        }

        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                DataGridViewRow viewRow = row.Grid == null ? null : row.Grid.ViewRowOf(row);
                if (viewRow != null) viewRow.Cells[column].Value = value;
            }
        }
    }

    /// <summary>A row's cells by column name; a name the grid has no column for gives null.</summary>
    public class GridViewCellInfoCollection
    {
        private readonly GridViewRowInfo row;
        private readonly Dictionary<string, GridViewCellInfo> cells = new Dictionary<string, GridViewCellInfo>(StringComparer.OrdinalIgnoreCase);

        internal GridViewCellInfoCollection(GridViewRowInfo row) { this.row = row; }

        public GridViewCellInfo this[string name]
        {
            get
            {
                GridViewCellInfo cell;
                if (!cells.TryGetValue(name, out cell))
                {
                    if (!row.Owner.Columns.Contains(name)) return null;
                    cells[name] = cell = new GridViewCellInfo(row, row.Owner.Columns[name].Name);
                }
                return cell;
            }
        }
    }

    public class GridViewRowInfo
    {
        private bool isCurrent;

        public GridViewRowInfo(object viewInfo)
        {
            Owner = (RadGridView)viewInfo;
            Cells = new GridViewCellInfoCollection(this);
        }

        internal RadGridView Owner { get; private set; }
        internal RadGridView Grid { get; set; }
        public GridViewCellInfoCollection Cells { get; private set; }

        public bool IsCurrent
        {
            get { return Grid != null ? Grid.CurrentRow == this : isCurrent; }
            set
            {
                isCurrent = value;
                DataGridViewRow row = Grid == null ? null : Grid.ViewRowOf(this);
                if (value && row != null && row.Visible) Grid.CurrentCell = row.Cells[FirstVisible(Grid)];
            }
        }

        public bool IsSelected
        {
            get { DataGridViewRow row = Grid == null ? null : Grid.ViewRowOf(this); return row != null && row.Selected; }
            set { DataGridViewRow row = Grid == null ? null : Grid.ViewRowOf(this); if (row != null) row.Selected = value; }
        }

        private static int FirstVisible(RadGridView grid)
        {
            foreach (DataGridViewColumn column in grid.Columns) if (column.Visible) return column.Index;
            return 0;
        }
    }

    public class GridViewDataRowInfo : GridViewRowInfo
    {
        public GridViewDataRowInfo(object viewInfo) : base(viewInfo) { }
    }

    public class GridViewRowCollection : IEnumerable<GridViewRowInfo>
    {
        private readonly RadGridView grid;
        private readonly List<GridViewRowInfo> rows = new List<GridViewRowInfo>();

        internal GridViewRowCollection(RadGridView grid) { this.grid = grid; }

        public int Count { get { return rows.Count; } }
        public GridViewRowInfo this[int index] { get { return rows[index]; } }

        public void Add(GridViewRowInfo row)
        {
            rows.Add(row);
            grid.ShowRow(row);
        }

        public void Clear()
        {
            rows.Clear();
            grid.ClearRows();
        }

        public IEnumerator<GridViewRowInfo> GetEnumerator() { return rows.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return rows.GetEnumerator(); }
    }

    public class GridViewTextBoxColumn : DataGridViewTextBoxColumn
    {
        public GridViewTextBoxColumn(string uniqueName, string fieldName)
        {
            Name = uniqueName;
            DataPropertyName = fieldName;
            HeaderText = uniqueName;
        }

        public bool IsVisible { get { return Visible; } set { Visible = value; } }
    }

    public class GridViewDecimalColumn : GridViewTextBoxColumn
    {
        public GridViewDecimalColumn(string uniqueName, string fieldName) : base(uniqueName, fieldName) { }
    }

    public class GridViewDateTimeColumn : GridViewTextBoxColumn
    {
        public GridViewDateTimeColumn(string uniqueName, string fieldName) : base(uniqueName, fieldName) { }
    }

    public class GridViewImageColumn : DataGridViewImageColumn
    {
        public GridViewImageColumn(string uniqueName, string fieldName)
        {
            Name = uniqueName;
            DataPropertyName = fieldName;
            HeaderText = uniqueName;
            ImageLayout = DataGridViewImageCellLayout.Zoom;
            DefaultCellStyle.NullValue = null;
        }

        public bool IsVisible { get { return Visible; } set { Visible = value; } }
    }

    public class GridNavigator
    {
        private readonly RadGridView grid;
        internal GridNavigator(RadGridView grid) { this.grid = grid; }

        public void SelectLastRow()
        {
            GridViewRowInfo last = null;
            foreach (DataGridViewRow row in grid.ViewRows()) last = (GridViewRowInfo)row.Tag;
            if (last != null) last.IsCurrent = true;
        }
    }

    public class ComponentElementTree
    {
        private readonly RadGridView grid;
        internal ComponentElementTree(RadGridView grid) { this.grid = grid; }
        public Control Control { get { return grid; } }
        public RadElement GetElementAtPoint(Point point) { return grid.ElementAt(point); }
    }

    public class GridTableElement : RadElement
    {
        private readonly RadGridView grid;
        internal GridTableElement(RadGridView grid)
        {
            this.grid = grid;
            ElementTree = new ComponentElementTree(grid);
            RootElement = new GridRootElement(ElementTree);
        }

        public ComponentElementTree ElementTree { get; private set; }
        public GridRootElement RootElement { get; private set; }
        public bool IsInEditMode { get { return grid.IsCurrentCellInEditMode; } }
        public GridCellElement CurrentCell { get { return grid.CurrentCellElement; } }

        public int RowHeight
        {
            get { return grid.RowTemplate.Height; }
            set { grid.RowTemplate.Height = value; foreach (DataGridViewRow row in grid.ViewRows()) row.Height = value; }
        }

        public void ScrollToRow(GridViewRowInfo row)
        {
            DataGridViewRow viewRow = grid.ViewRowOf(row);
            if (viewRow != null && viewRow.Visible) grid.FirstDisplayedScrollingRowIndex = viewRow.Index;
        }

        public void Update(GridUINotifyAction action)
        {
            grid.ApplySort();
            grid.Invalidate();
        }
    }

    public class GridRootElement : RootRadElement
    {
        internal GridRootElement(ComponentElementTree tree) { ElementTree = tree; }
        public ComponentElementTree ElementTree { get; private set; }
    }

    public class GridCellElement : RadElement
    {
        internal GridCellElement(GridViewRowInfo row) { RowInfo = row; }
        public GridViewRowInfo RowInfo { get; private set; }
        public bool AllowDrag { get; set; }
        public bool DrawFill { get; set; }
    }

    public class GridDataCellElement : GridCellElement
    {
        internal GridDataCellElement(GridViewRowInfo row) : base(row) { }
    }

    public class GridRowHeaderCellElement : GridCellElement
    {
        internal GridRowHeaderCellElement(GridViewRowInfo row) : base(row) { }
    }

    public class GridRowElement : RadElement
    {
        internal GridRowElement(GridViewRowInfo row) { RowInfo = row; }
        public GridViewRowInfo RowInfo { get; private set; }
        public bool IsSelected { get; internal set; }
        public bool IsCurrent { get; internal set; }
        public bool IsOdd { get; internal set; }
        public bool DrawFill { get; set; }
        public bool DrawBorder { get; set; }
        public bool DrawBorderOnTop { get; set; }
        public int NumberOfColors { get; set; }
        public Font Font { get; set; }
        public Color BorderColor { get; set; }
        public Color BorderBottomColor { get; set; }
        public Color HorizontalLineColor { get; set; }
        public float BorderWidth { get; set; }
        public BorderBoxStyle BorderBoxStyle { get; set; }
        public GradientStyles BorderGradientStyle { get; set; }
    }

    public class GridTableHeaderRowElement : GridRowElement
    {
        internal GridTableHeaderRowElement() : base(null) { }
    }

    public delegate void CurrentRowChangedEventHandler(object sender, CurrentRowChangedEventArgs e);

    public class CurrentRowChangedEventArgs : EventArgs
    {
        public CurrentRowChangedEventArgs(GridViewRowInfo oldRow, GridViewRowInfo currentRow)
        {
            OldRow = oldRow;
            CurrentRow = currentRow;
        }
        public GridViewRowInfo OldRow { get; private set; }
        public GridViewRowInfo CurrentRow { get; private set; }
    }

    public delegate void RowFormattingEventHandler(object sender, RowFormattingEventArgs e);

    public class RowFormattingEventArgs : EventArgs
    {
        public RowFormattingEventArgs(GridRowElement rowElement) { RowElement = rowElement; }
        public GridRowElement RowElement { get; private set; }
    }

    public delegate void CellFormattingEventHandler(object sender, CellFormattingEventArgs e);

    public class CellFormattingEventArgs : EventArgs
    {
        public CellFormattingEventArgs(GridCellElement cellElement) { CellElement = cellElement; }
        public GridCellElement CellElement { get; private set; }
    }

    /// <summary>How the grid answers the mouse; a subclass may act before or after the grid.</summary>
    public class BaseGridBehavior
    {
        public RadGridView GridControl { get; private set; }
        public GridTableElement GridViewElement { get { return GridControl.TableElement; } }
        internal void Attach(RadGridView grid) { GridControl = grid; }
        public virtual bool OnMouseDown(MouseEventArgs e) { GridControl.BaseMouseDown(e); return false; }
        public virtual bool OnMouseMove(MouseEventArgs e) { GridControl.BaseMouseMove(e); return false; }
    }

    internal static class GridExtensions
    {
        internal static IEnumerable<DataGridViewRow> ViewRows(this DataGridView grid)
        {
            foreach (DataGridViewRow row in grid.Rows) yield return row;
        }
    }
}

namespace Telerik.WinControls.UI.Localization
{
    /// <summary>The texts the grid shows, asked of LocalizationProvider&lt;RadGridLocalizationProvider&gt;.</summary>
    public class RadGridLocalizationProvider : Telerik.WinControls.Localization.LocalizationProvider<RadGridLocalizationProvider>
    {
    }
}
