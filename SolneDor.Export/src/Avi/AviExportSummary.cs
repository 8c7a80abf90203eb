/*
 * Specializes the shared export summary for AVI output, adding only constructors.
 */
using System;
using SolneDor.Export.Interfaces;

namespace SolneDor.Export.Avi
{
    public class AviExportSummary : ExportSummary
    {
        /// <summary>
        /// Records the given exception with a failed status.
        /// </summary>
        public AviExportSummary(Exception exception)
            : base(ExportStatus.Failed, exception)
        {
        }

        public AviExportSummary(ExportStatus status)
            : base(status)
        {

        }
    }
}
