/*
 * Serves archive requests for a session: whether a comment is needed before switching to archive
 * mode, recording that comment as a live-to-archive mode-change event, listing a camera's recorded
 * ranges, and logging a single-image export event. Each public method creates its result object
 * first and fills it inside a try block. Any exception becomes an UnknownFault code instead of
 * propagating, so the caller always gets an object back. The methods keep no state of their own;
 * they work through Installation, InstallationManager and GatewayServiceLogic.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SolneDor.GatewayService
{
    internal class ArchiveHandling : Handling
    {
        public ArchiveHandling(IGatewayServiceLogic gatewayServiceLogic)
            : base(gatewayServiceLogic)
        { }

        /// <summary>
        /// Checks if a user must insert a comment before requesting archive mode due to his user group properties
        /// </summary>
        public ArchiveComment Comment_Necessary_For_Archive(SessionContext context)
        {
            // If Installation.AuthAgent is null, this object is returned without an error code
            // being set, so CommentNeeded keeps its default value.
            var comment = new ArchiveComment();
            try
            {
                if (Installation.AuthAgent != null)
                {
                    // A session logged in under the ActiveDirectoryUser entity ID is checked
                    // through the groups in context.GroupEntities; every other session is checked
                    // by its own user ID.
                    var commentNeeded = context.GetUserID() == (long)EntityID.ActiveDirectoryUser ?
                        Installation.AuthAgent.CommentNecessaryForArchiveMode((IEnumerable<Group>)context.GroupEntities) :
                        Installation.AuthAgent.CommentNecessaryForArchiveMode(context.GetUserID());

                    comment.SetError(ErrorCode.Success, context.Culture);
                    comment.CommentNeeded = commentNeeded;
                }
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Comment_Necessary_For_Archive), " Exception occured: " + ex.Message);
                comment.SetError(ErrorCode.UnknownFault, null);
            }
            return comment;
        }

        /// <summary>
        /// If a user is forced to add a comment when requestion archive mode, this comment is stored in an archive access event
        /// </summary>
        public ErrorObject Send_Comment_For_Archive(SessionContext context, string comment)
        {
            var err = new ErrorObject();
            try
            {
                if (Installation.EventAgent != null)
                {
                    // The event ID comes from the entity repository's NextId, the source is the
                    // core service and the cause is the session's user, so the event records who
                    // asked for archive access.
                    var eventId = ((IEntityRepository)Installation.EntityAgent).NextId;
                    var serviceId = Installation.EntityAgent.CoreServiceID;
                    var causeId = context.GetUserID();

                    // The event is always recorded as a change from Live to Archive carrying the
                    // user's text, and ActiveDirectoryUser is set to an empty string through the
                    // ClientEvent view.
                    var archiveAccess = new ClientModeChanged(eventId, serviceId, causeId, DateTime.Now)
                    {
                        InstallationID = Installation.InstallationID,
                        UserComment = comment,
                        ModeFrom = DisplayMode.Live,
                        ModeTo = DisplayMode.Archive
                    };
                    ((ClientEvent)archiveAccess).ActiveDirectoryUser = string.Empty;

                    // Announce runs synchronously, so an exception from it is caught below and the
                    // result becomes UnknownFault.
                    Installation.EventAgent.Announce(archiveAccess);

                    err.SetError(ErrorCode.Success, context.Culture);
                }
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Send_Comment_For_Archive), " Exception occured: " + ex.Message);
                err.SetError(ErrorCode.UnknownFault, null);
            }
            // The info entry is written only for a Success code, which requires EventAgent to be
            // present and Announce to have returned.
            if (err.ErrorCode == (int)ErrorCode.Success)
            {
                Log.Info(nameof(Send_Comment_For_Archive),
                    " Storing comment for archive access for session ID: " + context.SessionID);
            }
            return err;
        }

        /// <summary>
        /// A missing right gives AuthenticationFailed and an exception gives UnknownFault, both
        /// with a null list. A camera that is not found returns the empty list with no error code
        /// set here, and the success info entry is still logged.
        /// </summary>
        public ArchiveRanges Request_Archive_Ranges(SessionContext context, long cameraEntityID)
        {
            var archiveRanges = new ArchiveRanges();
            try
            {
                var videoSource = InstallationManager.GetLightweightEntity(Installation.InstallationID, cameraEntityID);
                if (videoSource != null)
                {
                    if (GatewayServiceLogic.CheckUserRights(context, videoSource.ID, RightType.GatewayService_RequestArchiveRangesRight))
                    {
                        using (MediaSourceAgent mediaSourceAgent = new MediaSourceAgent(context.Token, videoSource.ID))
                        {
                            mediaSourceAgent.UpdateRanges();

                            var alarmRanges = mediaSourceAgent.GetAlarmRanges();
                            // Only alarm ranges with IsRecording set are kept and tagged
                            // MotionAlarmRecording; normal ranges below are filtered the same way
                            // and tagged MotionNormalRecording, so one list carries both kinds.
                            var nonMotionAlarmRanges = alarmRanges.Where(o => o.IsRecording);
                            foreach (var range in nonMotionAlarmRanges)
                            {
                                ArchiveRange a = new ArchiveRange(range.Start, range.Stop, (int)ArchiveRange.ArchiveRangeType.MotionAlarmRecording);
                                archiveRanges.ArchiveRange.Add(a);
                            }

                            var normalRanges = mediaSourceAgent.GetNormalRanges();
                            var nonMotionNormalRanges = normalRanges.Where(o => o.IsRecording);
                            foreach (var range in nonMotionNormalRanges)
                            {
                                ArchiveRange a = new ArchiveRange(range.Start, range.Stop, (int)ArchiveRange.ArchiveRangeType.MotionNormalRecording);
                                archiveRanges.ArchiveRange.Add(a);
                            }

                            // sort list have to be sorted due to the ArchiveRange.CompareTo() implementation
                            archiveRanges.ArchiveRange.Sort();
                            archiveRanges.SetError(ErrorCode.Success, context.Culture);
                        }
                    }
                    else
                    {
                        Log.Error($"{nameof(Request_Archive_Ranges)}", " Session with session ID: " + context.SessionID + " don't have rights for camera:" + cameraEntityID.ToString());
                        archiveRanges.SetError(ErrorCode.AuthenticationFailed, context.Culture);
                        archiveRanges.ArchiveRange = null;
                        return archiveRanges;

                    }
                }
            }
            catch (Exception ex) {
                Log.Error($"{nameof(Request_Archive_Ranges)}", " Exception occured: " + ex.Message);
                archiveRanges.SetError(ErrorCode.UnknownFault);
                archiveRanges.ArchiveRange = null;
                return archiveRanges;
            }
            Log.Info(nameof(Request_Archive_Ranges), " Sent archive ranges to session with session ID: " + context.SessionID);
            return archiveRanges;
        }


        /// <summary>
        /// Sends the single image to log to the gateway service to log the single image export event.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="timestamp">The timestamp in UTC. 0 is interpreted as now</param>
        /// <param name="exportTarget">The export target.</param>
        public ErrorObject Send_Single_Image_Event_Log(SessionContext context, long entityID, long timestamp, string exportTarget)
        {
            var err = new ErrorObject();
            try
            {
                LightweightEntity videoSource = InstallationManager.GetLightweightEntity(Installation.InstallationID,
                    entityID);

               // The event is built even if the entity lookup returned null; the name is then an
               // empty string. A timestamp of 0 is replaced with DateTime.Now converted by
               // TimeConversion.DateTimeToLong, and any other value is kept, e.g. 1234 stays 1234.
               var args = new VideoSourceUserExportSingle
                {
                    EventID = InstallationManager.GetNextId(Installation.InstallationID),
                    InstallationID = Installation.InstallationID,
                    CauseID = context.GetUserID(),
                    SolneDorUser = context.GetUserName(),
                    SourceID = entityID,
                    VideoSourceName = videoSource != null ? videoSource.Name : string.Empty,
                    MediaTime = timestamp == 0 ? TimeConversion.DateTimeToLong(DateTime.Now) : timestamp,
                    ExportTarget = exportTarget
                };
                ((ClientEvent)args).ActiveDirectoryUser = string.Empty;

                // Announce runs on a separately started task, so Success is returned without
                // waiting, and an exception thrown inside the task does not reach the catch below.
                Task task = new Task(() => { Installation.EventAgent.Announce(args);});
                task.Start();

                err.SetError(ErrorCode.Success, context.Culture);
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Send_Single_Image_Event_Log), " Exception occured: " + ex.Message);
                err.SetError(ErrorCode.UnknownFault, null);
                return err;
            }
            return err;
        }
    }
}
