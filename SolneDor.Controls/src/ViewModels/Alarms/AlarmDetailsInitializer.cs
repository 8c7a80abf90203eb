/*
 * Fills an alarm view model with the alarm's details. These are operator comments and
 * classifications taken from the events recorded under the alarm's event ID, video layers from the
 * alarm's client layer actions, and recordings found by a separate recordings initializer. Init
 * fetches the events once and passes the same result to both the comment and the classification
 * step. It then adds the layers synchronously and starts the recording lookups, whose results
 * arrive later. All results go into collections on the shared AlarmViewModel, so layer entries and
 * recording entries end up in the same Recordings list.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.ArchiveMode;
using SolneDor.TextResources;
using System;
using System.Linq;
using HeavyweightEntities = SolneDor.BusinessLogic.HeavyweightEntities;
using HeavyweightEvents = SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.Controls.ViewModels.Alarms
{
    internal class AlarmDetailsInitializer : IAlarmDetailsInitializer
    {
        private readonly IInstallationFacade _installationFacade;
        private readonly AlarmViewModel _viewModel;
        private readonly AlarmRecordingsDetailsInitializer _alarmRecordingsDetailsInitializer;

        /// <summary>
        /// Reads through to the view model on every access, so it always reflects the alarm the
        /// view model currently holds.
        /// </summary>
        private HeavyweightEntities.TriggeredAlarm TriggeredAlarm => _viewModel.TriggeredAlarm;


        public bool Initialized { get; private set; }


        internal AlarmDetailsInitializer(IInstallationFacade installationFacade, AlarmViewModel viewModel)
        {
            _installationFacade = installationFacade;
            _viewModel = viewModel;
            // The recordings initializer gets the same view model, so its results land in the same
            // collections as this class's results.
            _alarmRecordingsDetailsInitializer = new AlarmRecordingsDetailsInitializer(installationFacade, viewModel);
        }

        /// <summary>
        /// Reads the operators' comments and classifications on the alarm (the events that carry its event ID),
        /// the layers it shows and the recordings around it.
        /// </summary>
        public void Init()
        {
            // Set before the installation lookup, so Initialized is true even when the
            // installation is missing and nothing gets filled.
            Initialized = true;
            var installation = InstallationManager.GetInstance().GetInstallation(TriggeredAlarm.InstallationID);
            if (installation == null)
            {
                return;
            }
            // A single query that filters only by the alarm's event ID.
            var events = installation.EventAgent.GetSingleEvents(new[] { TriggeredAlarm.EventID }, null, null, null, null);
            // Both steps receive the same result object, and each one sorts its list in place.
            InitDetailsAlarmComments(events, installation);
            InitDetailsAlarmClassifications(events, installation);
            InitDetailsAlarmLayers(installation);
            _alarmRecordingsDetailsInitializer.Init();
        }

        private void InitDetailsAlarmComments(Base.MethodResult<System.Collections.Generic.List<SolneDor.BusinessLogic.HeavyweightEvent>> events, InstallationFacade installation)
        {
            if (events.Result == Base.Error.OK)
            {
                var evts = events.ReturnValue;
                // Newest first, because evt2 is compared to evt1. For example, times 100 and 200
                // end up ordered 200, then 100.
                evts.Sort((evt1, evt2) => evt2.TimeAsLong.CompareTo(evt1.TimeAsLong));
                foreach (var evt in evts)
                {
                    // Events that are not UserAlarmBaseEvent are skipped here.
                    var userAlarmBaseEvent = evt as HeavyweightEvents.UserAlarmBaseEvent;
                    if (userAlarmBaseEvent != null)
                    {
                        var userName = GetUserName(userAlarmBaseEvent, installation);
                        var actionType = GetArchiveDetailsCommentActionType(userAlarmBaseEvent);
                        var reason = userAlarmBaseEvent.UserComment;
                        var comment = userAlarmBaseEvent.UserComment;
                        _viewModel.Comments.Add(new ArchiveDetailsCommentViewModel(userName, evt.TimeAsLong, reason, comment, actionType));
                    }
                }
            }
        }

        private void InitDetailsAlarmClassifications(Base.MethodResult<System.Collections.Generic.List<SolneDor.BusinessLogic.HeavyweightEvent>> events, InstallationFacade installation)
        {
            if (events.Result == Base.Error.OK)
            {
                var evts = events.ReturnValue;
                evts.Sort((evt1, evt2) => evt2.TimeAsLong.CompareTo(evt1.TimeAsLong));
                foreach (var evt in evts)
                {
                    var alarmClassified = evt as HeavyweightEvents.AlarmClassified;
                    if (alarmClassified != null)
                    {
                        var user = alarmClassified.ActiveDirectoryUser;
                        // With no Active Directory name, falls back to the auth agent's name for
                        // the cause ID, and to the localized Unknown text if that lookup fails.
                        // This is the same rule GetUserName uses.
                        if (string.IsNullOrEmpty(user))
                        {
                            var userResult = installation.AuthAgent.GetUserName(evt.CauseID);
                            user = userResult.Result == Base.Error.OK ? userResult.ReturnValue : Resource1.Unknown;
                        }

                        // A classification ID that is not among the available classifications
                        // shows as Unknown instead of failing.
                        var classification = _viewModel.AvailableClassifications.Elements.FirstOrDefault(c => c.ID == alarmClassified.ClassificationId);
                        var classificationName = classification == null ? Resource1.Unknown : classification.Name;
                        _viewModel.Classifications.Add(new ArchiveDetailsClassificationViewModel(user, evt.TimeAsLong, classificationName));
                    }
                }
            }
        }

        private void InitDetailsAlarmLayers(InstallationFacade installation)
        {
            var entityAgent = installation.EntityAgent;
            // The alarm time is used as both start and stop, so each layer entry points at the
            // single alarm instant.
            var alarmTime = Base.TimeConversion.DateTimeToLong(TriggeredAlarm.Time);

            foreach (var clientLayerAction in TriggeredAlarm.Alarm.ClientLayerActions)
            {
                var layer = entityAgent.GetLightweightEntity(clientLayerAction.LayerID);
                // Layers the entity agent cannot find, or that the current user has no ReadVideo
                // right on, are skipped without notice.
                if (layer != null && layer.CurrentUserHasRight(SolneDor.Base.RightType.ReadVideo))
                {
                    _viewModel.Recordings.Add(new ArchiveDetailsRecordingViewModel(layer, alarmTime, alarmTime));
                }
            }
        }

        /// <summary>
        /// Prefers the Active Directory name stored on the event. Otherwise it asks the auth agent
        /// for the cause ID's name, and uses Unknown if that call does not return OK.
        /// </summary>
        private string GetUserName(HeavyweightEvents.UserAlarmBaseEvent userAlarmBaseEvent, InstallationFacade installation)
        {
            var user = userAlarmBaseEvent.ActiveDirectoryUser;
            if (string.IsNullOrEmpty(user))
            {
                var userResult = installation.AuthAgent.GetUserName(userAlarmBaseEvent.CauseID);
                user = userResult.Result == Base.Error.OK ? userResult.ReturnValue : Resource1.Unknown;
            }

            return user;
        }

        private ArchiveDetailsCommentActionType GetArchiveDetailsCommentActionType(HeavyweightEvent evt)
        {
            // Compares as long values, so evt.Type is matched to Base.EventType by number. Any
            // type other than these three gives None.
            if ((long)evt.Type == (long)Base.EventType.AlarmConfirmed)
            {
                return ArchiveDetailsCommentActionType.Confirmed;
            }
            else if ((long)evt.Type == (long)Base.EventType.AlarmDeferred)
            {
                return ArchiveDetailsCommentActionType.Deferred;
            }
            else if ((long)evt.Type == (long)Base.EventType.AlarmRejected)
            {
                return ArchiveDetailsCommentActionType.Rejected;
            }

            return ArchiveDetailsCommentActionType.None;
        }
    }
}
