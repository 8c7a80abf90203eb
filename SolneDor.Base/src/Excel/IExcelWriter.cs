using System.Collections.Generic;
using System.IO.Abstractions;
using SolneDor.Base.Excel.ObjectModel;
using SolneDor.Base.ObjectModel;

namespace SolneDor.Base.Excel
{
    /// <summary>
    /// Order of use: CreateFile, then AddWorksheet or SelectSheet, then writes and formats, then
    /// SaveWorkbook to keep them. Each call returns an Error rather than throwing.
    /// </summary>
    public interface IExcelWriter : IDisposableState, IExcelFileHandler
    {
        /// <summary>
        /// 创建Excel文件
        /// </summary>
        /// <param name="folder">文件夹</param>
        /// <param name="fileNameWithoutExtension">不带扩展名的文件名</param>
        /// <param name="fileExtension">文件扩展名</param>
        Error CreateFile(in string folder, in string fileNameWithoutExtension, in string fileExtension = ".xlsx");

        /// <summary>
        /// 创建Excel文件
        /// </summary>
        Error CreateFile(IFileInfo fileInfo);

        /// <summary>
        /// 添加工作表
        /// </summary>
        /// <param name="sheetName">工作表名称</param>
        Error AddWorksheet(in string sheetName);

        /// <summary>
        /// 写入一行
        /// </summary>
        /// <param name="rowNumber">行号</param>
        /// <param name="startColumn">开始列</param>
        /// <param name="cells">数据</param>
        Error WriteRow(int rowNumber, int startColumn, IEnumerable<string> cells);

        /// <summary>
        /// 写入一行
        /// </summary>
        /// <param name="rowNumber">行号</param>
        /// <param name="startColumn">开始列</param>
        /// <param name="cells">数据</param>
        Error WriteRow(int rowNumber, int startColumn, params string[] cells);

        /// <summary>
        /// 写入一个单元格
        /// </summary>
        Error WriteAt(int rowNumber, int columnNumber, in string value);

        /// <summary>
        /// 写入一个单元格
        /// </summary>
        Error WriteAt(int rowNumber, int columnNumber, int value);

        /// <summary>
        /// 写入一个单元格
        /// </summary>
        Error WriteAt(int rowNumber, int columnNumber, float value);

        /// <summary>
        /// 格式化行
        /// </summary>
        /// <param name="startRow">开始行</param>
        /// <param name="endRow">结束行</param>
        /// <param name="formatSettings">格式</param>
        Error FormatRows(int startRow, int endRow, ExcelFormatSettings formatSettings);

        /// <summary>
        /// 格式化列
        /// </summary>
        /// <param name="startColumn">开始列</param>
        /// <param name="endColumn">结束列</param>
        /// <param name="formatSettings">格式</param>
        Error FormatColumns(int startColumn, int endColumn, ExcelFormatSettings formatSettings);

        /// <summary>
        /// 格式化单元格
        /// </summary>
        /// <param name="startRow">开始行</param>
        /// <param name="endRow">结束行</param>
        /// <param name="startColumn">开始列</param>
        /// <param name="endColumn">结束列</param>
        /// <param name="formatSettings">格式</param>
        Error FormatCells(int startRow, int endRow, int startColumn, int endColumn, ExcelFormatSettings formatSettings);

        /// <summary>
        /// 冻结单元格
        /// </summary>
        Error FreezeCells(int rowNumber, int columnNumber);

        /// <summary>
        /// 保存工作簿到当前文件
        /// </summary>
        Error SaveWorkbook();

        /// <summary>
        /// 自动调整列宽
        /// </summary>
        Error AutoFitColumns(int columnNumber);
    }
}
