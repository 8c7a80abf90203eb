using System;
using System.Collections.Generic;
using System.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Confirms alarms for a session's user, and tells the sessions when an alarm was confirmed: the alarm leaves the
    /// open alarms and the callbacks of the sessions get its new state.
    /// </summary>
    internal class AlarmConfirmationHandling : Handling
    {
        private readonly CallbackManagerAlarm _callbackManager;
        private readonly AlarmInformation _alarmInformation;
        private readonly TriggeredAlarmInfoProvider _triggeredAlarmInfoProvider;

        public AlarmConfirmationHandling(IGatewayServiceLogic gatewayServiceLogic, CallbackManagerAlarm callbackManager, AlarmInformation alarmInformation,
            TriggeredAlarmInfoProvider triggeredAlarmInfoProvider) : base(gatewayServiceLogic)
        {
            _callbackManager = callbackManager;
            _alarmInformation = alarmInformation;
            _triggeredAlarmInfoProvider = triggeredAlarmInfoProvider;
        }

        public ErrorObject Confirm_Alarm(SessionContext context, long alarmID)
        {
            var returnValue = new ErrorObject();
            if (alarmID <= 0)
            {
                returnValue.SetError(ErrorCode.GS_SESSION_NOT_EXISTING, null);
                Log.Info(nameof(Confirm_Alarm), " Session with session ID: " + context.SessionID + " doesn't exist. Ignoring request.");
                return returnValue;
            }

            try
            {
                Announce(context, alarmID, true);
                Log.Info(nameof(Confirm_Alarm), " Alarm with alarm ID: " + alarmID + " confirmed by session " + context.SessionID);
                returnValue.SetError(ErrorCode.OK, context.Culture);
            }
            catch (Exception exc)
            {
                Log.Error(nameof(Confirm_Alarm), " Exception occured: " + exc.Message);
            }
            return returnValue;
        }

        /// <summary>Confirms the alarms on a worker thread; alarms of low priority are not announced there.</summary>
        public ErrorObject Confirm_Alarms(SessionContext context, List<long> alarmIDs)
        {
            var returnValue = new ErrorObject();
            if (alarmIDs == null || alarmIDs.Count == 0)
            {
                returnValue.SetError(ErrorCode.GS_SESSION_NOT_EXISTING, null);
                Log.Info(nameof(Confirm_Alarms), " Session with session ID: " + context.SessionID + " doesn't exist. Ignoring request.");
                return returnValue;
            }

            var args = new AlarmsToBeConfirmedOrRefused(alarmIDs, context);
            new Thread(AlarmsConfirmThreadFunction) { Name = "Alarm worker thread confirming alarms", IsBackground = true }.Start(args);
            returnValue.SetError(ErrorCode.OK, context.Culture);
            return returnValue;
        }

        private void AlarmsConfirmThreadFunction(object args)
        {
            var param = (AlarmsToBeConfirmedOrRefused)args;
            foreach (var alarmID in param.Alarms)
            {
                try
                {
                    Announce(param.Session, alarmID, false);
                }
                catch (Exception exc)
                {
                    Log.Warn(nameof(AlarmsConfirmThreadFunction), exc.GetBaseException().Message);
                }
            }
        }

        private void Announce(SessionContext context, long alarmID, bool evenIfLowPriority)
        {
            var confirmed = new AlarmConfirmed { CauseID = context.GetUserID(), EventID = alarmID };
            lock (GatewayServiceLogic.AlarmEventsHashTableLock)
            {
                if (GatewayServiceLogic.AlarmEvents.TryGetValue(alarmID, out var alarm))
                {
                    confirmed.SourceID = alarm.GetAlarmScenarioID();
                    if (!evenIfLowPriority && _alarmInformation.IsLowPriority(alarm.Priority))
                    {
                        return;
                    }
                }
            }
            Installation.EventAgent.Announce(confirmed);
        }

        /// <summary>
        /// The core's event that an alarm was confirmed (by any client): the alarm is no longer open, and the sessions'
        /// callbacks get its state.
        /// </summary>
        internal void AlarmConfirmedThreadFunction(object args)
        {
            try
            {
                if (!(args is HeavyweightEvent confirmed))
                {
                    return;
                }

                AlarmObject alarm;
                lock (GatewayServiceLogic.AlarmEventsHashTableLock)
                {
                    if (GatewayServiceLogic.AlarmEvents.TryGetValue(confirmed.EventID, out alarm))
                    {
                        GatewayServiceLogic.AlarmEvents.Remove(confirmed.EventID);
                    }
                }

                if (alarm?.TriggeredAlarm != null)
                {
                    _callbackManager.SendAlarmEvent(alarm.TriggeredAlarm, confirmed.Type, _triggeredAlarmInfoProvider.GetTriggeredAlarmInfoWithState);
                }
            }
            catch (Exception exc)
            {
                Log.Error(nameof(AlarmConfirmedThreadFunction), " Exception occured: " + exc.Message);
            }
        }
    }
}
