/*
 * Announces manual exports as events on an installation. Each announce call builds a start,
 * complete or failure sequence event, fills it from the export details and the camera's
 * lightweight entity, and hands it to the installation's event agent. On servers of version 7.5 or
 * later, a system notification with a generated title and message follows. A start is always
 * announced, while complete and failure are sent only to those newer servers. The installation is
 * either fixed at construction or looked up by ID in a repository.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic
{
    public class ManualExportEventAgentToClient : IManualExportEventAgent
    {
        private readonly IInstallationFacade _installationFacade;
        private readonly IInstallationRepository _installationRepository;
        /// <summary>
        /// One announcer is shared by all notifications sent through this instance.
        /// </summary>
        private readonly SystemNotificationAnnouncer _systemNotificationAnnouncer = new SystemNotificationAnnouncer();

        /// <summary>
        /// Only the repository is set, so each export's installation is resolved by its ID.
        /// </summary>
        public ManualExportEventAgentToClient(IInstallationRepository installationRepository)
        {
            _installationRepository = installationRepository;
        }

        /// <summary>
        /// With a fixed facade, every export goes to this installation whatever its InstallationId
        /// is.
        /// </summary>
        public ManualExportEventAgentToClient(IInstallationFacade installationFacade)
        {
            _installationFacade = installationFacade;
        }

        /// <summary>
        /// Sent regardless of server version; whether a notification follows depends on the version
        /// check in Announce.
        /// </summary>
        public void AnnounceExportStart(ManualExportEvent exportEvent)
        {
            var videoSourceUserExportSequence = new VideoSourceUserExportSequenceStart();
            SetEventProperties(videoSourceUserExportSequence, exportEvent);
            Announce(videoSourceUserExportSequence);
        }

        public void AnnounceExportComplete(ManualExportEvent exportEvent)
        {
            // Servers older than 7.5 receive neither a complete event nor a notification.
            if (CanServerHandleCompleteEvent(exportEvent))
            {
                var videoSourceUserExportSequence = new VideoSourceUserExportSequenceComplete();
                SetEventProperties(videoSourceUserExportSequence, exportEvent);
                Announce(videoSourceUserExportSequence);
            }
        }

        public void AnnounceExportFailure(ManualExportEvent exportEvent, ErrorCode errorCode)
        {
            // Uses the same version gate as completion; the error code reaches only the
            // notification, not the sequence event.
            if (CanServerHandleFailureEvent(exportEvent))
            {
                var videoSourceUserExportSequence = new VideoSourceUserExportSequenceFailure();
                SetEventProperties(videoSourceUserExportSequence, exportEvent);
                Announce(videoSourceUserExportSequence, errorCode);
            }
        }

        private IInstallationFacade GetInstallationFacade(ManualExportEvent exportEvent)
        {
            return GetInstallationFacade(exportEvent.InstallationId);
        }

        private IInstallationFacade GetInstallationFacade(Guid installationId)
        {
            // The fixed facade takes precedence, and the repository is consulted only when no
            // facade was given.
            return _installationFacade ?? _installationRepository.GetInstallationFacade(installationId);
        }

        private static bool IsServerAtLeastVersion7_5(IInstallationFacade installationFacade)
        {
            // System.Version compares component by component, with a missing build counting as -1:
            // 7.5 and 7.5.0 pass, while 7.4.9 fails.
            return installationFacade.EntityAgent.ServerVersion >= new Version(7, 5);
        }

        private bool CanServerHandleCompleteEvent(ManualExportEvent exportEvent)
        {
            return IsServerAtLeastVersion7_5(GetInstallationFacade(exportEvent));
        }

        private bool CanServerHandleFailureEvent(ManualExportEvent exportEvent)
        {
            return IsServerAtLeastVersion7_5(GetInstallationFacade(exportEvent));
        }

        private static bool CanServerHandleSystemNotification(IInstallationFacade installationFacade)
        {
            return IsServerAtLeastVersion7_5(installationFacade);
        }

        /// <summary>
        /// The facade comes from the export's InstallationId, but the event's InstallationID is
        /// taken from the camera entity, and Announce later resolves the facade by that second ID.
        /// Both user fields receive the same name.
        /// </summary>
        private void SetEventProperties(VideoSourceUserExportSequence videoSourceUserExportSequence, ManualExportEvent exportEvent)
        {
            var installationFacade = GetInstallationFacade(exportEvent);
            var videoSource = installationFacade.EntityAgent.GetLightweightEntity(exportEvent.VideoSourceId);
            videoSourceUserExportSequence.InstallationID = videoSource.InstallationID;
            videoSourceUserExportSequence.EventID = installationFacade.EntityAgent.NextId;
            videoSourceUserExportSequence.CauseID = exportEvent.UserId;
            videoSourceUserExportSequence.SolneDorUser = exportEvent.UserName;
            videoSourceUserExportSequence.SourceID = videoSource.ID;
            videoSourceUserExportSequence.VideoSourceName = videoSource.Name;
            // Export times are stored as longs through DateTimeToLong, and CreateMessage converts
            // them back for display.
            videoSourceUserExportSequence.MediaTimeStart = exportEvent.Start.DateTimeToLong();
            videoSourceUserExportSequence.MediaTimeStop = exportEvent.Stop.DateTimeToLong();
            videoSourceUserExportSequence.ExportTarget = exportEvent.ExportTarget;
            videoSourceUserExportSequence.ActiveDirectoryUser = exportEvent.UserName;
        }

        private void Announce(VideoSourceUserExportSequence videoSourceUserExportSequence, ErrorCode errorCode = ErrorCode.OK)
        {
            var installationFacade = GetInstallationFacade(videoSourceUserExportSequence.InstallationID);
            // The sequence event is announced before any notification, so it still goes out when
            // the notification is skipped.
            installationFacade.EventAgent.Announce(videoSourceUserExportSequence);
            if (CanServerHandleSystemNotification(installationFacade))
            {
                // ErrorCode stays OK for start and complete announcements, because only the
                // failure path passes a code.
                var systemNotification = new SystemNotification
                {
                    SourceEntityId = videoSourceUserExportSequence.SourceID,
                    Title = CreateTitle(videoSourceUserExportSequence),
                    Message = CreateMessage(videoSourceUserExportSequence),
                    SourceEventType = videoSourceUserExportSequence.Type,
                    ErrorCode = (int)errorCode
                };
                _systemNotificationAnnouncer.Announce(installationFacade, systemNotification);
            }
        }

        /// <summary>
        /// Start, and any other event type, falls to the default title.
        /// </summary>
        private static string CreateTitle(VideoSourceUserExportSequence videoSourceUserExportSequence)
        {
            switch (videoSourceUserExportSequence.Type)
            {
                case EventType.VideoSourceUserExportSequenceFailure:
                    return "Manual export failed";
                case EventType.VideoSourceUserExportSequenceComplete:
                    return "Manual export completed";
                default:
                    return "Manual export started";
            }
        }

        /// <summary>
        /// Placeholders in order: user, camera name, event time, export target, then the start and
        /// stop of the export range.
        /// </summary>
        private static string CreateMessage(VideoSourceUserExportSequence videoSourceUserExportSequence)
        {
            string message;
            switch (videoSourceUserExportSequence.Type)
            {
                case EventType.VideoSourceUserExportSequenceFailure:
                    message = "User '{0}' export of camera '{1}' at {2} to path '{3}' failed. (Export time range from '{4}' to '{5}')";
                    break;
                case EventType.VideoSourceUserExportSequenceComplete:
                    message = "User '{0}' completed export of camera '{1}' at {2} to path '{3}'. (Export time range from '{4}' to '{5}')";
                    break;
                default:
                    message = "User '{0}' started export of camera '{1}' at {2} to path '{3}'. (Export time range from '{4}' to '{5}')";
                    break;
            }

            // The Active Directory name wins unless it is null or whitespace; SetEventProperties
            // fills both fields with the same user name.
            var solneDorUser = string.IsNullOrWhiteSpace(videoSourceUserExportSequence.ActiveDirectoryUser) ? videoSourceUserExportSequence.SolneDorUser : videoSourceUserExportSequence.ActiveDirectoryUser;
            return string.Format(message,
                solneDorUser,
                videoSourceUserExportSequence.VideoSourceName,
                videoSourceUserExportSequence.Time,
                videoSourceUserExportSequence.ExportTarget,
                videoSourceUserExportSequence.MediaTimeStart.LongToDateTime(),
                videoSourceUserExportSequence.MediaTimeStop.LongToDateTime());
        }
    }
}
