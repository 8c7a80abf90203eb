/*
 * Callbacks that a business event subscriber implements: events arrive as name-to-value
 * dictionaries, alongside notices of connection loss and recovery, exceptions, management messages
 * and subscription changes.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.LenelOnGuard.Connector
{
    public interface IBusinessEventSubscriberHandler
    {
        void OnBusinessEventReceived(IDictionary<string, object> eventProperties);
        void OnConnectionLost();
        void OnConnectionEstablished();

        void OnExceptionRaised(Exception exception);
        void OnManagementEvent(string message);
        void OnSubscriptionChanged(EventSubscription newSubscription);
    }
}
