/*
 * Runs one export asynchronously and reports start, protection, progress, a failure summary, a
 * completion string or cancellation through events; callers can also block with a timeout, cancel,
 * or poll for completion.
 */
using System;
using System.Threading.Tasks;
using Lanratra.Export.Contract.Interfaces;

namespace Lanratra.Export.Advanced.Contract.Export.Interfaces
{
    public interface IExporter
    {
        event Action ExportStarted;

        event Action ProtectingStarted;

        event Action<double, TimeSpan> ProgressChanged;

        event Action<IExportSummary> ExportFailed;

        event Action<string> ExportCompleted;

        event Action ExportCancelled;

        Task StartExportAsync();

        string WaitForCompletion(int timeout);

        void Cancel();

        bool IsExportCompleted();
    }
}
