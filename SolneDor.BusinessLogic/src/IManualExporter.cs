using System;
using System.Threading;
using SolneDor.Base;
#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Reports progress as a Double along with state changes and errors.
    /// </summary>
    public interface IManualExporter
    {
        event Action<ManualExportState> FeedbackNotifier;

        event Action<Double> ProgressFeedbackNotifier;

        event Action<SolneDor.Base.Error> ErrorNotifier;

        /// <summary>
        /// These callbacks return a dialog result, so the user's choice can decide how the export
        /// goes on.
        /// </summary>
        void SetErrorNotifierEx(Func<Error, LightweightEntity, VmsDialogResult> errorNotifierEx);

        /// <summary>
        /// The cancellation token lets the prompt be abandoned while it waits for an answer.
        /// </summary>
        void SetErrorFeedback(Func<Error, LightweightEntity, String, CancellationToken, VmsDialogResult> errorFeedback);


        void StartExport();

        /// <summary>
        /// Stops the manual export preparation or export and removes the temporary files.
        /// This operation can take some time.
        /// </summary>
        void StopExport();
    }
}
