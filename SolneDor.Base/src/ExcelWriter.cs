/*
 * Declares the operations a spreadsheet writer offers: initializing output, creating workbooks and
 * sheets, writing and formatting cells, and saving. Most calls report their outcome as an Error.
 */
using System.Collections.Generic;

namespace SolneDor.Base
{
    /// <summary>
    /// Dispose and GetNumberOfWorkbooks are the only members that do not return Error; whether rows
    /// and columns start at 0 or 1 is left to each implementation.
    /// </summary>
    public interface ExcelWriter
    {
        Error CreateNewWorkBook();
        Error CreateNewWorkSheet(string nameNewWorkSheet);
        Error InitExcelWriter(string outputFolder, string outputFile);
        Error InitExcelWriter(string outputFolder, string outputFile, string fileExtension);
        Error CloseExcelWriter();
        Error WriteRow(int row, int startColumn, List<string> valueList);
        Error WriteAt(int row, int column, string value);
        Error FormatRows(int startRow, int endRow, ExcelFormatSettings format);
        Error FormatColumns(int startColumn, int endColumn, ExcelFormatSettings format);
        Error FormatCells(int startRow, int endRow, int startColumn, int endColumn, ExcelFormatSettings format);
        Error FreezeCells(int fixRows, int fixColumns);
        Error SaveWorkbook();
        int GetNumberOfWorkbooks();
        Error SetCurrentWorkSheet(int number);
        void Dispose();
        Error AutoFitColumns(int row, int column);
        Error WritePlainStringAt(int row, int column, string value);
    }
}
