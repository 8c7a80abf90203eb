/*
 * Builds report exports from a UniversalReportDataModel, writing either a PDF through MigraDoc or
 * a semicolon-separated CSV, depending on the file extension passed to Export. Export starts a
 * background task that runs one template method. The PDF path initialises the document with footer
 * and logo, adds one table per section, appends an optional chart page, then renders and saves.
 * The CSV path fills the shared StringBuilder section by section and writes it out. Rows whose
 * first cell starts with "[NEW_TABLE_SECTION]" split the data into sections, and both paths end in
 * FinishExport, which shows the result dialog on the UI thread.
 */
namespace SolneDor.Controls
{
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
    using SolneDor.Base;
    using SolneDor.Controls.Counting.Dialogs;
    using SolneDor.Controls.ViewModels.Counting;
    using TextResources = TextResources.Resource1;
    using SolneDor.ImageResources;
    /// <summary>
    /// Data for the Universal Export type PDF and CSV
    /// </summary>
    public class UniversalExportData
    {
        /// <summary>
        /// The document is created anew for each PDF export, so every export starts without the
        /// sections of an earlier one.
        /// </summary>
        private Document _exportDocument = new Document();
        /// <summary>
        /// Ends in a backslash so temporary file names such as "tempLogo.png" and "temp.png" can be
        /// appended directly.
        /// </summary>
        private readonly string _localAppDataPath =
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";


        /// <summary>
        /// Public so callers can read the generated CSV text after an export; it is cleared at the
        /// start of every CSV export.
        /// </summary>
        public readonly StringBuilder StringBuilderCsvExport = new StringBuilder();
        /// <summary>
        /// Section that tables and paragraphs are currently added to; ExportPdfChart replaces it
        /// with a new landscape section for the chart.
        /// </summary>
        private Section _docSection;

        private bool IsNewSection(DataRow row)
        {
            // A row opens a section only when its first cell starts with the marker; the rest of
            // that cell holds "|"-separated values such as a title.
            return row[0].ToString().IndexOf("[NEW_TABLE_SECTION]") == 0;
        }

        /// <summary>
        /// Init Pdf Document with Font format parameters
        /// </summary>
        private void ExportPdfInitDocument(TableOrientation orientation)
        {
            _exportDocument = new Document();
            _exportDocument.FootnoteLocation = FootnoteLocation.BeneathText;
            _docSection = _exportDocument.AddSection();
            _docSection.PageSetup.Orientation = orientation == TableOrientation.Portrait
                ? Orientation.Portrait
                : Orientation.Landscape;
            
            // The footer line is only added when this is not an OEM build.
            if (!OemResources.IsOemVersion)
            {
                Paragraph paragraph2 = _docSection.Footers.Primary.AddParagraph(TextResources.ReportMode_FoodLine);
                paragraph2.Format.Alignment = ParagraphAlignment.Center;
                paragraph2.Format.Font.Size = 6;
            }

            // Both branches write the logo to tempLogo.png, because MigraDoc images are added by
            // file path rather than from a Bitmap.
            Bitmap rawImage;
            if (!OemResources.IsOemVersion)
            {
                rawImage = new Bitmap(Assembly.GetAssembly(typeof(ImageIdentifier)).GetManifestResourceStream("SolneDor.ImageResources.Images.Logo-PDFExport.png"));
                rawImage.Save(_localAppDataPath + "tempLogo.png");
            }
            else
            {
                // The OEM splash logo is a WPF image, so it is re-encoded as PNG into memory to
                // build a GDI Bitmap; a logo that is not a BitmapImage passes null to
                // BitmapFrame.Create.
                using (MemoryStream ms = new MemoryStream())
                {
                    var splashImg = OemResources.SplashScreenLogo;
                    PngBitmapEncoder png = new PngBitmapEncoder();
                    png.Frames.Add(BitmapFrame.Create(splashImg as BitmapImage));
                    png.Save(ms);
                    rawImage = new Bitmap(ms);
                    rawImage.Save(_localAppDataPath + "tempLogo.png");
                }
                
            }
            // Integer division picks a shrink factor from the logo height: 140 pixels gives
            // 140/70+1 = 3, so the logo is drawn at one third, while any height under 70 gives 1
            // and full size.
            var scale = (rawImage.Height / 70) + 1;

            var image2 = _docSection.AddImage(_localAppDataPath + "tempLogo.png");
            image2.Left = ShapePosition.Right;
            // Width and height use the same factor so the logo keeps its aspect ratio.
            image2.ScaleWidth = 1d/scale;
            image2.ScaleHeight = image2.ScaleWidth;
        }

