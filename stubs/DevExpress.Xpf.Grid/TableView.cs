// Stand-in for DevExpress.Xpf.Grid.TableView (DevExpress.Xpf.Grid), the view of the stand-in GridControl: it raises
// RowDoubleClick for a double click on one of the grid's rows, holds the search control whose resources 061 extends,
// and exports the grid's rows as they are shown (the shown columns' headers, then each visible row's cell texts) to
// a CSV file, or to a PDF file through PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.XtraPrinting;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DevExpress.Xpf.Grid
{
    public class TableView : DependencyObject
    {
        private const double PageMargin = 40, LineHeight = 12;

        internal GridControl Grid;

        public TableView()
        {
        }

        public TableView(MasterNodeContainer masterRootNode, MasterRowsContainer masterRootDataItem,
            DataControlDetailDescriptor detailDescriptor)
        {
        }

        public event RowDoubleClickEventHandler RowDoubleClick;

        public Control SearchControl { get; } = new Control();

        // The rows are written as the grid shows them (WYSIWYG, the one export type), comma-separated.
        public void ExportToCsv(string filePath, CsvExportOptionsEx options)
        {
            File.WriteAllLines(filePath,
                ShownCells(options.SkipEmptyRows, options.SkipEmptyColumns).Select(row => string.Join(",", row.Select(Quote))),
                Encoding.UTF8);
        }

        // The shown rows as lines of text, the columns side by side at equal widths, over as many pages as they take.
        public void ExportToPdf(string filePath)
        {
            // PDFsharp finds Windows' own fonts (Arial) where it is told to.
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            var document = new PdfDocument();
            var font = new XFont("Arial", 9);
            XGraphics graphics = null;
            double y = 0, columnWidth = 0, pageHeight = 0;
            foreach (var row in ShownCells(false, false))
            {
                if (graphics == null || y > pageHeight - PageMargin)
                {
                    var page = document.AddPage();
                    graphics = XGraphics.FromPdfPage(page);
                    pageHeight = page.Height.Point;
                    columnWidth = (page.Width.Point - 2 * PageMargin) / Math.Max(1, row.Length);
                    y = PageMargin;
                }

                for (var i = 0; i < row.Length; i++)
                {
                    graphics.DrawString(row[i], font, XBrushes.Black, PageMargin + i * columnWidth, y);
                }

                y += LineHeight;
            }

            document.Save(filePath);
        }

        internal void OnRowDoubleClick() => RowDoubleClick?.Invoke(this, new RowDoubleClickEventArgs());

        // The header line, then a line a visible row, with a cell for each shown bound column in display order.
        private List<string[]> ShownCells(bool skipEmptyRows, bool skipEmptyColumns)
        {
            var columns = Grid.Columns.OfType<DataGridBoundColumn>()
                .Where(c => c.Visibility == Visibility.Visible && c.Binding is Binding)
                .OrderBy(c => c.DisplayIndex).ToList();
            var rows = Grid.Items.Cast<object>()
                .Select(item => columns.Select(c => CellText(item, (Binding)c.Binding)).ToArray())
                .Where(row => !skipEmptyRows || row.Any(text => text.Length > 0)).ToList();
            var shown = Enumerable.Range(0, columns.Count)
                .Where(i => !skipEmptyColumns || rows.Any(row => row[i].Length > 0)).ToList();
            rows.Insert(0, columns.Select(c => Convert.ToString(c.Header)).ToArray());
            return rows.Select(row => shown.Select(i => row[i]).ToArray()).ToList();
        }

        // A cell's text as the grid shows it: its column's binding, with its format, on the row.
        private static string CellText(object item, Binding binding)
        {
            var text = new TextBlock { DataContext = item };
            text.SetBinding(TextBlock.TextProperty,
                new Binding { Path = binding.Path, StringFormat = binding.StringFormat, Converter = binding.Converter });
            return text.Text ?? string.Empty;
        }

        private static string Quote(string text) =>
            text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
    }
}
