using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Excel = Microsoft.Office.Interop.Excel;

using SolneDor.ImageResources;

namespace SolneDor.Base
{
    /// <summary>
    /// Interface for Excel customer import
    /// </summary>
    public interface ExcelReader
    {
        /// <summary>
        /// Initialises the Excel reader
        /// </summary>
        /// <param name="inputFolder"></param>
        /// <param name="inputFile"></param>
        /// <returns></returns>
        Error InitExcelReader(string inputFolder, string inputFile);

        /// <summary>
        /// Initialises the Excel Reader
        /// Opens an Excel file and retrieves workbooks and worksheet information
        /// </summary>
        /// <param name="inputFolder">Folder with input Excel file name</param>
        /// <param name="inputFile">File name of input Excel file</param>
        /// <param name="fileExtension">File extension of Excel file</param>
        /// <returns></returns>
        Error InitExcelReader(string inputFolder, string inputFile, string fileExtension);

        /// <summary>
        /// Switches the xlApp or xlWorkbook references off
        /// </summary>
        /// <returns></returns>
        Error CloseExcelReader();

        /// <summary>
        /// Reads a row of a customer input Excel file
        /// </summary>
        /// <param name="row"></param>
        /// <param name="startColumn"></param>
        /// <param name="endColumn"></param>
        /// <param name="valueList"></param>
        /// <returns></returns>
        Error ReadRow(int row, int startColumn, int endColumn, ref List<String> valueList);

        /// <summary>
        /// Retrieves the number of workbooks in the init file
        /// </summary>
        /// <returns></returns>
        int GetNumberOfWorkbooks();

        /// <summary>
        /// Retrieves the number of rows in the current workbook
        /// </summary>
        /// <returns></returns>
        int GetNumberOfRows();

        /// <summary>
        /// Sets the current work sheet in the workbook
        /// </summary>
        /// <param name="number">Sheet number in the workbook</param>
        /// <returns></returns>
        Error SetCurrentWorkSheet(int number);

        /// <summary>
        /// Disposes everything, call after closeSession
        /// </summary>
        void Dispose();
    }

    public interface IExcelWriter
    {
        /// <summary>
        /// Creates a new workbook in the output Excel file
        /// </summary>
        /// <returns>ErrorHandler.System_Error on error or ErrorHandler.No_Error</returns>
        Error CreateNewWorkBook();

        /// <summary>
        /// Creates a new worksheet in the output Excel file
        /// </summary>
        /// <param name="nameNewWorkSheet"></param>
        /// <returns>ErrorHandler.System_Error on error or ErrorHandler.No_Error</returns>
        Error CreateNewWorkSheet(string nameNewWorkSheet);

        /// <summary>
        /// Inits the Excel Writer process
        /// starts a new instance of Excel and creates a new Excel Workbook
        /// </summary>
        /// <param name="outputFolder">Complete folder path with output file name and extension</param>
        /// <param name="outputFile">Output file name</param>
        /// <returns>ErrorHandler.No_Error if successful, else ErrorHandler.System_Error</returns>
        Error InitExcelWriter(string outputFolder, string outputFile);

        /// <summary>
        /// Inits the Excel Writer process
        /// starts a new instance of Excel and creates a new Excel Workbook
        /// </summary>
        /// <param name="outputFolder">Complete folder path with output file name and extension</param>
        /// <param name="outputFile">Output file name</param>
        /// <param name="fileExtension">File extension of the Excel file</param>
        /// <returns>ErrorHandler.No_Error if successful, else ErrorHandler.System_Error</returns>
        Error InitExcelWriter(string outputFolder, string outputFile, string fileExtension);

        /// <summary>
        /// Closes the Excel writer process
        /// Releases the Excel COM objects
        /// Deletes all reference on the COM objects
        /// </summary>
        /// <returns></returns>
        Error CloseExcelWriter();

        /// <summary>
        /// Writes a row in an Excel sheet from alist of strings
        /// </summary>
        /// <param name="row">Number of the current Excel row</param>
        /// <param name="startColumn">Start column in Excel file</param>
        /// <param name="valueList">List of strings</param>
        /// <returns></returns>
        Error WriteRow(int row, int startColumn, List<String> valueList);

        /// <summary>
        /// Writes a single Excel cell
        /// </summary>
        /// <param name="row">Current Excel row</param>
        /// <param name="column">Current Excel column</param>
        /// <param name="value">Cell text</param>
        /// <returns></returns>
        Error WriteAt(int row, int column, string value);

        /// <summary>
        /// Formats full rows defined by startRow and endRow
        /// </summary>
        /// <param name="startRow">First row with text</param>
        /// <param name="endRow">Last row with text</param>
        /// <param name="format">Format properties</param>
        /// <returns></returns>
        Error FormatRows(int startRow, int endRow, ExcelFormatSettings format);

        /// <summary>
        /// Formats full columns defined by startColumn and endColumn
        /// </summary>
        /// <param name="startColumn">First column with text</param>
        /// <param name="endColumn">Last column with text</param>
        /// <param name="format">Format properties</param>
        /// <returns></returns>
        Error FormatColumns(int startColumn, int endColumn, ExcelFormatSettings format);

        /// <summary>
        /// Formates a specific cell range in an Excel sheet with specific properties
        /// </summary>
        /// <param name="startRow">First row with text</param>
        /// <param name="endRow">Last row with text</param>
        /// <param name="startColumn">First column with text</param>
        /// <param name="endColumn">Last column with text</param>
        /// <param name="format">Format properties</param>
        /// <returns></returns>
        Error FormatCells(int startRow, int endRow, int startColumn, int endColumn, ExcelFormatSettings format);

        /// <summary>
        /// Freezes top rows or left column
        /// </summary>
        /// <param name="fixRows">Freezes fixRows rows</param>
        /// <param name="fixColumns">Freezes fixColumns columns</param>
        /// <returns></returns>
        Error FreezeCells(int fixRows, int fixColumns);

        /// <summary>
        /// Saves an Excel workbook at the given filename and folder
        /// Renames Excel workbook according to the user string
        /// </summary>
        /// <returns></returns>
        Error SaveWorkbook();

        /// <summary>
        /// Retrieves the number of sheets in a workbook
        /// </summary>
        /// <returns>Number of sheets in workbook</returns>
        int GetNumberOfWorkbooks();

        /// <summary>
        /// Sets the output workbook which should be printed actively
        /// used when a output file is specified with multiple sheets
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        Error SetCurrentWorkSheet(int number);

        /// <summary>
        /// Disposes the Excel Writer process
        /// </summary>
        void Dispose();

        /// <summary>
        /// Activates the auto fit function of columns
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        Error AutoFitColumns(int row, int column);

        /// <summary>
        /// Writes text to a specified cell without trying to interpret the string itself.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        Error WritePlainStringAt(int row, int column, string value);
    }
}
