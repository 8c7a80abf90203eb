using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The client's alarms over all connected installations: the alarms triggered and not yet processed, the one the
    /// operator works on, and what the operator does with them (confirm, reject, defer), which is announced to the
    /// installation the alarm came from.
    /// </summary>
    public class AlarmManager
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AlarmManager));
        private static readonly object InstanceLock = new object();
        private static AlarmManager _instance;

        private readonly object _lock = new object();
        private readonly Dictionary<Tuple<Guid, long>, ITriggeredAlarm> _triggeredAlarms = new Dictionary<Tuple<Guid, long>, ITriggeredAlarm>();
        private AlarmEventFactory _eventFactory;

        /// <summary>
        /// Raised with each alarm event of any installation, after the alarm it concerns has been updated.
        /// </summary>
        public event Action<HeavyweightEvent> AlarmEvent;

        /// <summary>
        /// The alarm the operator works on, or null.
        /// </summary>
        public ITriggeredAlarm ActiveAlarm { get; private set; }

        /// <summary>
        /// The display mode the client works in, which the client tells the manager on each mode change.
        /// </summary>
        public DisplayMode ClientMode { get; private set; } = DisplayMode.SURVEILLANCE;

        public void StartLive() => ClientMode = DisplayMode.SURVEILLANCE;

        public void StartArchive() => ClientMode = DisplayMode.Archive;

        public void StartReport() => ClientMode = DisplayMode.Report;

        public void StartConfiguration() => ClientMode = DisplayMode.Configuration;

        public static AlarmManager GetInstance()
        {
            lock (InstanceLock)
            {
                return _instance ?? (_instance = new AlarmManager());
            }
        }

        private static IInstallationRepository Installations => InstallationManager.GetInstance();

        /// <summary>
        /// The alarm manager as views that read the alarm configuration use it (GetAlarms).
        /// </summary>
        public static AlarmManager GetConfigurationInstance()
        {
            return GetInstance();
        }

        /// <summary>
        /// The alarm scenarios of all connected installations.
        /// </summary>
        public List<Alarm> GetAlarms()
        {
            return Installations.GetInstallationIDs()
                .SelectMany(id => Installations.GetInstallation(id)?.AlarmAgent?.GetAllAlarmScenarios() ?? new List<Alarm>()).ToList();
        }

        private AlarmEventFactory EventFactory => _eventFactory ?? (_eventFactory = new AlarmEventFactory(new DefaultTimeService(), Installations));

        /// <summary>
        /// Reads the alarms that each installation still holds open for the current user's profile.
        /// </summary>
        public void InitClient()
        {
            foreach (var installationID in Installations.GetInstallationIDs())
            {
                var installation = Installations.GetInstallation(installationID);
                var profile = installation?.CurrentUserProfile;
                if (installation?.AlarmAgent == null || profile == null)
                {
                    continue;
                }
                var alarms = installation.AlarmAgent.GetTriggeredAlarms(profile.ID, VmsTimeout.Default);
                if (alarms.Result != Error.OK)
                {
                    Log.Info("InitClient", "GetTriggeredAlarms of " + installationID + " returned " + alarms.Result);
                    continue;
                }
                lock (_lock)
                {
                    foreach (var alarm in alarms.ReturnValue)
                    {
                        _triggeredAlarms[Tuple.Create(installationID, alarm.EventID)] = alarm;
                    }
                }
            }
        }

        public ITriggeredAlarm GetTriggeredAlarm(Guid installationID, long eventID)
        {
            lock (_lock)
            {
                return _triggeredAlarms.TryGetValue(Tuple.Create(installationID, eventID), out var alarm) ? alarm : null;
            }
        }

        /// <summary>The alarms the installation's core holds open for the user, group or profile of the ID.</summary>
        public MethodResult<List<ITriggeredAlarm>> GetTriggeredAlarmsForInstallation(Guid installationID, long entityID, VmsTimeout timeout)
        {
            var agent = Installations.GetInstallation(installationID)?.AlarmAgent;
            return agent != null ? agent.GetTriggeredAlarms(entityID, timeout) : new MethodResult<List<ITriggeredAlarm>>(Error.Unknown, null);
        }

        /// <summary>The alarm scenario of the installation.</summary>
        public Alarm GetAlarmScenario(Guid installationID, long scenarioID) =>
            Installations.GetInstallation(installationID)?.AlarmAgent?.GetAlarmScenario(scenarioID);

        public List<ITriggeredAlarm> GetTriggeredAlarmsForInstallation(Guid installationID)
        {
            lock (_lock)
            {
                return _triggeredAlarms.Values.Where(alarm => alarm.InstallationID == installationID).ToList();
            }
        }

        /// <summary>
        /// The operator confirms every alarm not yet processed; each is announced to its installation.
        /// </summary>
        public void AllAlarmsConfirmed()
        {
            List<ITriggeredAlarm> open;
            lock (_lock)
            {
                open = _triggeredAlarms.Values.Where(alarm => !alarm.Processed).ToList();
            }
            open.ForEach(alarm => AlarmConfirmed(alarm, null));
        }

        /// <summary>
        /// The client was started for one alarm (its event ID): the operator takes it up, and it is reported as
        /// created, so that the alarm list shows it.
        /// </summary>
        public void LoadAndStartAlarm(Guid installationID, long eventID)
        {
            var alarm = GetTriggeredAlarm(installationID, eventID);
            if (alarm == null)
            {
                Log.Info("LoadAndStartAlarm", "No open alarm " + eventID + " on " + installationID);
                return;
            }
            AlarmActivated(alarm);
            AlarmEvent?.Invoke(alarm.Event);
        }

        /// <summary>
        /// A new alarm is added with its scenario; the alarm an event concerns takes on the state the event tells.
        /// </summary>
        public void OnHeavyweightEventReceived(HeavyweightEvent evt)
        {
            var key = Tuple.Create(evt.InstallationID, evt.EventID);
            lock (_lock)
            {
                _triggeredAlarms.TryGetValue(key, out var known);
                var alarm = known as DefaultTriggeredAlarm;
                switch (evt)
                {
                    case AlarmTriggered triggered:
                        var scenario = Installations.GetInstallation(evt.InstallationID)?.AlarmAgent?.GetAlarmScenario(evt.SourceID);
                        _triggeredAlarms[key] = scenario != null ? new TriggeredAlarmImpl(triggered, scenario) { Status = AlarmStatus.New } : new TriggeredAlarmImpl(triggered) { Status = AlarmStatus.New };
                        break;
                    case AlarmConfirmed _ when alarm != null:
                        alarm.Status = AlarmStatus.Confirmed;
                        break;
                    case AlarmRejected _ when alarm != null:
                        alarm.Status = AlarmStatus.Rejected;
                        break;
                    case AlarmDeferred _ when alarm != null:
                        alarm.Status = AlarmStatus.Deferred;
                        break;
                    case AlarmActivated _ when alarm != null:
                        alarm.Status = AlarmStatus.Active;
                        break;
                    case AlarmEnded _ when alarm != null:
                        alarm.AlarmEnded = true;
                        alarm.EndTime = evt.Time;
                        break;
                    case AlarmStopped _ when alarm != null:
                        alarm.Status = AlarmStatus.Stopped;
                        break;
                    default:
                        if (!IsAlarmEvent(evt))
                        {
                            return;
                        }
                        break;
                }
                if (ActiveAlarm != null && ActiveAlarm.Processed)
                {
                    ActiveAlarm = null;
                }
            }
            AlarmEvent?.Invoke(evt);
        }

        private static bool IsAlarmEvent(HeavyweightEvent evt)
        {
            return evt is AlarmClassified || evt is AlarmDeactivated || evt is AlarmRetriggered;
        }

        /// <summary>
        /// The operator takes up the alarm; the installation is told.
        /// </summary>
        public Error AlarmActivated(ITriggeredAlarm alarm)
        {
            ActiveAlarm = alarm;
            return Announce(EventType.ALARM_ACTIVATED, alarm, null) ? Error.OK : new Error(ErrorCode.ObjectNotFound);
        }

        public void AlarmConfirmed(ITriggeredAlarm alarm, string comment)
        {
            Announce(EventType.ALARM_CONFIRMED, alarm, comment);
        }

        public void AlarmRejected(ITriggeredAlarm alarm, string comment)
        {
            Announce(EventType.ALARM_REJECTED, alarm, comment);
        }

        public void AlarmDeferred(ITriggeredAlarm alarm, string comment)
        {
            Announce(EventType.ALARM_DEFERRED, alarm, comment);
        }

        /// <summary>
        /// The event for the alarm, by the current user, goes to the installation the alarm came from; the alarm takes
        /// on its state when the installation reports the event back.
        /// </summary>
        private bool Announce(EventType type, ITriggeredAlarm alarm, string comment)
        {
            if (alarm == null)
            {
                return false;
            }
            var evt = EventFactory.CreateEvent(type, alarm);
            if (evt is UserAlarmBaseEvent userEvent)
            {
                userEvent.UserComment = comment;
            }
            var installation = Installations.GetInstallationFacade(alarm.InstallationID);
            if (installation == null)
            {
                Log.Info("Announce", "No installation " + alarm.InstallationID + " for " + evt);
                return false;
            }
            installation.Announce(evt);
            return true;
        }

        /// <summary>
        /// The alarm page's test run of a saved alarm scenario, by the core of its installation.
        /// </summary>
        public Error TestAlarm(Guid installationID, long alarmID)
        {
            return Installations.GetInstallation(installationID)?.AlarmAgent?.TestAlarm(alarmID) ?? new Error(ErrorCode.ObjectNotFound);
        }

        /// <summary>
        /// A button starts an alarm: its trigger is announced to the installation, which starts the alarms it triggers.
        /// </summary>
        public void TriggerAlarmStart(Guid installationID, long alarmID, long buttonID)
        {
            Installations.GetInstallationFacade(installationID)?.Announce(new Trigger { SourceID = buttonID, CauseID = alarmID, Time = DateTime.Now });
        }

        /// <summary>
        /// A button ends an alarm: the alarm is announced as stopped by it.
        /// </summary>
        public void TriggerAlarmEnd(Guid installationID, long alarmID, long buttonID)
        {
            Installations.GetInstallationFacade(installationID)?.Announce(new AlarmStopped { SourceID = alarmID, CauseID = buttonID, Time = DateTime.Now });
        }
    }
}
