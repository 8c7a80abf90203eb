using SolneDor.Controls.ViewModels.Export;

namespace SolneDor.Controls
{
    /// <summary>
    /// An AVI export in the export status list; the list queues these and starts at most the configured number
    /// at a time.
    /// </summary>
    public abstract class AviExportViewModel : ExportStatusViewModel
    {
    }
}
