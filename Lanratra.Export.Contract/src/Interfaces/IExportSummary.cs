/*
 * Progress snapshot of an export: status, runtime, position counters, frame count and a
 * percentage.
 */
using System;
using Lanratra.Export.Contract.Enums;
using Lanratra.Media.Contract.Exception;
using Lanratra.Media.Contract.Interfaces;

namespace Lanratra.Export.Contract.Interfaces
{
    public interface IExportSummary
    {
        ExportStatus Status { get; set; }
        TimeSpan Runtime { get; set; }
        long TotalDuration { get; set; }
        long TotalPosition { get; set; }
        long Position { get; set; }
        long ExportedFrames { get; set; }
        /// <summary>
        /// Exception and ExportSequence have only getters, so interface users cannot replace them.
        /// </summary>
        ExportException Exception { get; }
        IExportSequence ExportSequence { get; }
        double GetPercent();
    }
}