        /// <summary>
        /// Prepare all Template data and save it as PDF
        /// </summary>
        private void ExportPdfSaveFile(string fileName)
        {
            PdfDocumentRenderer pdfRenderer = new PdfDocumentRenderer(false);
            pdfRenderer.Document = _exportDocument;
            // Rendering and saving run in their own task, which is waited for, so the task
            // returned by Export finishes only after the PDF file is written.
            Task.Factory.StartNew(() =>
            {
                // The finally block resets the wait cursor even when rendering throws; that
                // exception then leaves through GetResult and is reported by ExportPdfTemplate.
                DelegateUtils.WaitCursor = true;
                try
                {
                    pdfRenderer.RenderDocument();
                }
                finally
                {
                    DelegateUtils.WaitCursor = false;
                }
                try
                {
                    // An existing file is deleted first so the save does not depend on overwriting
                    // it.
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }

                    pdfRenderer.PdfDocument.Save(fileName);
                    pdfRenderer.PdfDocument.Close();
                    pdfRenderer.PdfDocument.Dispose();
                    FinishExport(fileName);
                }
                catch (IOException)
                {
                    // Only IOException is reported here, with the file name on a second line.
                    string message = TextResources.Report_Error_Creating_File + "\n" + fileName;
                    VmsDialogs.ShowError(TextResources.Common_Caption_Error, message);
                }
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Maps all sections in the DataModel into pdf table
        /// </summary>
        private void ExportPdfTableSections(UniversalReportDataModel reportData, int tableBeginn = 0)
        {
            // The empty paragraph separates this table from whatever precedes it in the section.
            _docSection.AddParagraph();
            DataRow firstRow = reportData.GetRow(tableBeginn);
            if (IsNewSection(firstRow))
            {
                // Add 1x Header on first Table -> all Sections up to new LIstview have same Header
                var splitText = firstRow[0].ToString().Split('|');
                // The PDF only shows a title for a marker with exactly one value after it, such as
                // "[NEW_TABLE_SECTION]|Title"; a marker with a third value gets no title here.
                if (splitText.Length == 2)
                {
                    var header = _docSection.AddParagraph(splitText[1]);
                    header.Format.Alignment = ParagraphAlignment.Left;
                    header.Format.Font.Size = 12;
                    header.Format.Font.Bold = true;
                }
                // Skips the marker row so it is not printed as data.
                tableBeginn ++;
            }
            var table = _docSection.AddTable();
            table.Borders.Visible = true;
            var columCount = reportData.ColumnsCount();
            var pageWith = _exportDocument.DefaultPageSetup.PageWidth;
            // The default page setup is portrait, so in landscape the page height serves as the
            // usable width.
            if (reportData.Orientation == TableOrientation.Landscape)
            {
                pageWith = _exportDocument.DefaultPageSetup.PageHeight;
            }
            for (var i = 0; i < columCount; i++)
            {

                // Column widths are percentages of the width between the margins: with 500 points
                // available and a column width of 20, the column is 500/100*20 = 100 points.
                table.AddColumn(((float)pageWith - (float)_exportDocument.DefaultPageSetup.RightMargin - (float)_exportDocument.DefaultPageSetup.LeftMargin) / 100f * reportData.GetColumnWidth(i)).Format.Alignment =
                    ParagraphAlignment.Left;
            }

            //Columns as header
            Row row = table.AddRow();
            // Marks the caption row as a heading row, which MigraDoc repeats at the top of each
            // page the table spans.
            row.HeadingFormat = true;
            row.Format.Font.Bold = true;
            for (var j = 0; j < reportData.ColumnsCount(); j++)
            {
                row.Cells[j].AddParagraph(reportData.GetColumnCaption(j));
            }

            // Every data row writes all report columns, whatever the section's marker says.
            for (var i = tableBeginn; i < reportData.RowsCount(); i++)
            {
                var dataRow = reportData.GetRow(i);
                if (dataRow[0].ToString().IndexOf("[NEW_TABLE_SECTION]") == 0)
                {
                    // The next marker row starts a fresh table through a recursive call, and
                    // returning here stops this loop, so each row is written once.
                    ExportPdfTableSections(reportData, i);
                    return;
                }

                row = table.AddRow();
                row.Format.Font.Size = 8;
                for (var j = 0; j < reportData.ColumnsCount(); j++)
                {
                    row.Cells[j].AddParagraph(dataRow[j].ToString());
                }
            }
        }

        /// <summary>
        ///     Add chart image to pdf
        /// </summary>
        private void ExportPdfChart(BitmapSource printImage)
        {
            if (printImage != null)
            {
                // The chart gets its own landscape section, so it starts on a new page after the
                // tables.
                _docSection = _exportDocument.AddSection();
                _docSection.PageSetup.Orientation = Orientation.Landscape;
                // encode png
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(printImage));

                string tempPngPath = _localAppDataPath + "temp.png";
                Stream stream = new FileStream(tempPngPath, FileMode.Create);
                // The stream is closed before the file path is handed to AddImage, so the PNG is
                // complete on disk.
                encoder.Save(stream);
                stream.Close();
                stream.Dispose();

                // add png to PdfDocument
                var image = _docSection.AddImage(tempPngPath);
                // Page height minus top and bottom margins is the usable width of the landscape
                // page, so the chart spans it.
                image.Width = (float)_exportDocument.DefaultPageSetup.PageHeight - (float)_exportDocument.DefaultPageSetup.BottomMargin - (float)_exportDocument.DefaultPageSetup.TopMargin;
            }
        }

        /// <summary>
        ///     Prepare all Template data and save it as PDF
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
            catch (Exception e)
            {
                // Any failure while building, rendering or saving the PDF ends here with its
                // message; no file is reported as finished.
                VmsDialogs.ShowError(TextResources.Counting_PdfExportErrorMessage, e.Message);
            }
        }

