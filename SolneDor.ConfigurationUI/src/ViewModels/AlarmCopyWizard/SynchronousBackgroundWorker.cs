/*
 * Implements IBackgroundWorker on the calling thread. RunWorkerAsync raises DoWork and then
 * RunWorkerCompleted before it returns, and it always reports no result, no error and not
 * cancelled.
 */
using SolneDor.Controls;
using System;
using System.ComponentModel;

namespace SolneDor.ConfigurationUI.ViewModels.AlarmCopyWizard
{
    public class SynchronousBackgroundWorker : IBackgroundWorker
    {
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<RunWorkerCompletedEventArgs> RunWorkerCompleted;
        public event EventHandler<DoWorkEventArgs> DoWork;

        public SynchronousBackgroundWorker()
        {
        }

        public bool CancellationPending { get; set; }
        public bool WorkerReportsProgress { get; set; }
        public bool WorkerSupportsCancellation { get; set; }

        public void ReportProgress(int count)
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(count, null));
        }

        /// <summary>
        /// Only sets the flag. DoWork handlers must check CancellationPending themselves, and
        /// completion still reports not cancelled.
        /// </summary>
        public void CancelAsync()
        {
            CancellationPending = true;
        }

        public void RunWorkerAsync()
        {
            DoWork?.Invoke(this, new DoWorkEventArgs(null));
            RunWorkerCompleted?.Invoke(this, new RunWorkerCompletedEventArgs(null, null, false));
        }
    }
}
