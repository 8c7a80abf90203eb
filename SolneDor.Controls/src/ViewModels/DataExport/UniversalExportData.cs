/*
 * Writes a UniversalReportDataModel to a CSV or PDF file, choosing the format from the file
 * extension in Export. Model rows whose first cell starts with SECTIONBEGIN split the data into
 * titled sub-tables. Both writers walk the rows from a start index and recurse at each such
 * marker. For PDF, the code builds a document with footer and logo, adds the tables and an
 * optional chart page, then renders and saves on a background task. For CSV, the text is built in
 * StringBuilderCsvExport and written as UTF-8. After a successful save, FinishExport shows a
 * completion dialog on the UI thread.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Microsoft.Win32;
using SolneDor.Base;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using Orientation = MigraDocCore.DocumentObjectModel.Orientation;
using OemResources = SolneDor.ImageResources.OemResources;
using GalaSoft.MvvmLight.Ioc;

namespace SolneDor.Controls.ViewModels.DataExport
{
    /// <summary>
    /// Document and section state lives in fields, so the PDF steps must run in order: init,
    /// tables, chart, save.
    /// </summary>
    public class UniversalExportData
    {
        private Document _exportDocument = new Document();
        /// <summary>
        /// The trailing backslash lets file names such as tempLogo.png and temp.png be appended
        /// directly. Both temporary images go to the user's ApplicationData folder and are
        /// overwritten by each export.
        /// </summary>
        private readonly string _localAppDataPath = string.Concat(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "\\");

        private Section _docSection;
        /// <summary>
        /// Holds the text of the latest CSV export; it is cleared at the start of each CSV export.
        /// </summary>
        public readonly StringBuilder StringBuilderCsvExport = new StringBuilder();

        private bool IsNewSection(DataRow row)
        {
            // The marker only counts at position 0 of the first cell; the same text further into
            // the cell is ordinary data.
            return row[0].ToString().IndexOf(UniversalReportDataModel.SECTIONBEGIN) == 0;
        }

        #region PDF Export

        private void ExportPdfInitDocument(TableOrientation orientation)
        {
            // Each PDF export starts a new document, so it holds none of an earlier export's sections.
            _exportDocument = new Document();
            _exportDocument.FootnoteLocation = FootnoteLocation.BottomOfPage;
            _docSection = _exportDocument.AddSection();

            _docSection.PageSetup.Orientation = orientation == TableOrientation.Portrait ? Orientation.Portrait : Orientation.Landscape;

            if (!OemResources.IsOemVersion)
            {
                var p = _docSection.Footers.Primary.AddParagraph(Resource1.ReportMode_FoodLine);
                p.Format.Alignment = ParagraphAlignment.Center;
                p.Format.Font.Size = 6;
            }

            Bitmap bmp;
            if (!OemResources.IsOemVersion)
            {
                // The logo is written to a file because AddImage takes a path, not a bitmap.
                bmp = new Bitmap(Assembly.GetAssembly(typeof(ImageIdentifier)).GetManifestResourceStream("SolneDor.ImageResources.Images.Logo-PDFExport.png"));
                bmp.Save(_localAppDataPath + "tempLogo.png");
            }
            else
            {
                using (var memStream = new MemoryStream())
                {
                    var imageSource = OemResources.SplashScreenLogo;
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(imageSource as BitmapImage));
                    encoder.Save(memStream);
                    bmp = new Bitmap(memStream);
                    bmp.Save(_localAppDataPath + "tempLogo.png");
                }
            }

            // Integer division makes the rendered pixel height always below 70. A height of 140
            // gives 140/70+1 = 3, drawn at 1/3 (about 47); a height of 69 gives 1, drawn at full
            // size.
            var picScale = bmp.Height / 70 + 1;

            var picture = _docSection.AddImage(_localAppDataPath + "tempLogo.png");
            picture.Left = ShapePosition.Right;
            picture.ScaleWidth = 1d / picScale;
            // Using the same factor for both axes keeps the logo's aspect ratio.
            picture.ScaleHeight = picture.ScaleWidth;
        }

        private void ExportPdfSaveFile(string fileName)
        {
            var pdfDoc = new PdfDocumentRenderer(false)
            {
                Document = _exportDocument
            };
            

            // Rendering and saving run detached. The Task returned by Export completes once this
            // task is started, not when the file exists. A rendering failure and an IOException
            // while saving are reported to the user.
            Task.Factory.StartNew(() =>
            {
                // The wait cursor covers only rendering, and finally resets it even when rendering
                // fails.
                DelegateUtils.WaitCursor = true;
                try
                {
                    pdfDoc.RenderDocument();
                }
                catch (Exception ex)
                {
                    VmsDialogs.ShowError(Resource1.UniversalDataExport_ErrorMessage, ex.Message);
                    // After a rendering error, nothing is saved and no completion dialog is shown.
                    return;
                }
                finally
                {
                    DelegateUtils.WaitCursor = false;
                }

                // Save the document...
                try
                {
                    // An existing file at the target path is deleted first, so the export replaces
                    // it.
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    pdfDoc.PdfDocument.Save(fileName);
                    pdfDoc.PdfDocument.Close();
                    pdfDoc.PdfDocument.Dispose();

                    // The completion dialog follows only a successful save; an IOException above
                    // skips it.
                    FinishExport(fileName);
                }
                catch (IOException)
                {
                    var errMessage = Resource1.Report_Error_Creating_File + "\n" + fileName;
                    VmsDialogs.ShowError(Resource1.Common_Caption_Error, errMessage);
                }
            });
        }

        /// <summary>
        /// Adds one table per section, starting at tableBeginn. Rows [marker|A, r1, r2, marker|B,
        /// r3] give table A with r1 and r2, then table B with r3. Every table uses all of the
        /// model's columns.
        /// </summary>
        private void ExportPdfTableSections(UniversalReportDataModel reportData, int tableBeginn = 0)
        {
            // An empty paragraph separates consecutive tables.
            _docSection.AddParagraph();

            var dataRow = reportData.GetRow(tableBeginn);
            if (IsNewSection(dataRow))
            {
                var section = dataRow[0].ToString().Split('|');
                // A title is only written for a two-part marker. A marker that also carries a
                // column count has three parts and gets no PDF title.
                if (section.Length == 2)
                {
                    var secTitle = _docSection.AddParagraph(section[1]);
                    secTitle.Format.Alignment = ParagraphAlignment.Left;
                    secTitle.Format.Font.Size = 12;
                    secTitle.Format.Font.Bold = true;
                }
                tableBeginn++;
            }

            var tbl = _docSection.AddTable();
            tbl.Borders.Visible = true;
            var pageWidth = _exportDocument.DefaultPageSetup.PageWidth;
           
            // For landscape, the page height of the default setup is used as the table's available
            // width.
            if (reportData.Orientation == TableOrientation.Landscape)
            {
                pageWidth = _exportDocument.DefaultPageSetup.PageHeight;
            }
            CreatePdfTableColumns(reportData, tbl, pageWidth);
            var row = tbl.AddRow();

            // HeadingFormat makes MigraDoc repeat this caption row at the top of each page the
            // table spans.
            row.HeadingFormat = true;
            row.Format.Font.Bold = true;
            for (var x = 0; x < reportData.ColumnsCount(); x++)
            {
                row.Cells[x].AddParagraph(reportData.GetColumnCaption(x));
            }

            for (var i = tableBeginn; i < reportData.RowsCount(); i++)
            {
                var dr = reportData.GetRow(i);
                if (dr[0].ToString().IndexOf(UniversalReportDataModel.SECTIONBEGIN) == 0)
                {
                    // The recursive call handles the rest of the rows, so this loop stops here.
                    ExportPdfTableSections(reportData, i);
                    return;
                }
                row = tbl.AddRow();
                row.Format.Font.Size = 8;
                for (var x = 0; x < reportData.ColumnsCount(); x++)
                {
                    row.Cells[x].AddParagraph(dr[x].ToString());
                }
            }
        }

        private void CreatePdfTableColumns(UniversalReportDataModel reportData, Table table, Unit pageWidth)
        {
            for (int colIndex = 0, count = reportData.ColumnsCount(); colIndex < count; colIndex++)
            {
                // Width = (page width − right margin − left margin) / 100 × column percentage. A
                // printable width of 500 and a share of 20 gives 100.
                table.AddColumn((Unit)(((float)pageWidth - (float)_exportDocument.DefaultPageSetup.RightMargin - (float)_exportDocument.DefaultPageSetup.LeftMargin) / 100f * reportData.GetColumnWidth(colIndex))).Format.Alignment = ParagraphAlignment.Left;
            }
        }

        /// <summary>
        /// A null image adds nothing. Otherwise the chart gets its own landscape section, and its
        /// width is the default page height minus the top and bottom margins, the free width of the
        /// turned page.
        /// </summary>
        private void ExportPdfChart(BitmapSource printImage)
        {
            if (printImage != null)
            {
                _docSection = _exportDocument.AddSection();
                _docSection.PageSetup.Orientation = Orientation.Landscape;
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(printImage));
                var pngSrcFilePath = _localAppDataPath + "temp.png";
                Stream fs = new FileStream(pngSrcFilePath, FileMode.Create);
                encoder.Save(fs);
                fs.Close();
                fs.Dispose();
                _docSection.AddImage(pngSrcFilePath).Width = _exportDocument.DefaultPageSetup.PageHeight - _exportDocument.DefaultPageSetup.BottomMargin - _exportDocument.DefaultPageSetup.TopMargin;
            }
        }

        /// <summary>
        /// Errors raised while building the document are shown here. Rendering and saving failures
        /// are reported inside the background task.
        /// </summary>
        private void ExportPdfTemplate(UniversalReportDataModel reportData, string fileName)
        {
            try
            {
                ExportPdfInitDocument(reportData.Orientation);
                ExportPdfTableSections(reportData);
                ExportPdfChart(reportData.ChartBitmap);
                ExportPdfSaveFile(fileName);
            }
            catch (Exception ex)
            {
                VmsDialogs.ShowError(Resource1.UniversalDataExport_ErrorMessage, ex.Message);
            }
        }

        #endregion


        #region Csv Export

        /// <summary>
        /// noUi suppresses the error dialogs. The builder is cleared first so that repeated exports
        /// do not accumulate text.
        /// </summary>
        private void ExportCsvTemplate(UniversalReportDataModel reportData, string fileName, bool noUi)
        {
            try
            {
                StringBuilderCsvExport.Clear();
                ExportCvsTableSections(reportData);
                ExportCvsSaveFile(fileName, noUi);
            }
            catch (Exception ex)
            {
                if (!noUi)
                {
                    VmsDialogs.ShowError(Resource1.UniversalDataExport_ErrorMessage, ex.Message);
                }
            }
        }

        private void ExportCvsSaveFile(string fileName, bool noUi)
        {
            try
            {
                //csv uses utf8 encoding
                File.WriteAllText(fileName, StringBuilderCsvExport.ToString(), Encoding.UTF8);
                // FinishExport runs whether or not noUi is set.
                FinishExport(fileName);
            }
            catch (IOException)
            {
                var errMessage = Resource1.Report_Error_Creating_File + "\n" + fileName;
                if (!noUi)
                {
                    VmsDialogs.ShowError(Resource1.Common_Caption_Error, errMessage);
                }
            }
        }

        /// <summary>
        /// Writes each section's title and caption line and then its data rows. Every field ends
        /// with ";", so three cells a, b, c become "a;b;c;". When the first row is not a marker,
        /// one caption line with all columns is written.
        /// </summary>
        private void ExportCvsTableSections(UniversalReportDataModel reportData, int tableBeginn = 0, int oldColumnIndex = 0)
        {
            int maxColumn = reportData.ColumnsCount();
            var dataRow = reportData.GetRow(tableBeginn);
            if (IsNewSection(dataRow))
            {
                var section = dataRow[0].ToString().Split('|');
                // A marker with a title writes a blank separator line and then "title;".
                if (section.Length >= 2)
                {
                    StringBuilderCsvExport.AppendLine(string.Empty);
                    StringBuilderCsvExport.AppendLine((section[1]) + ";");
                }

                var columns = string.Empty;
                // A three-part marker limits the section to its count of columns. Captions are
                // taken from oldColumnIndex onward. With columns A to E, markers "…|X|2" then
                // "…|Y|3" give captions "A;B;" and "C;D;E;".
                if (section.Length == 3) //we want to get custom extra headline
                {

                    // A count that is not a number throws FormatException, which ExportCsvTemplate
                    // catches.
                    maxColumn = Convert.ToInt32(section[2]);
                    for (var columnIndex = 0; columnIndex < maxColumn; columnIndex++)
                    {
                        columns = columns + (reportData.GetColumnCaption(columnIndex + oldColumnIndex)) + ";";
                    }

                    // The advanced offset is passed into the recursive call for the next section's
                    // captions.
                    oldColumnIndex += maxColumn;
                }
                else
                {
                    // A two-part marker lists all captions and leaves the column offset unchanged.
                    maxColumn = reportData.ColumnsCount();
                    for (var columnIndex = 0; columnIndex < maxColumn; columnIndex++)
                    {
                        columns = columns + (reportData.GetColumnCaption(columnIndex)) + ";";
                    }
                }

                StringBuilderCsvExport.AppendLine(columns);
                tableBeginn++;
            }
            else
            {
                var columns = string.Empty;
                for (var columnIndex = 0; columnIndex < maxColumn; columnIndex++)
                {
                    columns = columns + (reportData.GetColumnCaption(columnIndex)) + ";";
                }
                StringBuilderCsvExport.AppendLine(columns);
            }


            for (var i = tableBeginn; i < reportData.RowsCount(); i++)
            {
                var dr = reportData.GetRow(i);

                if (IsNewSection(dr))
                {
                    // The recursive call writes the remaining rows, so this call returns.
                    ExportCvsTableSections(reportData, i, oldColumnIndex);
                    return;
                }
                var row = string.Empty;
                for (var columnIndex = 0; columnIndex < maxColumn; columnIndex++)
                {
                    // Cells are read from index 0 up to maxColumn, regardless of the caption
                    // offset.
                    row = row + dr[columnIndex] + ";";
                }
                StringBuilderCsvExport.AppendLine(row);
            }
        }

        #endregion

        /// <summary>
        /// Returns null for extensions other than .csv or .pdf, compared ignoring case. For PDF,
        /// the returned task ends before the file is written.
        /// </summary>
        public Task Export(UniversalReportDataModel reportData, string filePath, bool noUi = false)
        {
            var extension = Path.GetExtension(filePath);

            if (reportData.ChartBitmap != null)
            {
                // Freezing makes the WPF bitmap readable from the background task that encodes it.
                reportData.ChartBitmap.Freeze();
            }

            if (string.Equals(extension, ".csv", StringComparison.CurrentCultureIgnoreCase))
            {
                return Task.Factory.StartNew(() =>
                {
                    ExportCsvTemplate(reportData, filePath, noUi);
                });
            }
            if (string.Equals(extension, ".pdf", StringComparison.CurrentCultureIgnoreCase))
            {
                return Task.Factory.StartNew(() => ExportPdfTemplate(reportData, filePath));
            }
               
            return null;
        }

        /// <summary>
        /// Re-invokes itself through DelegateUtils when called off the UI thread, because the
        /// dialog must be created there.
        /// </summary>
        private void FinishExport(string fileName)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<string>(FinishExport), fileName);
                return;
            }

            // An empty name ends quietly without a dialog.
            if (string.IsNullOrEmpty(fileName))//export was canceled
            {
                return;
            }

            var extension = Path.GetExtension(fileName);
            ExportType formatType;
            if (string.Equals(extension, ".pdf", StringComparison.CurrentCultureIgnoreCase))
            {
                formatType = ExportType.PDF;
            }
            else if (string.Equals(extension, ".csv", StringComparison.CurrentCultureIgnoreCase))
            {
                formatType = ExportType.CSV;
            }
            else
            {
                // Any extension other than .pdf or .csv is reported as EXCEL.
                formatType = ExportType.EXCEL;
            }

            var exportFinishedDialog = new ExportFinishedView();
            exportFinishedDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // The shown name is the file name up to its first dot: "a.b.pdf" becomes "a".
            var exportFinishedViewModel = new ExportFinishedViewModel(Path.GetFileName(fileName).Split('.')[0], Path.GetDirectoryName(fileName), formatType);
            exportFinishedDialog.DataContext = exportFinishedViewModel;

            VmsDialogs.ShowDialog(exportFinishedDialog);
        }
    }
}
