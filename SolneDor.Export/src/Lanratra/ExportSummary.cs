using System;
using Lanratra.Export.Contract.Enums;
using Lanratra.Export.Contract.Interfaces;
using Lanratra.Media.Contract.Exception;
using Lanratra.Media.Contract.Interfaces;

namespace Lanratra.Export
{
    /// <summary>
    /// The state and progress of an export as the handler reports it; an exception means ERROR.
    /// </summary>
    public class ExportSummary : IExportSummary
    {
        public ExportSummary(ExportStatus status)
        {
            Status = status;
        }

        public ExportSummary(ExportException exception) : this(ExportStatus.ERROR)
        {
            Exception = exception;
        }

        public ExportStatus Status { get; set; }
        public TimeSpan Runtime { get; set; }
        public long TotalDuration { get; set; }
        public long TotalPosition { get; set; }
        public long Position { get; set; }
        public long ExportedFrames { get; set; }
        public ExportException Exception { get; }
        public IExportSequence ExportSequence { get; set; }

        public double GetPercent()
        {
            return (double)TotalPosition / TotalDuration * 100;
        }
    }
}
