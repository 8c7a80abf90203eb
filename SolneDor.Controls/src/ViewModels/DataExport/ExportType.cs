/*
 * File formats and page orientations for data export tables.
 */
namespace SolneDor.Controls.ViewModels.DataExport
{
    public enum ExportType
    {
        CSV,
        PDF,
        EXCEL
    }

    public enum TableOrientation
    {
        Portrait,
        Landscape
    }
}
