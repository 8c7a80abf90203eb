namespace SolneDor.Base.Excel.ObjectModel
{
    /// <summary>
    /// Shared by reader and writer, so both select the sheet they work on in the same way.
    /// </summary>
    public interface IExcelFileHandler
    {
        /// <summary>
        /// 工作表数量
        /// </summary>
        int NumberOfWorkSheets { get; }

        /// <summary>
        /// 选择工作表
        /// </summary>
        Error SelectSheet(int sheetNumber);
    }
}
