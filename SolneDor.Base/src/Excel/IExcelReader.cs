using System.IO.Abstractions;
using SolneDor.Base.Excel.ObjectModel;
using SolneDor.Base.ObjectModel;

namespace SolneDor.Base.Excel
{
    /// <summary>
    /// Open a file before RowCount or ReadRow are used. Errors come back as Error values, not
    /// exceptions. Disposal state is readable through IDisposableState.
    /// </summary>
    public interface IExcelReader : IDisposableState, IExcelFileHandler
    {
        /// <summary>
        /// Number of rows in the sheet currently selected.
        /// </summary>
        int RowCount { get; }

        /// <summary>
        /// 打开Excel文件
        /// </summary>
        /// <param name="folder">文件夹</param>
        /// <param name="fileNameWithoutExtension">不带扩展名的文件名</param>
        /// <param name="fileExtension">文件扩展名</param>
        Error OpenFile(string folder, string fileNameWithoutExtension, string fileExtension = ".xlsx");

        /// <summary>
        /// 打开Excel文件
        /// </summary>
        Error OpenFile(IFileInfo fileInfo);

        /// <summary>
        /// 读取行数据
        /// </summary>
        /// <param name="rowNumber">行号</param>
        /// <param name="startColumn">开始列</param>
        /// <param name="endColumn">结束列</param>
        /// <param name="cells">返回的数据</param>
        Error ReadRow(int rowNumber, int startColumn, int endColumn, out string[] cells);
    }
}
