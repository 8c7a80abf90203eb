using Lanratra.Export.Contract.Enums;
using Lanratra.Media.Contract.Interfaces;
using System;
using System.Threading.Tasks;

namespace Lanratra.Export.Contract.Interfaces
{
    /// <summary>
    /// Central interface to start an export.
    /// </summary>
    public interface IExportHandler : IDisposable
    {
        /// <summary>
        /// Timespan after which we stop trying to do any requests.
        /// </summary>
        TimeSpan RequestTimeout { get; set; }

        /// <summary>
        /// Set this to get updates on the export.
        /// </summary>
        Action<IExportSummary> StatusChanged { set; }

        /// <summary>
        /// Async call that does the export on a worker thread.
        /// The export can be cancelled via <see cref="Cancel"/>.
        /// </summary>
        /// <returns>The exporting task.</returns>
        Task StartAsync();

        /// <summary>
        /// Attempts to cancels the running export
        /// </summary>
        void Cancel();

        /// <summary>
        /// Indicates if the export was cancelled or not
        /// </summary>
        bool IsCanceled();
    }
}
