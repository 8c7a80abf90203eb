using System;

namespace SolneDor.Export.Interfaces
{
    /// <summary>
    /// The state and progress of an export, handed to the handler's StatusChanged.
    /// </summary>
    public interface IExportSummary
    {
        ExportStatus Status { get; set; }
        TimeSpan Runtime { get; set; }
        long TotalDuration { get; set; }
        long TotalPosition { get; set; }
        long Start { get; set; }
        long Stop { get; set; }
        long ExportedFrames { get; set; }
        Exception Exception { get; }
        double GetPercent();
    }
}
