/*
 * Holds the callback registrations used by the alarm, recognition and videowall managers and keeps
 * them pruned. Each registration gets a lease ending 20 minutes after the injected time service's
 * Now. Init must be called once so the injected timer starts invoking
 * CallbackList.RemoveInvalidCallbacks every 30 seconds.
 */
using SolneDor.Base;
using System;
using SolneDor.BusinessLogic;
using SolneDor.VersatileApplicationBase.GatewayService;

namespace SolneDor.GatewayService
{
    public class CallbackManagerBase
    {
        protected readonly IGatewayServiceLogic GatewayServiceLogic;
        private readonly ITimeService _timeService;
        private readonly ITimer _entryCheckTimer;

        protected internal readonly CallbackList CallbackList;
        internal readonly TimeSpan LeaseTimeSpan = TimeSpan.FromMinutes(20);
        internal readonly TimeSpan EntryCheckTimerInternal = TimeSpan.FromSeconds(30);

        internal CallbackManagerBase(IGatewayServiceLogic gatewayServiceLogic, ITimeService timeService, ITimer timer)
        {
            GatewayServiceLogic = gatewayServiceLogic;
            _timeService = timeService;
            _entryCheckTimer = timer;

            CallbackList = new CallbackList(nameof(CallbackList), timeService);
        }

        public void Init()
        {
            // The callback is assigned before the timer starts, so the first expiry already runs
            // the cleanup.
            _entryCheckTimer.Callback = CheckInvalidEntries;
            RestartCheckEntryTimer();
        }

        private void RestartCheckEntryTimer()
        {
            if (!_entryCheckTimer.IsRunning)
            {
                _entryCheckTimer.Start(EntryCheckTimerInternal);
            }
        }

        private void CheckInvalidEntries()
        {
            CallbackList.RemoveInvalidCallbacks();
            // After each cleanup the timer is started again if it is not running, which keeps the
            // check periodic.
            RestartCheckEntryTimer();
        }

        long CalculateLease()
        {
            // For example, with Now at 10:00 the lease is the long form of 10:20 produced by
            // TimeConversion.
            return TimeConversion.DateTimeToLong(_timeService.Now + LeaseTimeSpan);
        }

        public long RegisterCallback(SessionContext context, string uri, string host, int port, bool https)
        {
            CallbackEntry callback = new CallbackEntry(context, CalculateLease(), host, port, uri, https);
            // The value returned by AddOrUpdateEntry is passed back to the caller unchanged.
            return CallbackList.AddOrUpdateEntry(context, callback);
        }

        public void DeleteCallback(string sessionID)
        {
            CallbackList.DeleteCallback(sessionID);
        }

        public CallbackEntry GetCallbackEntry(string sessionID)
        {
            return CallbackList.GetEntryOrDefault(sessionID);
        }
    }
}
