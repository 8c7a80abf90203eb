using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The alarm scenarios of one installation and the alarms running on it: the scenarios are kept from the entity
    /// events, the running alarms from the alarm events, and the alarms still open for a profile are asked from the core.
    /// </summary>
    public class AlarmAgent : IAlarmRepository, IServiceAgent, IHeavyweightEventHandler
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AlarmAgent));

        private readonly Dictionary<long, Alarm> _runningAlarms = new Dictionary<long, Alarm>();
        private ICoreServiceProxy _proxy;
        private IEventAgent _eventAgent;
        private EntityCacheForType<Alarm> _alarmScenarios;

        public Error Init(ICoreServiceProxy proxy, IEntityAgent entityAgent, IEventAgent eventAgent)
        {
            _proxy = proxy;
            _eventAgent = eventAgent;
            _alarmScenarios = new EntityCacheForType<Alarm>(entityAgent);
            return _alarmScenarios.SetEntityType(EntityType.ALARM);
        }

        public Error SwitchToNewProxy(ICoreServiceProxy proxy)
        {
            _proxy = proxy;
            return Error.OK;
        }

        /// <summary>
        /// Has the core run the alarm scenario as a test.
        /// </summary>
        public Error TestAlarm(long alarmID)
        {
            return _proxy.TestAlarm(alarmID, VmsTimeout.Default);
        }

        public Alarm GetAlarmScenario(long id)
        {
            return _alarmScenarios?.Get(id);
        }

        public List<Alarm> GetAllAlarmScenarios()
        {
            return _alarmScenarios?.ToList() ?? new List<Alarm>();
        }

        /// <summary>
        /// The alarms that the core still holds open for the profile, each with its scenario.
        /// </summary>
        public MethodResult<List<ITriggeredAlarm>> GetTriggeredAlarms(long profileID, VmsTimeout timeout)
        {
            var delivered = _proxy.DeliverTriggeredScenario(profileID, timeout);
            if (delivered.Result != Error.OK)
            {
                return new MethodResult<List<ITriggeredAlarm>>(delivered.Result);
            }
            var alarms = new List<ITriggeredAlarm>();
            foreach (var triggered in delivered.ReturnValue)
            {
                var scenario = GetAlarmScenario(triggered.AlarmScenarioID);
                var evt = new AlarmTriggered(triggered.EventID, triggered.AlarmScenarioID, -1, TimeConversion.LongToDateTime(triggered.Time))
                {
                    InstallationID = _eventAgent.InstallationID
                };
                alarms.Add(scenario != null ? new TriggeredAlarmImpl(evt, scenario) : new TriggeredAlarmImpl(evt));
            }
            return new MethodResult<List<ITriggeredAlarm>>(alarms);
        }

        public IEnumerable<Alarm> GetRunningAlarms()
        {
            lock (_runningAlarms)
            {
                return _runningAlarms.Values.ToList();
            }
        }

        public void OnHeavyweightEventReceived(HeavyweightEvent evt)
        {
            _alarmScenarios?.OnHeavyweightEvent(evt);
            lock (_runningAlarms)
            {
                switch (evt)
                {
                    case AlarmTriggered _:
                    case AlarmActivated _:
                        var scenario = GetAlarmScenario(evt.SourceID);
                        if (scenario != null)
                        {
                            _runningAlarms[evt.SourceID] = scenario;
                        }
                        break;
                    case AlarmEnded _:
                    case AlarmStopped _:
                    case AlarmDeactivated _:
                        _runningAlarms.Remove(evt.SourceID);
                        break;
                }
            }
        }

        public void Dispose()
        {
            _alarmScenarios?.Dispose();
            lock (_runningAlarms)
            {
                _runningAlarms.Clear();
            }
        }
    }
}
