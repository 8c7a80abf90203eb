using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SolneDor.LenelOnGuard.Connector.EventProperties;
using SolneDor.SEIFramework.Configuration;
using SolneDor.SEIFramework.Logging;

namespace SolneDor.LenelOnGuard.Connector
{
    /// <summary>
    /// Turns what the event bridge delivers into the plug-in's callbacks: a business event of a
    /// configured event type becomes a HardwareEvent, reported as an event and, with its event type
    /// id as entry event, as a possible state change; bridge connection changes become statuses.
    /// </summary>
    public class BusinessEventSubscriberHandler : IBusinessEventSubscriberHandler
    {
        private EventSubscription _subscription;
        private readonly IConfigurationManager _configManager;
        private readonly Action<HardwareEvent> _eventOccuredCallback;
        private readonly Action<HardwareEvent, List<string>> _stateChangedCallback;
        private readonly Action<ConnectionStatus> _connectionStatusUpdateCallback;

        public BusinessEventSubscriberHandler(EventSubscription subscription, IConfigurationManager configManager, Action<HardwareEvent> eventOccuredCallback, Action<HardwareEvent, List<string>> stateChangedCallback, Action<ConnectionStatus> connectionStatusUpdateCallback)
        {
            _subscription = subscription;
            _configManager = configManager;
            _eventOccuredCallback = eventOccuredCallback;
            _stateChangedCallback = stateChangedCallback;
            _connectionStatusUpdateCallback = connectionStatusUpdateCallback;
        }

        /// <summary>
        /// The third party id of an event type: "{event_type}_{event_subtype}", e.g. "4_1".
        /// </summary>
        public static string GetEventTypeThirdPartyId(HardwareEvent hardwareEvent)
        {
            return $"{hardwareEvent.event_type}_{hardwareEvent.event_subtype}";
        }

        public void OnBusinessEventReceived(IDictionary<string, object> eventProperties)
        {
            // HardwareEvent's members are filled by their names, which are the event keys.
            var properties = JObject.FromObject(eventProperties);
            var hardwareEvent = new HardwareEvent();
            foreach (var field in typeof(HardwareEvent).GetFields())
            {
                if (properties.TryGetValue(field.Name, out var value) && value.Type != JTokenType.Null)
                {
                    field.SetValue(hardwareEvent, value.ToObject(field.FieldType));
                }
            }

            var eventTypeTid = GetEventTypeThirdPartyId(hardwareEvent);
            if (_configManager.FindEventTypeByTID(eventTypeTid) == null)
            {
                Logger.Debug($"Event of type {eventTypeTid} from {hardwareEvent.event_source_name} is not configured, ignored.");
                return;
            }

            _eventOccuredCallback(hardwareEvent);
            _stateChangedCallback(hardwareEvent, new List<string> { eventTypeTid });
        }

        public void OnConnectionLost()
        {
            Logger.Warn("Event bridge lost its connection to the message bus.");
            _connectionStatusUpdateCallback(ConnectionStatus.Disconnected);
        }

        public void OnConnectionEstablished()
        {
            Logger.Info("Event bridge connected to the message bus.");
            _connectionStatusUpdateCallback(ConnectionStatus.Connected);
        }

        public void OnExceptionRaised(Exception exception)
        {
            Logger.Error("Event bridge error: " + exception.GetBaseException().Message);
        }

        public void OnManagementEvent(string message)
        {
            Logger.Info("Event bridge: " + message);
        }

        public void OnSubscriptionChanged(EventSubscription newSubscription)
        {
            _subscription = newSubscription;
            Logger.Info($"Subscription {_subscription?.id} active.");
            _connectionStatusUpdateCallback(ConnectionStatus.Connected);
        }
    }
}
