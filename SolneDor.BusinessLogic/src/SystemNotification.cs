/*
 * SystemNotification is a plain data holder. SystemNotificationAnnouncer turns it into a Logging
 * heavyweight event and sends that through the installation's event agent.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic
{
    public class SystemNotification
    {
        public long EventId { get; set; }
        public long SourceEntityId { get; set; }
        public EventType SourceEventType { get; set; }
        public string Message { get; set; }
        public string Title { get; set; }
        public int ErrorCode { get; set; }
    }

    public class SystemNotificationAnnouncer
    {
        public void Announce(IInstallationFacade installation, SystemNotification systemNotification)
        {
            // A positive EventId is kept. Zero or a negative value takes a fresh ID from the
            // installation's EntityAgent.NextId; for example, EventId 0 gives NextId.
            var eventId = systemNotification.EventId > 0 ? systemNotification.EventId : installation.EntityAgent.NextId;
            // The event type is cast to long, and the timestamp is local DateTime.Now at announce
            // time. Message and Title fill the email body and subject, and ErrorCode fills
            // ErrorNumber.
            var heavyweightEvent = new Logging(eventId, systemNotification.SourceEntityId,
                                               (long)systemNotification.SourceEventType, DateTime.Now)
            {
                EmailBody = systemNotification.Message,
                EmailSubject = systemNotification.Title,
                ErrorNumber = systemNotification.ErrorCode
            };
            installation.EventAgent.Announce(heavyweightEvent);
        }
    }
}
