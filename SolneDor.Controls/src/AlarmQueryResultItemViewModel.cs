/*
 * Builds the display text for one row of an alarm query result from an alarm event. The
 * constructor runs SetAdditionalInformations once, which looks up the alarm scenario by the
 * event's SourceID and the user entity by its CauseID in the installation's agents, falling back
 * to the plain numbers when nothing matches. It then sets SecondColumn to the alarm name and picks
 * the Description text by event type, adding the user comment and the directory user for rejected,
 * deferred and confirmed alarms.
 */
namespace SolneDor.Controls
{
    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.BusinessLogic.HeavyweightEvents;
    using SolneDor.TextResources;
    using System;

    public class AlarmQueryResultItemViewModel : QueryResultItemViewModel
    {
        public AlarmQueryResultItemViewModel(HeavyweightEvent evt) : base(evt)
        {
            SetAdditionalInformations();
        }

        #region private methods
        private void SetAdditionalInformations()
        {
            // Find returns null when no scenario has this ID, which the next line handles.
            Alarm alarm = InstallationManager.GetInstance().GetInstallation(this.InstallationID).AlarmAgent.GetAllAlarmScenarios().Find(a => a.ID == HeavyEvent.SourceID);
            // string.Concat on the long gives its decimal text, so an unknown scenario with
            // SourceID 42 shows as "42".
            string alarmName = (alarm != null) ? alarm.Name : string.Concat(HeavyEvent.SourceID);
            SecondColumn = alarmName;

            // The user shown defaults to the entity name, or else to the CauseID as text, and may
            // be replaced below by the directory user.
            string user = string.Empty;
            LightweightEntity luser = InstallationManager.GetInstance().GetInstallation(this.InstallationID).EntityAgent.GetLightweightEntitiesByType(EntityType.ACCESS_GROUP_USER).Find(u => u.ID == HeavyEvent.CauseID);
            if (luser != null)
            {
                user = luser.Name;
            }
            else
            {
                user = HeavyEvent.CauseID.ToString();
            }

            string reason = String.Empty;

            // Only these four event types set Description; any other type leaves it as the base
            // class left it. For an occurred alarm only the alarm name goes into the text, so the
            // user and reason are not used.
            if ((long)HeavyEvent.Type == (long)EventType.ALARM_OCCURRED)
            {
                Description = StringUtils.Format(SolneDor.TextResources.Resource1.DescriptionAlertOccured, alarmName);
                return;
            }
            else if ((long)HeavyEvent.Type == (long)EventType.ALARM_REJECTED)
            {
                // The cast assumes an event with this type code is an AlarmRejected; any other
                // object throws InvalidCastException.
                AlarmRejected alarmEvt = (AlarmRejected)HeavyEvent;
                // A null or empty comment gives the fixed no-comment text; otherwise the comment
                // is wrapped in the comment format.
                if (alarmEvt.UserComment == null || alarmEvt.UserComment.Equals(""))
                    reason = Resource1.DescriptionAlertNoComment;
                else
                    reason = StringUtils.Format(SolneDor.TextResources.Resource1.DescriptionAlertComment, alarmEvt.UserComment);
                // A non-empty directory user name takes precedence over the entity name or CauseID
                // found above.
                if (!String.IsNullOrEmpty(alarmEvt.ActiveDirectoryUser)) {
                    user = alarmEvt.ActiveDirectoryUser;
                }
                    
                Description = StringUtils.Format(Resource1.DescriptionAlertRejected, alarmName, user, reason);
                return;
            }
            else if ((long)HeavyEvent.Type == (long)EventType.ALARM_DEFERRED)
            {
                AlarmDeferred alarmEvt = (AlarmDeferred)HeavyEvent;
                if (alarmEvt.UserComment == null || alarmEvt.UserComment.Equals(""))
                    reason = Resource1.DescriptionAlertNoComment;
                else
                    reason = StringUtils.Format(SolneDor.TextResources.Resource1.DescriptionAlertComment, alarmEvt.UserComment);
                if (!String.IsNullOrEmpty(alarmEvt.ActiveDirectoryUser))
                {
                    user = alarmEvt.ActiveDirectoryUser;
                }                
                Description = StringUtils.Format(Resource1.DescriptionAlertDeferred, alarmName, user, reason);
                return;
            }
            else if ((long)HeavyEvent.Type == (long)EventType.ALARM_CONFIRMED)
            {
                AlarmConfirmed alarmEvt = (AlarmConfirmed)HeavyEvent;
                if (alarmEvt.UserComment == null || alarmEvt.UserComment.Equals(""))
                    reason = Resource1.DescriptionAlertNoComment;
                else
                    reason = StringUtils.Format(SolneDor.TextResources.Resource1.DescriptionAlertComment, alarmEvt.UserComment);
                if (!String.IsNullOrEmpty(alarmEvt.ActiveDirectoryUser))
                {
                    user = alarmEvt.ActiveDirectoryUser;
                }                
                // Confirmed alarms use the accepted-alarm text.
                Description = StringUtils.Format(Resource1.DescriptionAlertAccepted, alarmName, user, reason);
                return;
            }
        }
        #endregion
    }
}
