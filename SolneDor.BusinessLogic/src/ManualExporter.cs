using System;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Exports the recordings of the cameras in the export info on the server of their installation and, if
    /// asked, transfers them to the client, through the installation's import-export agents. The client's
    /// export views set the error callbacks as properties; the export itself is the one of
    /// LegacyManualExporter.
    /// </summary>
    public class ManualExporter
    {
#pragma warning disable 618
        private readonly LegacyManualExporter _exporter;

        public ManualExporter(ManualExportInfo manualExportInfo)
        {
            var installation = InstallationManager.GetInstance().GetInstallationFacade(manualExportInfo.Cameras.First().Item1);
            _exporter = new LegacyManualExporter(manualExportInfo, installation, new DefaultTaskService(), new DefaultTimeService());
#pragma warning restore 618
            _exporter.SetErrorNotifierEx((error, camera) => ErrorNotifierEx?.Invoke(error, camera) ?? VmsDialogResult.Cancel);
            _exporter.SetErrorFeedback((error, camera, message, cancel) => ErrorFeedback?.Invoke(error, camera, message) ?? VmsDialogResult.Cancel);
        }

        public event Action<ManualExportState> FeedbackNotifier
        {
            add => _exporter.FeedbackNotifier += value;
            remove => _exporter.FeedbackNotifier -= value;
        }

        public event Action<Error> ErrorNotifier
        {
            add => _exporter.ErrorNotifier += value;
            remove => _exporter.ErrorNotifier -= value;
        }

        /// <summary>
        /// Asked what to do when the export of a camera fails; without it the export is cancelled.
        /// </summary>
        public Func<Error, LightweightEntity, VmsDialogResult> ErrorNotifierEx { get; set; }

        /// <summary>
        /// Asked what to do about an error with a message for the user; without it the export is cancelled.
        /// </summary>
        public Func<Error, LightweightEntity, string, VmsDialogResult> ErrorFeedback { get; set; }

        public void StartExport()
        {
            _exporter.StartExport();
        }

        public void StopExport()
        {
            _exporter.StopExport();
        }
    }
}
