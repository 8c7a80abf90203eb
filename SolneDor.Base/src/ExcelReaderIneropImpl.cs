using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace SolneDor.Base
{
    /// <summary>
    /// Drives a hidden Excel instance over COM. InitExcelReader must succeed first, then
    /// SetCurrentWorkSheet must pick a sheet before GetNumberOfRows or ReadRow return data. Dispose
    /// or CloseExcelReader shuts Excel down again.
    /// </summary>
    public class ExcelReaderIneropImpl : ExcelReader, IDisposable
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(ExcelReaderIneropImpl));

        private Microsoft.Office.Interop.Excel.Application _excelApplication = null;
        private Microsoft.Office.Interop.Excel.Workbook _excelWorkbook = null;
        private Microsoft.Office.Interop.Excel.Worksheet _excelWorkSheet = null;
        private Microsoft.Office.Interop.Excel.Range _range = null;

        private string _fileExtension = ".xls";
        private string _fileExtensionDefault = ".xls";

        private string _inputFolder = null;
        private string _inputFile = null;
        private string _inputPathAndFile = null;

        //Flag: Has Dispose already been called?
        bool _disposed = false;

        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so Excel is closed at most once through this
            // path.
            if (_disposed)
            {
                return;
            }

            // Only an explicit Dispose closes Excel; the finalizer path skips CloseExcelReader and
            // leaves the COM objects alone.
            if (disposing)
            {
                CloseExcelReader();
            }

            _disposed = true;
        }

        ~ExcelReaderIneropImpl()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        /// <summary>
        /// <para>Initializes an excel reader. This has to happen first in order to use the other methods.</para>
        /// </summary>
        /// <param name="inputFolder">The input folder</param>
        /// <param name="inputFileName">The input filename</param>
        /// <returns>
        /// A <code>Error</code> object. Check the <code>IsOK</code> property to get a successful result or check the
        /// <code>ErrorCode</code> for details.
        /// </returns>
        public Error InitExcelReader(string inputFolder, string inputFileName)
        {
            return InitExcelReader(inputFolder, inputFileName, _fileExtensionDefault);
        }

        /// <summary>
        /// <para>Initializes an excel reader. This has to happen first in order to use the other methods.</para>
        /// </summary>
        /// <param name="inputFolder">The input folder</param>
        /// <param name="inputFileName">The input filename</param>
        /// <param name="fileExtension">The file extension</param>
        /// <returns>
        /// A <code>Error</code> object. Check the <code>IsOK</code> property to get a successful result or check the
        /// <code>ErrorCode</code> for details.
        /// </returns>
        public Error InitExcelReader(string inputFolder, string inputFileName, string fileExtension)
        {
            try
            {
                // Checks run in the order folder, file name, extension, and each returns its own
                // code before any Excel instance is started.
                if (!String.IsNullOrWhiteSpace(inputFolder))
                {
                    if (!Directory.Exists(inputFolder))
                    {
                        return new Error(ErrorCode.ExcelExportDirectoryDoesNotExist);
                    }
                }
                else
                {
                    return new Error(ErrorCode.ExcelExportOutputFolderNotSet);
                }

                if (String.IsNullOrWhiteSpace(inputFileName))
                {
                    return new Error(ErrorCode.ExcelExportOutputFilenameNotSet);
                }
                else
                {
                    // The file is read as named, so no characters are removed; only a folder part
                    // is dropped, keeping the file in the input folder. For example, "data 2020.xls"
                    // stays "data 2020.xls".
                    inputFileName = Path.GetFileName(inputFileName);
                }

                if(string.IsNullOrWhiteSpace(fileExtension))
                {
                    Log.Warn("InitExcelReader", "file extension not set");
                    return new Error(ErrorCode.Unknown);
                }
                else
                {
                    _fileExtension = fileExtension;
                }

                _inputFolder = inputFolder;
                // Path.ChangeExtension accepts the extension with or without a leading dot.
                _inputFile = Path.ChangeExtension(inputFileName, _fileExtension);
                _inputPathAndFile = Path.Combine(_inputFolder, _inputFile);

                _excelApplication = new Microsoft.Office.Interop.Excel.Application();
                _excelApplication.Visible = false;
                _excelApplication.ScreenUpdating = false;
                _excelWorkbook = _excelApplication.Workbooks.Open(_inputPathAndFile);
            }
            catch (Exception ex)
            {
                Log.Warn("InitExcelReader", "Unable to initialize the excel reader");
                Log.Warn("InitExcelReader", ex.Message);
                // Releases whatever was created before the failure, such as an application started
                // before Open threw, so no Excel process stays behind.
                CloseExcelReader();
                return new Error(ErrorCode.ExcelExportUnableToInitExcelWriter);
            }

            return Error.OK;
        }

        /// <summary>
        /// <para>Closes the excel reader and cleans up the data in the background.</para>
        /// </summary>
        /// <returns>
        /// A <code>Error</code> object. Check the <code>IsOK</code> property to get a successful result or check the
        /// <code>ErrorCode</code> for details.
        /// </returns>
        public Error CloseExcelReader()
        {
            string method = "CloseExcelReader";
            Error retVal = Error.OK;
            try
            {
                if (_excelWorkbook != null)
                {
                    // Order matters: close the workbook, release the sheet, quit the application,
                    // then release the workbook and application wrappers.
                    _excelWorkbook.Close();
                }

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

                // Collecting and waiting for finalizers frees wrappers for COM objects never
                // released explicitly, such as the Workbooks and Worksheets collections and
                // UsedRange. Without this the Excel process can keep running.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                return retVal;
            }
            catch (Exception ex)
            {
                // Failures are only logged; the method returns OK on both paths.
                Log.Warn(method, "Error while closing the excel interop instance");
                Log.Warn(method, ex.Message);
                return retVal;
            }

        }

        /// <summary>
        /// <para>Filters a worksheets name.</para>
        /// <para>An excel worksheets name is limited to 31 characters.</para>
        /// <para>Excel name characters may contain only alphanumerics, dashes (“-“), and periods. No spaces, commas, colons or slashes are allowed, for some reason. It is safest to stick to [a-zA-Z0-9\- ].</para>
        /// <para>http://stackoverflow.com/questions/451452/valid-characters-for-excel-sheet-names</para>
        /// </summary>
        /// <param name="inputName">The input string.</param>
        /// <returns>The filtered worksheet name.</returns>
        public string FilterWorksheetName(string inputName)
        {
            // Worksheet names must be <= 31 characters.
            string retVal = Regex.Replace(inputName, "[^a-zA-Z0-9\\- .]", "");

            if (retVal.Length > 31)
            {
                retVal = retVal.Substring(0, 31);
            }
            return retVal;
        }

        /// <summary>
        /// <para>Filters a filename.</para>
        /// <para>Excel name characters may contain only alphanumerics, dashes (“-“), and periods. No spaces, commas, colons or slashes are allowed.</para>
        /// <para>http://stackoverflow.com/questions/451452/valid-characters-for-excel-sheet-names</para>
        /// </summary>
        /// <param name="inputName">The input string.</param>
        /// <returns>The filtered filename.</returns>
        public string FilterExcelFileName(string inputName)
        {
            // Only letters, digits and dashes survive; spaces and dots are removed.
            string retVal = Regex.Replace(inputName, "[^a-zA-Z0-9\\-]", "");
            return retVal;
        }

        /// <summary>
        /// <para>Returns the number of workbooks used.</para>
        /// </summary>
        /// <returns>The number of workbooks or -1 if the instance is not initialized with a <code>InitExcelReader()</code> function.</returns>
        public int GetNumberOfWorkbooks()
        {
            // Stays -1 until InitExcelReader has opened a workbook.
            if (_excelWorkbook != null)
            {
                return _excelWorkbook.Worksheets.Count;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// <para>Sets the current worksheet to modify.</para>
        /// </summary>
        /// <param name="number">The worksheet number to specify.</param>
        /// <returns>
        /// A <code>Error</code> object. Check the <code>IsOK</code> property to get a successful result or check the
        /// <code>ErrorCode</code> for details.
        /// </returns>
        public Error SetCurrentWorkSheet(int number)
        {
            Error retVal = Error.OK;
            try
            {
                // Sheet numbers are 1-based. With no workbook or an out-of-range number, the
                // current sheet stays as it was and OK is still returned.
                if ((_excelWorkbook != null) && (number > 0 && number <= _excelWorkbook.Worksheets.Count))
                {
                    _excelWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)_excelWorkbook.Worksheets[number];
                    // UsedRange begins at the first used cell, not necessarily A1. Row and column
                    // numbers in ReadRow are therefore relative to that corner.
                    _range = (_excelWorkSheet == null) ? null : _excelWorkSheet.UsedRange;
                }
                return retVal;
            }
            catch (Exception ex)
            {
                Log.Warn("SetCurrentWorkSheet(int)", ex.Message);
                return new Error(ErrorCode.Unknown);
            }
        }

        /// <summary>
        /// <para>Returns the number of rows used.</para>
        /// </summary>
        /// <returns>The number of rows or -1 if the instance is not initialized with a <code>InitExcelReader()</code> function
        /// or the current worksheet is not set with <code>SetCurrentWorkSheet</code>.</returns>
        public int GetNumberOfRows()
        {
            if (_range != null)
            {
                // This is the height of the used range, not the number of the last used row.
                return _range.Rows.Count;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// <para>Read out the selected rows from startColumn until endColumn.</para>
        /// </summary>
        /// <param name="row">The row to read.</param>
        /// <param name="startColumn">The start column.</param>
        /// <param name="endColumn">The end column.</param>
        /// <param name="valueList">The values read.</param>
        /// <returns>A <code>Error</code> object. Check the <code>IsOK</code> property to get a successful result or check the
        /// <code>ErrorCode</code> for details.</returns>
        public Error ReadRow(int row, int startColumn, int endColumn, ref List<string> valueList)
        {
            if (_range == null)
            {
                // When no sheet is selected, valueList is left as the caller passed it.
                return new Error(ErrorCode.ArgInvalid);
            }

            valueList = new List<string>();

            int columnCount = _range.Columns.Count;

            // Both bounds are inclusive and 1-based. If startColumn is greater than endColumn, the
            // result is an empty list.
            for (int column = startColumn; column <= endColumn; column ++)
            {
                // Value2 gives the raw cell value without currency or date formatting, so dates
                // arrive as serial numbers. Empty cells give null and are stored as "".
                var tmpValue = _range.Cells[row, column].Value2;
                valueList.Add(tmpValue != null ? tmpValue.ToString() : "");
            }

            return Error.OK;

        }

        /// <summary>
        /// Fits the selected cells width automatically.
        /// </summary>
        /// <returns>A <code>Error</code> object. Check the <code>IsOK</code> property to get a successful result or check the
        /// <code>ErrorCode</code> for details.</returns>
        public Error AutoFitColumns()
        {
            return Error.OK;
        }

    }
}
