/*
 * Holds report data for UniversalExportData: a private DataTable of columns and rows, column
 * widths as percentages, a page orientation that defaults to portrait, and an optional chart
 * image. Section markers are ordinary rows whose first cell is SECTIONBEGIN, then "|" and a title,
 * and optionally "|" and a column count. Columns have to exist before rows carrying cells for them
 * are added. Explicit widths are accepted until their total reaches 100, and columns without one
 * share the remainder.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Media.Imaging;

namespace SolneDor.Controls.ViewModels.DataExport
{
    public class UniversalReportDataModel
    {
        /// <summary>
        /// Export code detects markers by this prefix at position 0 of a row's first cell.
        /// </summary>
        public const string SECTIONBEGIN = "[NEW_TABLE_SECTION]";

        public UniversalReportDataModel()
        {
            MapColumnsWidth = new Dictionary<int, int>();
            Datatable = new DataTable();
            Orientation = TableOrientation.Portrait;
        }

        public TableOrientation Orientation { get; set; }

        public BitmapSource ChartBitmap { get; set; }

        private DataTable Datatable { get; set; }

        private Dictionary<int, int> MapColumnsWidth { get; set; }

        private int TotalWidth()
        {
            var totalWidth = 0;
            foreach (var pair in MapColumnsWidth)
            {
                totalWidth += pair.Value;
            }
            return totalWidth;
        }

        private void SetColumnWidth(int columnID, int width)
        {
            // A negative id, a width outside 1..100, or a total already at 100 leaves the width
            // unset.
            if (columnID < 0 || width <= 0 || width > 100 || TotalWidth() >= 100)
            {
                return;
            }

            // A column keeps its first width, and a width that would push the total past 100 is
            // dropped: after 60, a request for 50 is ignored.
            if (!MapColumnsWidth.ContainsKey(columnID))
            {
                if (TotalWidth() + width <= 100)
                {
                    MapColumnsWidth.Add(columnID, width);
                }
            }
        }

        public int ColumnsCount()
        {
            return Datatable.Columns.Count;
        }

        public int RowsCount()
        {
            return Datatable.Rows.Count;
        }

        /// <summary>
        /// With 4 columns and only {0: 40} set, column 0 gets 40 and each other column gets (100 −
        /// 40) / (4 − 1) = 20. With no widths set, 3 columns get 100 / 3 = 33 each by integer
        /// division. With no columns, the result is 100.
        /// </summary>
        public int GetColumnWidth(int ColumnId)
        {
            var colWidth = 100;
            if (MapColumnsWidth.Count > 0)
            {
                if (MapColumnsWidth.ContainsKey(ColumnId))
                {
                    MapColumnsWidth.TryGetValue(ColumnId, out colWidth);
                }
                else
                {
                    if (Datatable.Columns.Count > 0)
                    {
                        colWidth = (100 - TotalWidth()) / (Datatable.Columns.Count - MapColumnsWidth.Count);
                    }
                }
            }
            else
            {
                if (Datatable.Columns.Count > 0)
                {
                    colWidth = 100 / Datatable.Columns.Count;
                }
            }
            return colWidth;
        }

        public DataRow GetRow(int rowId)
        {
            // An index at or past the row count returns null.
            if (rowId < RowsCount())
            {
                return Datatable.Rows[rowId];
            }
            return null;
        }

        public string GetColumnCaption(int colIndex)
        {
            var columnName = string.Empty;
            // An index past the last column yields an empty caption.
            if (colIndex < ColumnsCount())
            {
                columnName = Datatable.Columns[colIndex].Caption;
            }
            return columnName;
        }

        public void AddTableSection(string tableName)
        {
            AddRow(new object[] { SECTIONBEGIN + "|" + tableName});
        }

        public void AddTableSection(string tableName, int columnCount)
        {
            // The third part is the column count that the CSV export reads for this section.
            AddRow(new object[] {SECTIONBEGIN + "|" + tableName + "|" + columnCount.ToString()});
        }


        /// <summary>
        /// A blank name adds no column. The default width of -1 is ignored, so the column shares
        /// the leftover width.
        /// </summary>
        public void AddTableColumn(string columnName, int columnWidth = -1)
        {
            if (!string.IsNullOrWhiteSpace(columnName))
            {
                Datatable.Columns.Add(columnName);
            }
            SetColumnWidth(Datatable.Columns.Count - 1, columnWidth); //the newest column index is amount minus 1
        }

        private bool IsNewSection(DataRow row)
        {
            return row[0].ToString().IndexOf(SECTIONBEGIN) == 0;
        }

        /// <summary>
        /// Cells are matched to the columns in order, and a marker row's text goes into the first
        /// column.
        /// </summary>
        public void AddRow(params object[] cells)
        {
            Datatable.Rows.Add(cells);
        }
    }
}
