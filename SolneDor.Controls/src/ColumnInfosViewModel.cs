/*
 * Keeps the layout state of a table's columns: width, visibility and display order, with one
 * TableColumnInfos per column. The list holds seven columns, or nine when a merged alarm system
 * list is requested. The ColumnInfo01 to ColumnInfo09 properties point to the same objects as the
 * list. The Init methods load saved widths and orders and set the active column count. The Get
 * methods read the current state back out as arrays, using that count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SolneDor.Controls
{
    public class ColumnInfosViewModel : DependencyObject
    {
        public TableColumnInfos ColumnInfo01 { get; set; }
        public TableColumnInfos ColumnInfo02 { get; set; }
        public TableColumnInfos ColumnInfo03 { get; set; }
        public TableColumnInfos ColumnInfo04 { get; set; }
        public TableColumnInfos ColumnInfo05 { get; set; }
        public TableColumnInfos ColumnInfo06 { get; set; }
        public TableColumnInfos ColumnInfo07 { get; set; }
        public TableColumnInfos ColumnInfo08 { get; set; }
        public TableColumnInfos ColumnInfo09 { get; set; }
        /// <summary>
        /// The active column count, set by InitColumnWidth or InitOrders. Every Get method sizes
        /// its array from it. Before either Init call it is zero, and the arrays come back empty.
        /// </summary>
        int _numberOfColumns;
        List<TableColumnInfos> _columnList = new List<TableColumnInfos>();

        public ColumnInfosViewModel() : this(false) { }

        public ColumnInfosViewModel(bool mergedAlarmSystemList)
        {
            // List index i always holds the info created with TableColumnInfos(i). The Init and
            // Get methods rely on this index for each column.
            _columnList = new List<TableColumnInfos>();
            _columnList.Add(ColumnInfo01 = new TableColumnInfos(0));
            _columnList.Add(ColumnInfo02 = new TableColumnInfos(1));
            _columnList.Add(ColumnInfo03 = new TableColumnInfos(2));
            _columnList.Add(ColumnInfo04 = new TableColumnInfos(3));
            _columnList.Add(ColumnInfo05 = new TableColumnInfos(4));
            _columnList.Add(ColumnInfo06 = new TableColumnInfos(5));
            _columnList.Add(ColumnInfo07 = new TableColumnInfos(6));
            // Without the merged list, ColumnInfo08 and ColumnInfo09 stay null and the list has
            // seven entries.
            if (mergedAlarmSystemList)
            {
                _columnList.Add(ColumnInfo08 = new TableColumnInfos(7));
                _columnList.Add(ColumnInfo09 = new TableColumnInfos(8));
            }
        }

        /// <summary>
        /// Gives each column whose Header equals headers[i] the display position i. Every matching
        /// info is updated, not just the first. A header with no match is only written to the
        /// console.
        /// </summary>
        public void OnColumnOrderChanged(string[] headers)
        {
            for (int i = 0; i < headers.Length; i++)
            {
                bool found = false;
                foreach (TableColumnInfos info in _columnList)
                {
                    if (info.Header.Equals(headers[i]))
                    {
                        if (info.OrderIndex != i)
                        {
                            info.OrderIndex = i;
                        }
                        found = true;
                    }
                }

                if (!found)
                {
                    Console.WriteLine("UpdateColumnOrder: Column not found: " + headers[i]);
                }
            }
        }

        /// <summary>
        /// numberOfColumns must not be larger than the list size or the length of
        /// defaultColumnWidths. A saved width is used when it exists and is not negative. Example:
        /// model {120, -1} with defaults {100, 80, 60} and a count of 3 gives the widths 120, 80
        /// and 60.
        /// </summary>
        public void InitColumnWidth(int numberOfColumns, int[] model, int[] defaultColumnWidths)
        {
            _numberOfColumns = numberOfColumns;
            for (int i = 0; i < numberOfColumns; i++)
            {
                if (i >= numberOfColumns || model == null || model.Length <= i || model[i] < 0)
                {
                    this._columnList[i].Width = defaultColumnWidths[i];
                }
                else
                {
                    this._columnList[i].Width = model[i];
                }
            }
        }

        /// <summary>
        /// Returns the visibility of the column that sits at display position order. It is false
        /// when no column has that position. When several have it, the last one found wins.
        /// </summary>
        private bool GetColumnVisibilityByColumnOrder(int order)
        {
            bool visible = false;
            for (int i = 0; i < _numberOfColumns; i++)
            {
                if (_columnList[i].OrderIndex == order)
                {
                    visible = _columnList[i].Visible;
                }
            }

            return visible;
        }

        /// <summary>
        /// The array is indexed by display position, not by column index.
        /// </summary>
        public bool[] GetVisibilityList()
        {
            bool[] visibility = new bool[_numberOfColumns];

            for (int i = 0; i < _numberOfColumns; i++)
            {
                visibility[i] = this.GetColumnVisibilityByColumnOrder(i);
            }

            return visibility;
        }

        /// <summary>
        /// Unlike the visibility list, this array is indexed by column index.
        /// </summary>
        public int[] GetWidths()
        {
            int[] width = new int[_numberOfColumns];

            for (int i = 0; i < _numberOfColumns; i++)
            {
                width[i] = _columnList[i].Width;
            }

            return width;
        }

        /// <summary>
        /// Returns the column index at display position order, or -1 when no column has that
        /// position.
        /// </summary>
        private int FindColumnByOrder(int order)
        {
            int column = -1;
            for (int i = 0; i < _numberOfColumns; i++)
            {
                if (_columnList[i].OrderIndex == order)
                {
                    column = i;
                }
            }

            return column;
        }

        /// <summary>
        /// Entry i is the column index shown at position i, which is the same form that InitOrders
        /// reads.
        /// </summary>
        public int[] GetColumnOrders()
        {
            int[] orders = new int[_numberOfColumns];
            for (int i = 0; i < _numberOfColumns; i++)
            {
                orders[i] = this.FindColumnByOrder(i);
            }

            return orders;
        }

        /// <summary>
        /// orders[j] names the column shown at position j, so that column gets OrderIndex j.
        /// Example: {2, 0, 1} puts column 2 first, column 0 second and column 1 third.
        /// GetColumnOrders then returns {2, 0, 1} again. Columns that orders does not list keep
        /// their current OrderIndex.
        /// </summary>
        public void InitOrders(int numberOfColumns, int[] orders)
        {
            _numberOfColumns = numberOfColumns;
            for (int i = 0; i < numberOfColumns; i++)
            {
                for (int j = 0; j < numberOfColumns; j++)
                {
                    if (j < orders.Count())
                    {
                        if (i == orders[j])
                        {
                            this._columnList[i].OrderIndex = j;
                        }
                    }
                }
            }
        }
    }
}