        /// <summary>
        ///     Prepare all Template data and save it as CSV
        /// </summary>
        private void ExportCsvTemplate(UniversalReportDataModel reportData, string fileName, bool noUi)
        {
            try
            {
                // Clearing first keeps text from an earlier export out of this file.
                StringBuilderCsvExport.Clear();
                ExportCvsTableSections(reportData);
                ExportCvsSaveFile(fileName, noUi);
            }
            catch (Exception e)
            {
                // With noUi set, errors are dropped without a dialog, so the task still completes
                // normally.
                if (!noUi)
                {
                    VmsDialogs.ShowError(TextResources.Counting_PdfExportErrorMessage, e.Message);
                }
            }
        }

        /// <summary>
        ///     Prepare all Template data and save it as CSV
        /// </summary>
        private void ExportCvsSaveFile(string fileName, bool noUi)
        {
            try
            {
                // The whole CSV is written in one call, replacing any existing file.
                File.WriteAllText(fileName, StringBuilderCsvExport.ToString(), Encoding.UTF8);
                FinishExport(fileName);
            }
            catch (IOException)
            {
                string message = TextResources.Report_Error_Creating_File + "\n" + fileName;
                if (!noUi)
                {
                    VmsDialogs.ShowError(TextResources.Common_Caption_Error, message);
                }
            }
        }

