using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The system events (Logging events) that the installations' event managers show in the client's
    /// notification panel for the current user's profile: raised as they come, and read for a time span.
    /// </summary>
    public class SystemEventHandler : IDisposable
    {
        private readonly SystemEventHandlerInformationProvider _informationProvider;

        /// <summary>
        /// A system event for the panel, with the event manager's notification settings for its type.
        /// </summary>
        public event Action<Logging, EventNotificationDetail> SystemEvent;

        public SystemEventHandler(SystemEventHandlerInformationProvider informationProvider)
        {
            _informationProvider = informationProvider;
            _informationProvider.HeavyweightEventReceived += OnHeavyweightEventReceived;
        }

        /// <summary>
        /// The installation's system events between the two times that are shown to the current user.
        /// </summary>
        public MethodResult<List<Logging>> GetEventsForInstallation(Guid installationID, DateTime from, DateTime to)
        {
            var events = _informationProvider.GetEvents(installationID, null, new[] { EventType.Logging },
                TimeConversion.DateTimeToLong(from), TimeConversion.DateTimeToLong(to));
            if (events.Result != Error.OK)
            {
                return new MethodResult<List<Logging>>(events.Result);
            }
            return new MethodResult<List<Logging>>(events.ReturnValue.OfType<Logging>()
                .Where(evt => GetNotificationDetail(evt) != null).ToList());
        }

        public void Dispose()
        {
            _informationProvider.HeavyweightEventReceived -= OnHeavyweightEventReceived;
            _informationProvider.Dispose();
        }

        private void OnHeavyweightEventReceived(HeavyweightEvent evt)
        {
            if (evt is Logging logging)
            {
                var notificationDetail = GetNotificationDetail(logging);
                if (notificationDetail != null)
                {
                    SystemEvent?.Invoke(logging, notificationDetail);
                }
            }
        }

        /// <summary>
        /// The event manager's notification for the event's type when it lists the current user's profile for the
        /// panel, else null.
        /// </summary>
        private EventNotificationDetail GetNotificationDetail(Logging evt)
        {
            var profile = _informationProvider.GetCurrentUserProfile(evt.InstallationID);
            var eventManager = _informationProvider.GetEventManagerEntity(evt.InstallationID);
            if (profile == null || eventManager.Result != Error.OK || eventManager.ReturnValue?.EventNotification == null)
            {
                return null;
            }
            return eventManager.ReturnValue.EventNotification.EventNotifications.FirstOrDefault(detail =>
                detail.EventType == evt.CauseEventType && detail.UserIDsForClientNotificationPanel.Contains(profile.ID));
        }
    }
}
