/*
 * Builds one report row for an alarm event and composes its text. The base constructor copies the
 * event's time, source and type and blanks the text columns. The constructor then sets the second
 * column to the alarm scenario name and picks a localized description by event type. The user name
 * and comment are resolved once, before the type switch, and passed to the per-type formatters.
 * Event types outside the five alarm cases keep the empty description set by the base.
 */
using System;
using System.Globalization;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.ReportMode
{
    public class AlarmQueryResultItemViewModel : QueryResultItemViewModel
    {
        private readonly IInstallationFacade _installationFacade;

        public AlarmQueryResultItemViewModel(IInstallationFacade installationFacade, HeavyweightEvent evt) : base(evt)
        {
            _installationFacade = installationFacade;
            // Runs only after the facade is stored, because every lookup below goes through it;
            // the base constructor has already set HeavyEvent.
            SetAdditionalInformation();
        }

        private void SetAdditionalInformation()
        {
            // Searches all scenarios for the one whose ID equals the event's SourceID; when none
            // matches, the name falls back to the ID's digits, so source 42 shows as "42".
            var alarmToList = _installationFacade.AlarmRepository.GetAllAlarmScenarios().Find(a => a.ID == HeavyEvent.SourceID);
            var alarmName = alarmToList?.Name ?? HeavyEvent.SourceID.ToString(CultureInfo.CurrentCulture);

            SecondColumn = alarmName;

            // Both values are resolved for every event type, even though the triggered and
            // classified texts do not use the comment.
            var userName = GetUserName();
            var comment = GetComment();

            switch (HeavyEvent.Type)
            {
                case EventType.AlarmTriggered:
                    SetAlarmTriggeredAdditionalInformation(alarmName);
                    break;
                case EventType.AlarmClassified:
                    SetAlarmClassifiedAdditionalInformation(alarmName, userName);
                    break;
                case EventType.AlarmRejected:
                    Description = StringUtils.Format(Resource1.DescriptionAlertRejected, alarmName, userName, comment);
                    break;
                case EventType.AlarmDeferred:
                    Description = StringUtils.Format(Resource1.DescriptionAlertDeferred, alarmName, userName, comment);
                    break;
                case EventType.AlarmAccepted:
                    Description = StringUtils.Format(Resource1.DescriptionAlertAccepted, alarmName, userName, comment);
                    break;
            }
        }

        private void SetAlarmClassifiedAdditionalInformation(string alarmName, string userName)
        {
            // The cast throws InvalidCastException unless the object behind an AlarmClassified
            // event type is really an AlarmClassified instance.
            var alarmClassifiedArgs = (AlarmClassified) HeavyEvent;

            // Loads the classification catalogue entity by its fixed type ID; a null catalogue or
            // no classification with a matching ID both lead to the unknown-classification text.
            var classifications =
                ((IEntityRepository) _installationFacade.EntityAgent).GetHeavyweightEntityByID<AlarmClassifications>(
                    (long) EntityTypes.AlarmClassifications, null).ReturnValue;

            var alarmClassification =
                classifications?.Classifications.FirstOrDefault(c => c.ID == alarmClassifiedArgs.ClassificationId);

            var clazzificationInfo = Resource1.DescriptionAlertUnknownClassification;
            if (alarmClassification != null)
                clazzificationInfo = string.Format(Resource1.DescriptionAlertClassification, alarmClassification.Name);

            Description = StringUtils.Format(Resource1.DescriptionAlertClassified, alarmName, userName, clazzificationInfo);
        }

        private void SetAlarmTriggeredAdditionalInformation(string alarmName)
        {
            var triggered = (AlarmTriggered) HeavyEvent;
            // A null or empty trigger text selects the shorter message with only the alarm name.
            if (string.IsNullOrEmpty(triggered.AlarmTriggerText))
            {
                Description = StringUtils.Format(Resource1.DescriptionAlertOccured, alarmName);
            }
            else
            {
                Description = StringUtils.Format(Resource1.DescriptionAlertOccuredWithAdditonalInfo, alarmName, triggered.AlarmTriggerText);
            }
        }

        private string GetUserName()
        {
            // Falls back to the numeric CauseID when no entity with that ID is found.
            var causer = _installationFacade.EntityAgent.GetLightweightEntity(HeavyEvent.CauseID);
            string userName = causer?.Name ?? HeavyEvent.CauseID.ToString();
            // A non-empty Active Directory user name on a client event overrides the name found
            // through the entity lookup.
            if (HeavyEvent is ClientEventArgs eventArgs  && !string.IsNullOrEmpty(eventArgs.ActiveDirectoryUser))
            {
                userName = eventArgs.ActiveDirectoryUser;
            }
                
            return userName;
        }

        private string GetComment()
        {
            var userArgs = HeavyEvent as UserAlarmBaseEvent;
            // Events that are not UserAlarmBaseEvent, and events with a null or empty comment,
            // both get the no-comment text.
            if (string.IsNullOrEmpty(userArgs?.UserComment))
            {
                return Resource1.DescriptionAlertNoComment;
            }

            return string.Format(Resource1.DescriptionAlertComment, userArgs.UserComment);
        }
    }
}