        /// <summary>
        ///     Maps all Cells into the csv table layout
        /// </summary>
        private void ExportCvsTableSections(UniversalReportDataModel reportData, int tableBeginn = 0, int oldColumnIndex = 0)
        {
            // If the first row is not a marker, all columns of the report are written.
            var columCount = reportData.ColumnsCount();

            // Row tableBeginn must exist; a model without rows throws here, which
            // ExportCsvTemplate catches.
            DataRow firstRow = reportData.GetRow(tableBeginn);
            if (IsNewSection(firstRow))
            {
                // Add 1x Header on first Table -> all Sections up to new LIstview have same Header
                var splitText = firstRow[0].ToString().Split('|');
                // Unlike the PDF path, a title line is written whenever the marker carries at
                // least one value, preceded by an empty separator line.
                if (splitText.Length >= 2)
                {
                    StringBuilderCsvExport.AppendLine(string.Empty);
                    StringBuilderCsvExport.AppendLine(splitText[1] + ";");

                }

                var columnText = string.Empty;

                // A third marker value limits the section to that many columns and takes captions
                // from a running offset: "|Sales|3" at offset 0 writes captions 0 to 2, and a
                // following "|Cost|2" writes captions 3 and 4.
                if (splitText.Length == 3)
                {
                    // A non-numeric count throws here and is handled by ExportCsvTemplate.
                    columCount = Convert.ToInt32(splitText[2]);

                    for (var j = 0; j < columCount; j++)
                    {
                        columnText += reportData.GetColumnCaption(j + oldColumnIndex) + ";";
                    }
                    oldColumnIndex += columCount;
                }
                else
                {
                    columCount = reportData.ColumnsCount();
                    for (var j = 0; j < columCount; j++)
                    {
                        columnText += reportData.GetColumnCaption(j) + ";";
                    }
                }
                // Every value, including the last, is followed by a semicolon.
                StringBuilderCsvExport.AppendLine(columnText);
                tableBeginn++;
            }

            for (var i = tableBeginn; i < reportData.RowsCount(); i++)
            {
                DataRow dataRow = reportData.GetRow(i);

                
                if (IsNewSection(dataRow))
                {
                    // The column offset is passed on so the next section's captions continue after
                    // this one's.
                    ExportCvsTableSections(reportData, i, oldColumnIndex);
                    return;
                }
                var outputText = string.Empty;
                // Data cells are read from index 0 up to the section's column count, independent
                // of the caption offset.
                for (var j = 0; j < columCount; j++)
                {
                    outputText += dataRow[j] + ";";
                }
                StringBuilderCsvExport.AppendLine(outputText);
            }
        }

        /// <summary>
        ///     Prepare all Template data and save it
        /// </summary>
        public Task Export(UniversalReportDataModel reportData, string filePath, bool noUi = false)
        {
            // The extension decides the format; comparison ignores case, so ".PDF" and ".Csv" are
            // accepted.
            var extension = Path.GetExtension(filePath);
            if (reportData.ChartBitmap != null)
            {
                // Freezing makes the WPF bitmap readable from the worker thread that encodes it
                // into the PDF.
                reportData.ChartBitmap.Freeze();
            }

            if (string.Equals(extension, ".csv", StringComparison.CurrentCultureIgnoreCase))
            {
                // Export chart data as csv
                return Task.Factory.StartNew(() => { ExportCsvTemplate(reportData, filePath, noUi); });
            }

            if (string.Equals(extension, ".pdf", StringComparison.CurrentCultureIgnoreCase))
            {
                // Export chart data as Pdf
                return Task.Factory.StartNew(() => { ExportPdfTemplate(reportData, filePath); });
            }
            // Any other extension starts no export and returns null instead of a task, so callers
            // must check before awaiting.
            return null;
        }

        private void FinishExport(string fileName)
        {
            // Export work runs on a worker thread, so the call is sent to the UI thread and
            // repeated there before any dialog is created.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<string>(FinishExport), fileName);
                return;
            }

            // An empty file name shows no dialog.
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            var extension = Path.GetExtension(fileName);
            ExportDataViewModel.ExportType type;
            if (string.Equals(extension, ".pdf", StringComparison.CurrentCultureIgnoreCase))
            {
                type = ExportDataViewModel.ExportType.PDF;
            }
            else if (string.Equals(extension, ".csv", StringComparison.CurrentCultureIgnoreCase))
            {
                type = ExportDataViewModel.ExportType.CSV;
            }
            else
            {
                // Any extension other than PDF or CSV is shown as the Excel type.
                type = ExportDataViewModel.ExportType.EXCEL;
            }
            var dialog = new ExportFinished {WindowStartupLocation = WindowStartupLocation.CenterOwner};
            // The displayed name stops at the first dot: "report.v2.pdf" is shown as "report",
            // together with its folder.
            var viewModel = new ViewModels.Counting.DialogViewModel.ExportFinishedViewModel(
                Path.GetFileName(fileName).Split('.')[0], Path.GetDirectoryName(fileName),
                type);

            dialog.DataContext = viewModel;
            VmsDialogs.ShowDialog(dialog);
        }
    }
}
