/*
 * Writes strings into a workbook by driving Excel through COM interop, then saves it under a
 * generated file path. Callers run InitExcelWriter to check the target and start the application,
 * then CreateNewWorkBook to open a workbook, then CreateNewWorkSheet to pick or add a sheet, then
 * the Write and Format methods on that current sheet, and finally SaveWorkbook. The application,
 * workbook and current sheet are held in fields that every method shares. CloseExcelWriter
 * releases all three, and both SaveWorkbook and Dispose end in it. Most methods report failures
 * through Error values instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SolneDor.Base
{
    public class ExcelWriterIneropImpl : IExcelWriter, IDisposable
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(ExcelWriterIneropImpl));

        /// <summary>
        /// Null until InitExcelWriter succeeds and again after CloseExcelWriter; CreateNewWorkBook
        /// checks it to detect that initialisation did not run.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Application _excelApplication = null;

        /// <summary>
        /// The single open workbook, replaced by each CreateNewWorkBook call and closed without
        /// saving by CloseExcelWriter.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Workbook _excelWorkbook;

        /// <summary>
        /// The current sheet that every Write and Format method targets; it is set by
        /// CreateNewWorkSheet or SetCurrentWorkSheet.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Worksheet _excelWorkSheet;

        /// <summary>
        /// Extension applied to the output name; InitExcelWriter overwrites it, while SaveWorkbook
        /// always writes the xlExcel8 format whatever the extension is.
        /// </summary>
        private string _fileExtension = ".xls";
        private string _fileExtensionDefault = ".xls";

        private string _outputFolder;
        private string _outputFile;
        /// <summary>
        /// Full target path built by InitExcelWriter and used unchanged by SaveWorkbook.
        /// </summary>
        private string _outputPathAndFile;

        /// <summary>
        /// Number of sheets handed out since the last CreateNewWorkBook; it also serves as the
        /// 1-based index of the current sheet in CreateNewWorkSheet.
        /// </summary>
        private int _countUsedSheets;

        #region IDisposable Members

        private bool _disposed = false; // to detect redundant calls

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose call closes Excel. The finalizer passes false, so it only marks
        /// the object disposed and leaves COM wrappers alone, since they may already have been
        /// finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    CloseExcelWriter();
                }

                _disposed = true;
            }
        }

        ~ExcelWriterIneropImpl()
        {
            Dispose(false);
        }

        #endregion


        #region create and handle instances
        /// <summary>
        /// Uses the default .xls extension.
        /// </summary>
        public Error InitExcelWriter(string outputFolder, string outputFileName)
        {
            return InitExcelWriter(outputFolder, outputFileName, _fileExtensionDefault);
        }

        /// <summary>
        /// Checks folder, name and extension in that order and returns the first failing Error. It
        /// then picks a free file name and starts Excel hidden; nothing is written to disk here.
        /// </summary>
        public Error InitExcelWriter(string outputFolder, string outputFileName, string fileExtension)
        {


            try
            {
                if (!string.IsNullOrWhiteSpace(outputFolder))
                {
                    if (!Directory.Exists(outputFolder))
                    {
                        return new Error(ErrorCode.ExcelExportDirectoryDoesNotExist);
                    }
                }
                else
                {
                    return new Error(ErrorCode.ExcelExportOutputFolderNotSet);
                }

                if (string.IsNullOrWhiteSpace(outputFileName))
                {
                    return new Error(ErrorCode.ExcelExportOutputFilenameNotSet);
                }
                else
                {
                    outputFileName = FileUtils.FilterExcelFileName(outputFileName);
                }

                if (string.IsNullOrWhiteSpace(fileExtension))
                {
                    Log.Warn("InitExcelWriter", "file extension not set");
                    return new Error(ErrorCode.Unknown);
                }
                else
                {
                    _fileExtension = fileExtension;
                }


                _outputFolder = outputFolder;
                // ChangeExtension replaces any extension already present in the name, so the base
                // name and the extension are passed separately.
                _outputFile = Path.ChangeExtension(outputFileName, _fileExtension);
                _outputPathAndFile = Path.Combine(_outputFolder, _outputFile);

                int counter = 0;        // will be used if an file with the same name already exists
                // Appends 0, 1, 2 and so on before the extension until no file exists; for
                // example, with report.xls and report0.xls in the folder, the name becomes
                // report1.xls.
                while (File.Exists(_outputPathAndFile))
                {
                    _outputFile = Path.ChangeExtension(outputFileName + counter.ToString(), _fileExtension);
                    _outputPathAndFile = Path.Combine(_outputFolder, _outputFile);
                    counter++;
                }

                // Creates the COM object registered under this CLSID and casts it to the
                // Application interface. If this fails, for example because no such class is
                // registered, control goes to the catch below.
                _excelApplication = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(
                        Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));

                // Hidden and without screen updates, so no window appears and cell writes are not
                // redrawn.
                _excelApplication.Visible = false;
                _excelApplication.ScreenUpdating = false;

                return Error.OK;
            }
            catch (Exception e)
            {
                Log.Warn("InitExcelWriter", "Unable to initialize the excel writer");
                Log.Warn("InitExcelWriter", e.Message);

                // Quits and releases whatever COM objects were created before the failure.
                CloseExcelWriter();
                return new Error(ErrorCode.ExcelExportUnableToInitExcelWriter);
            }
        }

        /// <summary>
        /// Requires InitExcelWriter first. It adds a blank workbook with the application's default
        /// sheets and resets the sheet counter, so CreateNewWorkSheet starts reusing those sheets
        /// from the first one. Any exception is reported as ExcelExportNoExcelInstalled.
        /// </summary>
        public Error CreateNewWorkBook()
        {
            const string strMethodName = "CreateNewWorkBook";

            try
            {
                // Check if everything has been initialize with InitExcelWriter
                if (_excelApplication == null)
                {
                    return new Error(ErrorCode.ExcelExportInteropObjectDoesNotExist);
                }

                // Create a new Workbook
                _excelWorkbook = (Microsoft.Office.Interop.Excel.Workbook)(_excelApplication.Workbooks.Add(Missing.Value));

                if (_excelApplication.Workbooks.Count < 0)
                {
                    Log.Warn(strMethodName, "the workbook has no worksheets");
                    return new Error(ErrorCode.Unknown);
                }

                _countUsedSheets = 0;

            }
            catch (Exception e)
            {
                Log.Warn("CreateNewWorkBook", "Error while creating a new Excel workbook");
                Log.Warn("CreateNewWorkBook", e.Message);

                return new Error(ErrorCode.ExcelExportNoExcelInstalled);
            }

            return Error.OK;
        }


        /// <summary>
        /// Returns Unknown without doing anything when InitExcelWriter or CreateNewWorkBook has not
        /// run. Example: in a workbook with three sheets, the first three calls rename sheets 1 to
        /// 3, and the fourth call adds a sheet after sheet 3 and makes it current.
        /// </summary>
        public Error CreateNewWorkSheet(string workSheetName)
        {
            try
            {
                if (_excelApplication != null && _excelWorkbook != null)
                {
                    _countUsedSheets++;
                    // Sheet indexes are 1-based. Existing default sheets are reused by position;
                    // once the counter passes the sheet count, a new sheet is appended after the
                    // previous one.
                    if (_countUsedSheets > _excelWorkbook.Worksheets.Count)
                    {
                        // if all sheets are used create a new sheet
                        _excelWorkSheet = (dynamic)(_excelWorkbook.Worksheets.Add(
                            Type.Missing, _excelWorkbook.Worksheets[_countUsedSheets - 1], Type.Missing, Type.Missing));
                    }
                    else
                    {
                        // use an existing sheet
                        _excelWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)(_excelWorkbook.Worksheets[_countUsedSheets]);
                    }

                    // A name that Excel still rejects after filtering, such as one already used by
                    // another sheet, throws here and returns ExcelExportUnableCreateWorksheet.
                    _excelWorkSheet.Name = FileUtils.FilterWorksheetName(workSheetName);

                    // formatting all following inserted cells to left aligned -> needed because otherwise the
                    // alignment is determined by the type of cell-content and it is likely that a mixed alignment exists
                    _excelWorkSheet.Cells.get_Range("A1", "Z99").HorizontalAlignment = (int)Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;

                    return Error.OK;
                }
            }
            catch (Exception e)
            {
                Log.Warn("CreateNewWorkSheet", "Error while creating a new worksheet with name: " + workSheetName);
                Log.Warn("CreateNewWorkSheet", e.Message);

                return new Error(ErrorCode.ExcelExportUnableCreateWorksheet);
            }

            return new Error(ErrorCode.Unknown);
        }
        #endregion


        #region Write-Methods
        /// <summary>
        /// Writes each string into consecutive columns of one row of the current sheet, using
        /// 1-based indexes as Excel does; for example, row 2, startColumn 3 and ["a","b"] fill C2
        /// and D2. There is no try block, so a missing current sheet or a COM error throws to the
        /// caller instead of returning an Error. An empty list writes nothing.
        /// </summary>
        public Error WriteRow(int row, int startColumn, List<string> valueList)
        {
            Error error = Error.OK;

            foreach (var value in valueList)
            {
                _excelWorkSheet.Cells[row, startColumn] = value;
                startColumn++;
            }

            return error;
        }


        /// <summary>
        /// Writes one cell of the current sheet under the same rules as WriteRow.
        /// </summary>
        public Error WriteAt(int row, int column, string value)
        {
            Error error = Error.OK;

            _excelWorkSheet.Cells[row, column] = value;

            return error;
        }

        /// <summary>
        /// Performs the same single-cell assignment as WriteAt.
        /// </summary>
        public Error WritePlainStringAt(int row, int column, string value)
        {
            Error error = Error.OK;

            _excelWorkSheet.Cells[row, column] = value;

            return error;
        }

        #endregion

        #region format



        /// <summary>
        /// Formats every whole row from startRow to endRow inclusive by spanning a range between
        /// the two row objects. A null format changes nothing and returns OK, and any COM error
        /// becomes Unknown without being logged.
        /// </summary>
        public Error FormatRows(int startRow, int endRow, ExcelFormatSettings format)
        {
            if (format != null)
            {
                try
                {
                    Object start = _excelWorkSheet.Rows[startRow, Type.Missing];
                    Object end = _excelWorkSheet.Rows[endRow, Type.Missing];
                    return FormatRange(start, end, format);
                }
                catch (Exception e)
                {
                    return new Error(ErrorCode.Unknown);
                }
            }
            return Error.OK;
        }

        /// <summary>
        /// Same as FormatRows but for whole columns; for example, columns 1 and 3 format A through
        /// C.
        /// </summary>
        public Error FormatColumns(int startColumn, int endColumn, ExcelFormatSettings format)
        {
            if (format != null)
            {
                try
                {
                    Object start = _excelWorkSheet.Columns[startColumn, Type.Missing];
                    Object end = _excelWorkSheet.Columns[endColumn, Type.Missing];
                    return FormatRange(start, end, format);
                }
                catch (Exception e)
                {
                    return new Error(ErrorCode.Unknown);
                }
            }
            return Error.OK;
        }

        /// <summary>
        /// Formats the rectangle whose corners are the two given cells; for example, (1,1) and
        /// (2,3) give A1:C2.
        /// </summary>
        public Error FormatCells(int startRow, int endRow, int startColumn, int endColumn, ExcelFormatSettings format)
        {
            if (format != null)
            {
                try
                {
                    Object start = _excelWorkSheet.Cells[startRow, startColumn];
                    Object end = _excelWorkSheet.Cells[endRow, endColumn];
                    return FormatRange(start, end, format);
                }
                catch (Exception e)
                {
                    return new Error(ErrorCode.Unknown);
                }
            }
            return Error.OK;
        }

        /// <summary>
        /// Always overwrites Bold, Italic and WrapText from the settings, while a negative Width or
        /// Height leaves that dimension unchanged; for example, Width 20 with Height -1 sets only
        /// the column width. The size settings apply to every column or row the range touches.
        /// </summary>
        private Error FormatRange(Object start, Object end, ExcelFormatSettings format)
        {
            if (format != null)
            {
                try
                {
                    Microsoft.Office.Interop.Excel.Range range = _excelWorkSheet.get_Range(start, end) as Microsoft.Office.Interop.Excel.Range;
                    range.WrapText = format.Wraptext;

                    range.Font.Bold = format.Bold;
                    range.Font.Italic = format.Italic;

                    if (format.Width >= 0)
                    {
                        range.ColumnWidth = format.Width;
                    }
                    if (format.Height >= 0)
                    {
                        range.RowHeight = format.Height;
                    }
                    return Error.OK;
                }
                catch (Exception e)
                {
                    return new Error(ErrorCode.Unknown);
                }
            }
            return Error.OK;
        }

        /// <summary>
        /// Acts on the application's active window, so the split applies to whichever sheet is
        /// active there; for example, (1, 0) keeps the top row in view while scrolling.
        /// </summary>
        public Error FreezeCells(int fixRows, int fixColumns)
        {
            try
            {
                _excelApplication.ActiveWindow.SplitRow = fixRows;
                _excelApplication.ActiveWindow.SplitColumn = fixColumns;
                _excelApplication.ActiveWindow.FreezePanes = true;
                return Error.OK;
            }
            catch (Exception e)
            {
                return new Error(ErrorCode.Unknown);
            }
        }

        /// <summary>
        /// Called by SaveWorkbook. When a current sheet exists, it auto-fits columns on every sheet
        /// of the workbook and releases each per-sheet COM reference before moving to the next.
        /// </summary>
        private Error FormatSheet()
        {
            Error error = Error.OK;

            Microsoft.Office.Interop.Excel.Worksheet worksheet = null;
            if (_excelWorkSheet != null)
            {
                for (int i = 1; i <= _excelWorkbook.Worksheets.Count; ++i)
                {
                    worksheet = _excelWorkbook.Worksheets[i] as Microsoft.Office.Interop.Excel.Worksheet;
                    // The loop stops at column 49 (AW), so columns beyond it keep their width.
                    for (int j = 1; j < 50; ++j)
                    {
                        (worksheet.Columns[j, Type.Missing] as Microsoft.Office.Interop.Excel.Range).AutoFit();
                    }
                    Marshal.ReleaseComObject(worksheet);
                    worksheet = null;
                }
            }
            return error;
        }

        #endregion format

        #region Cleanup and Save


        /// <summary>
        /// Tears down in a fixed order: close the workbook unsaved, release the sheet, quit the
        /// application, then release the workbook and application and null the fields, so a second
        /// call does nothing. Errors are logged, and OK is still returned.
        /// </summary>
        public virtual Error CloseExcelWriter()
        {
            const string strMethodName = "CloseExcelWriter";
            Error error = Error.OK;
            try
            {
                // Close the connection with the excel sheet to unlock the excel file
                if (_excelWorkbook != null)
                {
                    // Closed without saving so no prompt appears; SaveWorkbook saves before this
                    // is called.
                    _excelWorkbook.Close(false, Type.Missing, Type.Missing);
                }

                // release all com-objects
                if (_excelWorkSheet != null)
                {
                    Marshal.FinalReleaseComObject(_excelWorkSheet);
                    _excelWorkSheet = null;
                }

                if (_excelApplication != null)
                {
                    _excelApplication.Quit();
                }

                if (_excelWorkbook != null)
                {
                    Marshal.FinalReleaseComObject(_excelWorkbook);
                    _excelWorkbook = null;
                }

                if (_excelApplication != null)
                {
                    Marshal.FinalReleaseComObject(_excelApplication);
                    _excelApplication = null;
                }


                // Collects and finalizes runtime wrappers that were not released explicitly, such
                // as those for the Workbooks collection or cell ranges, so the application process
                // can exit.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                return error;
            }
            catch (Exception e)
            {
                Log.Warn(strMethodName, "Error while closing the excel interop instance");
                Log.Warn(strMethodName, e.Message);

                return error;
            }
        }

        /// <summary>
        /// Auto-fits columns and then saves to the path chosen in InitExcelWriter. Because
        /// CloseExcelWriter runs in finally, the writer is closed after every call, whether it
        /// succeeds or fails, and needs InitExcelWriter and CreateNewWorkBook again before further
        /// use.
        /// </summary>
        public Error SaveWorkbook()
        {
            const string strMethodName = "SaveWorkbook";
            try
            {
                FormatSheet();


                // The arguments after the format mean no passwords, no read-only recommendation,
                // no backup, an unchanged access mode, and conflicts resolved in favour of this
                // session's changes.
                _excelWorkbook.SaveAs(_outputPathAndFile,
                Microsoft.Office.Interop.Excel.XlFileFormat.xlExcel8,
                Type.Missing, Type.Missing, false, false,
                Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange,
                Microsoft.Office.Interop.Excel.XlSaveConflictResolution.xlLocalSessionChanges,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                return Error.OK;
            }
            catch (Exception e)
            {
                Log.Warn(strMethodName, "Error while saving the excel workbook");
                Log.Warn(strMethodName, e.Message);

                return new Error(ErrorCode.ExcelExportUnableCreateDocument);
            }
            finally
            {
                CloseExcelWriter();
            }
        }
        #endregion

        #region others
        /// <summary>
        /// Returns the worksheet count of the open workbook, or -1 when no current sheet has been
        /// set.
        /// </summary>
        public int GetNumberOfWorkbooks()
        {
            if (_excelWorkSheet != null)
            {
                return _excelWorkbook.Worksheets.Count;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Selects a sheet by 1-based index. A number outside 1 to Count, or a missing workbook,
        /// leaves the current sheet unchanged and still returns OK.
        /// </summary>
        public Error SetCurrentWorkSheet(int number)
        {
            Error error = Error.OK;
            try
            {
                if (_excelWorkbook != null && number > 0 && number <= _excelWorkbook.Worksheets.Count)
                {
                    _excelWorkSheet = _excelWorkbook.Worksheets[number] as Microsoft.Office.Interop.Excel.Worksheet;
                }
                return error;
            }
            catch (Exception e)
            {
                Log.Warn("SetCurrentWorkSheet(int)", e.Message);
                return new Error(ErrorCode.Unknown);
            }
        }


        #region autofit

        public Error AutoFitColumns(int row, int column)
        {
            return Error.OK;
        }

        #endregion autofit


        #endregion others
    }
}
