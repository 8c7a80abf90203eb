/*
 * Turns a manual-recording event into a triggered alarm. It builds a manual-recording Alarm, looks
 * up the event source in the installation's entity repository and records the camera it finds. It
 * also copies the comment data when the event is a UserComment.
 */
using System.Xml.Serialization;

using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class ManualAlarmRecording : DefaultTriggeredAlarm
  {
    [XmlElement("UserCommentName")]
    public string CommentName { get; private set; }

    [XmlElement("UserComment")]
    public string CommentText { get; private set; }

    public long UserID
    {
      // Reads Event directly, so this is only valid once the constructor has set Event.
      get { return Event.CauseID; }
    }

    public string ActiveDirectoryUser { get; private set; }

    public ManualAlarmRecording(HeavyweightEvent args)
    {
      Event = args;
      Alarm = Alarm.CreateManualRecordingAlarm();
      Alarm.InstallationID = args.InstallationID;
      RecordingCameraIDsValid = true;

      // InstallationID is read through Event, so Event must be assigned first, as done above.
      IEntityAgent entityAgent = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent;
      MethodResult<HeavyweightEntity> source = ((IEntityRepository)entityAgent).GetHeavyweightEntityByID<HeavyweightEntity>(args.SourceID, null);
      if (source != null && source.Result == Error.OK)
      {
        // A video source is used as the camera itself; otherwise the lookup moves up one parent
        // level only.
        if (entityAgent.IsEqualOrSubtypeOf(EntityType.VIDEO_SOURCE, source.ReturnValue.Type))
        {
          RecordingCamIds.Add(source.ReturnValue.ID);
        }
        else
        {
          MethodResult<HeavyweightEntity> parent = source.ReturnValue.GetHeavyweightParent<HeavyweightEntity>();
          if (parent.Result == Error.OK)
          {
            // source is replaced by the parent even when the parent is not a video source, so the
            // alarm name below then comes from the parent.
            source = parent;
            if (source.ReturnValue != null && entityAgent.IsEqualOrSubtypeOf(EntityType.VIDEO_SOURCE, source.ReturnValue.Type))
            {
              RecordingCamIds.Add(source.ReturnValue.ID);
            }
          }
        }
      }

      if (source != null && source.ReturnValue != null)
      {
        Alarm.Name = source.ReturnValue.Name;
      }

      var userComment = args as UserComment;
      if (userComment != null)
      {
        CommentName = userComment.Name;
        CommentText = userComment.Comment;
        ActiveDirectoryUser = userComment.ActiveDirectoryUser;
        // A stop action replaces the alarm's media ID with a fixed value.
        if (userComment.ActionType == UserComment.ActionTypeEnum.MANUAL_RECORDING_STOP)
        {
          Alarm.MediaID = 11995;
        }
      }
    }
  }
}
