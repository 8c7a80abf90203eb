using System;
using System.ComponentModel;

namespace SolneDor.Controls
{
    /// <summary>
    /// A worker in the manner of System.ComponentModel.BackgroundWorker, as the configuration mode's wait dialogs run
    /// their work on it: DoWork runs the work, which reports progress and looks at CancellationPending, and
    /// RunWorkerCompleted follows it.
    /// </summary>
    public interface IBackgroundWorker
    {
        event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        event EventHandler<RunWorkerCompletedEventArgs> RunWorkerCompleted;

        event EventHandler<DoWorkEventArgs> DoWork;

        bool CancellationPending { get; }

        bool WorkerReportsProgress { get; set; }

        bool WorkerSupportsCancellation { get; set; }

        void ReportProgress(int percentProgress);

        void CancelAsync();

        void RunWorkerAsync();
    }
}
