/*
 * Announces manual exports to the server itself. Only a start sequence event is built, and only
 * when the server is older than 7.5.0, while the complete and failure calls do nothing. The event
 * is filled from the export details and the camera entity and passed to the event agent, with no
 * system notification.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic
{
    public class ManualExportEventAgentToServer : IManualExportEventAgent
    {
        private readonly IInstallationFacade _installationFacade;

        public ManualExportEventAgentToServer(IInstallationFacade installationFacade)
        {
            _installationFacade = installationFacade;
        }

        public void AnnounceExportStart(ManualExportEvent exportEvent)
        {
            // From server version 7.5.0 on, this class does not announce the start event.
            if (!this.CanServerGenerateStartEvent())
            {
                var videoSourceUserExportSequence = new VideoSourceUserExportSequenceStart();
                this.SetEventProperties(videoSourceUserExportSequence, exportEvent);
                this.Announce(videoSourceUserExportSequence);
            }
        }

        public void AnnounceExportComplete(ManualExportEvent exportEvent)
        {
        }

        public void AnnounceExportFailure(ManualExportEvent exportEvent, ErrorCode errorCode)
        {
        }

        private bool CanServerGenerateStartEvent()
        {
            // Compared against 7.5.0, which has a build component: a server reporting 7.5.0 or 7.6
            // passes, but a two-part 7.5 compares lower because its missing build counts as -1.
            return this._installationFacade.EntityAgent.ServerVersion >= new System.Version(7, 5, 0);
        }

        private void SetEventProperties(VideoSourceUserExportSequence videoSourceUserExportSequence, ManualExportEvent exportEvent)
        {
            // The camera entity supplies the event's installation, source ID and name, and both
            // user fields get the export's user name.
            var videoSource = this._installationFacade.EntityAgent.GetLightweightEntity(exportEvent.VideoSourceId);
            videoSourceUserExportSequence.InstallationID = videoSource.InstallationID;
            videoSourceUserExportSequence.EventID = this._installationFacade.EntityAgent.NextId;
            videoSourceUserExportSequence.CauseID = exportEvent.UserId;
            videoSourceUserExportSequence.SolneDorUser = exportEvent.UserName;
            videoSourceUserExportSequence.SourceID = videoSource.ID;
            videoSourceUserExportSequence.VideoSourceName = videoSource.Name;
            videoSourceUserExportSequence.MediaTimeStart = exportEvent.Start.DateTimeToLong();
            videoSourceUserExportSequence.MediaTimeStop = exportEvent.Stop.DateTimeToLong();
            videoSourceUserExportSequence.ExportTarget = exportEvent.ExportTarget;
            videoSourceUserExportSequence.ActiveDirectoryUser = exportEvent.UserName;
        }

        private void Announce(VideoSourceUserExportSequence videoSourceUserExportSequence)
        {
            this._installationFacade.EventAgent.Announce(videoSourceUserExportSequence);
        }
    }
}
