using System;
using System.Diagnostics;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Class to temporarily send event messages
    /// </summary>
    public static class ErrorHelper
    {
        /// <summary>
        /// SystemNotificationAnnouncer to send system notifications
        /// </summary>
        static readonly SystemNotificationAnnouncer SystemNotificationAnnouncer = new SystemNotificationAnnouncer();


        /// <summary>
        /// Sends an error message
        /// </summary>
        /// <param name="message">Message to send</param>
        /// <param name="sourceID">Entity ID, that causes the error message</param>
        /// <param name="title">Message title</param>
        /// <param name="reason">Event type of the error</param>
        /// <param name="errorCode">Specifies the error code</param>
        /// <param name="installationId">ID of the installation</param>
        public static void SendErrorMessage(long sourceID, string message, string title, EventType reason, ErrorCode errorCode, Guid installationId)
        {
            // Event log source used when the installation's event manager gives no usable prefix.
            var prefix = "Cayuga";

            IInstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationId);
            // Entity 4 is read as the event manager; a non-OK result or a blank prefix keeps the
            // default source name.
            MethodResult<EventManager> eventManager = ((IEntityRepository)installation.EntityAgent).GetHeavyweightEntityByID<EventManager>((long)EntityID.EventMgr);
            if (eventManager.Result == Error.OK && !string.IsNullOrWhiteSpace(eventManager.ReturnValue.NotificationPrefix))
            {
                prefix = eventManager.ReturnValue.NotificationPrefix;
            }
            // The prefix becomes the event log source, so each installation prefix gets its own
            // source under the Application log; category 806 is fixed and the event ID is the
            // numeric event type.
            WriteEvent(message, prefix, EventLogEntryType.Error, "Application", 806, (int)reason);

            SystemNotification systemNotification = new SystemNotification
            {
                SourceEntityId = sourceID,
                Title = title,
                Message = message,
                SourceEventType = reason,
                ErrorCode = (int)errorCode
            };

            // The notification is announced even when the event log write failed, since WriteEvent
            // swallows every exception.
            SolneDor.BusinessLogic.ErrorHelper.SystemNotificationAnnouncer.Announce(installation, systemNotification);
        }

        /// <summary>
        /// Sends an error message
        /// </summary>
        /// <param name="message">Message to send</param>
        /// <param name="sourceID">Entity ID, that causes the error message</param>
        /// <param name="title">Message title</param>
        /// <param name="eventlog">Whether the message is also written to the event log</param>
        /// <param name="reason">Event type of the error</param>
        /// <param name="errorCode">Specifies the error code</param>
        /// <param name="installationId">ID of the installation</param>
        /// <param name="id">ID of the event</param>
        public static void SendErrorMessage(long sourceID, string message, string title, bool eventlog, EventType reason, ErrorCode errorCode, Guid installationId, long id)
        {
            IInstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationId);
            // With eventlog false the event manager is not read and nothing is written to the
            // Windows log; only the notification goes out.
            if (eventlog)
            {
                var prefix = "Cayuga";

                MethodResult<EventManager> eventManager = ((IEntityRepository)installation.EntityAgent).GetHeavyweightEntityByID<EventManager>((long)EntityID.EventMgr);
                if (eventManager.Result == Error.OK && !string.IsNullOrWhiteSpace(eventManager.ReturnValue.NotificationPrefix))
                {
                    prefix = eventManager.ReturnValue.NotificationPrefix;
                }
                WriteEvent(message, prefix, EventLogEntryType.Error, "Application", 806, (int)reason);
            }
            // Unlike the other overload, this notification carries the caller's event ID.
            SystemNotification systemNotification = new SystemNotification
            {
                EventId = id,
                SourceEntityId = sourceID,
                Title = title,
                Message = message,
                SourceEventType = reason,
                ErrorCode = (int)errorCode
            };

            SolneDor.BusinessLogic.ErrorHelper.SystemNotificationAnnouncer.Announce(installation, systemNotification);
        }

        private static void WriteEvent(string entry, string appName, EventLogEntryType eventType, string logName, int category, int evtType)
        {
            EventLog.GetEventLogs();
            EventLog Event = new EventLog();

            try
            {
                // Creating a source normally needs administrative rights; the exception that
                // follows is absorbed by the catch below.
                if (!EventLog.SourceExists(appName))
                {
                    EventLog.CreateEventSource(appName, logName);
                }
                // The source must be set before WriteEntry, or the write cannot be attributed to a
                // registered source.
                Event.Source = appName;

                // The category is cast to short, so values above 32767 would not survive the cast.
                Event.WriteEntry(entry, eventType, evtType, (short)category);
            }
            catch (Exception)
            {
                // logging at runtime would result in endless recursion
            }
        }
    }
}
