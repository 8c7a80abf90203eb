/*
 * Wraps an export handler as a queue worker. Start hooks the handler's status reports, runs its
 * asynchronous export and, when that task finishes for any reason, maps the outcome to an
 * ErrorCode. Progress summaries pass straight to the update callback, and the latest one is kept
 * so the end step can see an exception it carried. Each adapter gets a fresh Guid as its
 * Identifier.
 */
using System;
using System.Threading.Tasks;
using Lanratra.Export.Contract.Interfaces;
using SolneDor.Base;
using SolneDor.Base.Worker;

namespace SolneDor.Media.Adapter.Export
{
    public class AviExportAdapter : IWorker
    {
        private readonly IExportHandler _handler;
        private readonly Action<IExportSummary> _updateCallback;
        private readonly Action<ErrorCode> _endedCallback;

        private Task _task;
        private IExportSummary _lastExportSummary;

        public object Identifier { get; }
        public bool IsRunning => _task != null && !_task.IsCompleted;

        public event Action<IWorker> Ended;

        public AviExportAdapter(IExportHandler handler, Action<IExportSummary> updateCallback, Action<ErrorCode> endedCallback)
        {
            _handler = handler;
            _updateCallback = updateCallback;
            _endedCallback = endedCallback;
            Identifier = Guid.NewGuid();
        }

        public void Start()
        {
            // The status hook is set before StartAsync, so summaries raised as soon as the export
            // begins already reach OnStatusUpdated.
            _handler.StatusChanged = OnStatusUpdated;

            // ContinueWith runs on success, fault and cancellation alike, so OnExportEnded is the
            // single exit. IsRunning stays true until this continuation has finished.
            _task = _handler.StartAsync().ContinueWith(OnExportEnded);
        }

        public void Cancel()
        {
            _handler.Cancel();
        }

        private void OnStatusUpdated(IExportSummary summary)
        {
            _lastExportSummary = summary;
            _updateCallback?.Invoke(summary);
        }

        private void OnExportEnded(Task task)
        {
            var errorCode = default(ErrorCode);
            // Cancellation is checked first, and default(ErrorCode) stands for success. For
            // example, a write exception after a cancel is still reported as
            // UserInputDataAbortedByUser.
            if (_handler.IsCanceled())
            {
                errorCode = ErrorCode.UserInputDataAbortedByUser;
            }
            else if (_lastExportSummary?.Exception != null || task.Exception != null)
            {
                errorCode = ErrorCode.MediaExportErrorAviFileWrite;
            }

            // The worker's Ended event fires before the caller's callback gets the code.
            Ended?.Invoke(this);
            _endedCallback?.Invoke(errorCode);
        }
    }
}
