/*
 * Reports the outcome of an export: its status, an optional failure exception and progress
 * counters that callers fill in through the setters.
 */
using System;
using SolneDor.Export.Interfaces;

namespace SolneDor.Export
{
    public class ExportSummary : IExportSummary
    {
        public ExportSummary(ExportStatus status)
        {
            Status = status;
        }

        public ExportSummary(ExportStatus status, Exception exception)
        {
            Status = status;
            Exception = exception;
        }

        public ExportStatus Status { get; set; }

        public TimeSpan Runtime { get; set; }

        public long TotalDuration { get; set; }

        public long TotalPosition { get; set; }

        public long Start { get; set; }

        public long Stop { get; set; }

        public long ExportedFrames { get; set; }

        public Exception Exception { get; }

        /// <summary>
        /// Progress as position over duration, so 2500 of 10000 gives 25; with TotalDuration zero
        /// the floating-point division yields NaN or infinity instead of throwing.
        /// </summary>
        public double GetPercent()
        {
            return ((double)TotalPosition / TotalDuration) * 100;
        }

        public override string ToString()
        {
            // Divides by 1000 and rounds to three places, so 12345 prints 12.345.
            string text = string.Format("Duration (in sec): {0} / ", Math.Round(TotalDuration / 1000.0, 3));
            text += string.Format("Running time: {0}min\n\r", Math.Round(Runtime.TotalMinutes, 2));

            if (Exception != null)
                text += "Error message: '" + Exception.Message + "'";

            return text;
        }
    }
}
