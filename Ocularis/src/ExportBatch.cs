namespace Ocularis
{
    /// <summary>
    /// A set of export jobs whose status IExportPlugin.ExportStatusUpdate reports.
    /// </summary>
    public class ExportBatch
    {
    }
}
