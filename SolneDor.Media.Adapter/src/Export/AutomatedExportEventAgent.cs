/*
 * Turns the start of an export into a VideoSourceAutomatedExport event and announces it through
 * the camera's installation, while completion and failure raise no event here. The start path
 * first looks up the video source entity, so a camera that can't be found ends in the
 * ExportException from EntityHelper before any event is built.
 */
using System;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media.Adapter.Helper;
using EntityHelper = SolneDor.Media.Adapter.Helper.EntityHelper;

namespace SolneDor.Media.Adapter.Export
{
    public class AutomatedExportEventAgent : IExportEventAgent
    {
        public void AnnounceExportStart(IExportEvent exportEvent)
        {
            var videoSourceEntity = EntityHelper.GetVideoSourceEntity(exportEvent.Camera.CameraId, exportEvent.Camera.InstallationId);
            // EventID comes from the entity agent's NextId and Time from the local clock. The
            // media start and stop go through TimeConversion to long values, and the export file
            // name becomes the event's target.
            var automatedExport = new VideoSourceAutomatedExport
            {
                InstallationID = exportEvent.Camera.InstallationId,
                EventID = InstallationManager.GetInstance().GetInstallation(exportEvent.Camera.InstallationId).EntityAgent.NextId,
                SourceID = videoSourceEntity.ID,
                Time = DateTime.Now,
                VideoSourceName = videoSourceEntity.Name,
                MediaTimeStart = TimeConversion.DateTimeToLong(exportEvent.Start),
                MediaTimeStop = TimeConversion.DateTimeToLong(exportEvent.Stop),
                ExportTarget = exportEvent.Filename
            };

            InstallationManager.GetInstance().GetInstallation(exportEvent.Camera.InstallationId).EventAgent.Announce(automatedExport);
        }

        public void AnnounceExportComplete(IExportEvent exportEvent)
        {
        }

        public void AnnounceExportFailure(IExportEvent exportEvent, Enum errorCode)
        {
        }
    }
}
