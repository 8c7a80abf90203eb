/*
 * Keeps a SignalR hub connection to an event bridge and forwards what the hub pushes to an
 * IBusinessEventSubscriberHandler. The first call that needs the hub builds the HubConnection,
 * registers the server callbacks on the Outbound proxy and blocks until the start attempt
 * finishes. UpdateSubscription stops any current subscription on a live connection, stores the new
 * token and subscription, and sends ModifySubscription; the result or the fault reaches the
 * handler asynchronously. Dispose sets the disposed flag, unhooks the connection events, requests
 * StopSubscription and stops the connection, and it swallows any exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNet.SignalR.Client;
using Logging = SolneDor.SEIFramework.Logging;

namespace SolneDor.LenelOnGuard.Connector
{
    public class WebEventSubscriber : IDisposable
    {
        #region Private fields        

        /// <summary>
        /// Guards _isDisposed and also wraps each whole UpdateSubscription call, so updates run one
        /// at a time and Dispose waits for a running update before it sets the flag.
        /// </summary>
        private readonly object _disposeLock = new object();
        private bool _isDisposed;
        /// <summary>
        /// Set once in the constructor and read only when the connection is first built.
        /// </summary>
        private string webEventBridgeUri;

        /// <summary>
        /// The proxy is created for this hub name, so it has to match the hub the server exposes
        /// for calls and callbacks to reach it.
        /// </summary>
        private const string HubName = "Outbound";

        /// <summary>
        /// Null until GetWebEventBridgeProxy runs, and created there together with
        /// webEventBridgeProxy; UpdateSubscription relies on this when it reads connection.State
        /// right after getting the proxy.
        /// </summary>
        private HubConnection connection;
        /// <summary>
        /// Replaced by the server's copy after each successful ModifySubscription, and its id also
        /// names the trace file.
        /// </summary>
        private EventSubscription subscription;        
        private IHubProxy webEventBridgeProxy;
        private IBusinessEventSubscriberHandler businessEventSubscriberHandler;
        /// <summary>
        /// Sent as the first argument of every ModifySubscription call, and UpdateSubscription
        /// overwrites its SessionToken before that call.
        /// </summary>
        private ConnectionInfo openAccessConnectionInfo;
        /// <summary>
        /// None turns tracing off; any other level makes the connection write a trace file.
        /// </summary>
        private TraceLevels traceLevel;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the WebEventSubscriber.
        /// </summary>
        /// <param name="webEventBridgeUri">URI of the Web Event Bridge.</param>
        /// <param name="openAccessSessionToken">OpenAccess session token.</param>
        /// <param name="openAccessApplicationId">OpenAccess application id.</param>
        /// <param name="subscription">Subscription details.</param>
        /// <param name="businessEventSubscriberHandler">Event handler.</param>
        /// <param name="traceLevel">Trace level</param>
        public WebEventSubscriber(
           string webEventBridgeUri,
           string openAccessSessionToken,
           string openAccessApplicationId,
           EventSubscription subscription,
           IBusinessEventSubscriberHandler businessEventSubscriberHandler,
           TraceLevels traceLevel = TraceLevels.None)
        {
            // Only stores the arguments; no connection is opened until StartReceiving,
            // UpdateSubscription or StopReceiving is called.
            this.webEventBridgeUri = webEventBridgeUri;
            this.openAccessConnectionInfo = new ConnectionInfo()
            {
                SessionToken = openAccessSessionToken,
                ApplicationId = openAccessApplicationId
            };
            this.subscription = subscription;
            this.businessEventSubscriberHandler = businessEventSubscriberHandler;
            this.traceLevel = traceLevel;
        }
        #endregion

        /// <summary>
        /// StartReceiving of events
        /// </summary>
        public void StartReceiving()
        {
            // Passes the current token and no new subscription, so the stored subscription is sent
            // again.
            this.UpdateSubscription(this.openAccessConnectionInfo.SessionToken);
        }

        /// <summary>
        /// Update event subscription
        /// </summary>
        /// <param name="token">OpenAccess session token.</param>
        /// <param name="evtSubscription">if specified, update this subscription also</param>
        public void UpdateSubscription(string token, EventSubscription evtSubscription = null)
        {
            // CheckDisposed takes the same lock again, which works because Monitor locks are
            // reentrant on the owning thread.
            lock (_disposeLock)
            {
                CheckDisposed();
                // On first use this builds the connection and waits for it to start. If that start
                // failed, State is not Connected, so Start is retried, and Wait rethrows its
                // failure as an AggregateException.
                var proxy = this.GetWebEventBridgeProxy();
                if (this.connection.State != ConnectionState.Connected)
                {
                    Logging.Logger.Debug("Start Receiving. 5-1");
                    this.connection.Start().Wait();
                    Logging.Logger.Debug("Start Receiving. 5-2");
                }
                else
                {
                    // On a live connection, the server-side subscription is stopped and waited for
                    // before ModifySubscription is sent. A failed stop goes to OnStopSubscription
                    // and is not thrown here.
                    this.StopReceiving().Wait();
                }

                // A null evtSubscription keeps the stored subscription, which is how
                // StartReceiving calls this.
                if (evtSubscription != null)
                {
                    this.subscription = evtSubscription;
                }

                this.openAccessConnectionInfo.SessionToken = token;

                // The call is not waited for, so this method returns before the server answers;
                // the continuation runs later, outside _disposeLock.
                proxy.Invoke<EventSubscription>("ModifySubscription", this.openAccessConnectionInfo, this.subscription)
                    .ContinueWith((a) =>
                    {
                        this.openAccessConnectionInfo.SessionToken = token;
                        if (!a.IsFaulted)
                        {
                            // Result is read only on success, because reading Result on a faulted
                            // task throws an AggregateException.
                            this.subscription = a.Result;
                        }
                        this.OnModifySubscription(a);
                    });
            }            
        }

        /// <summary>
        /// Throws ObjectDisposedException once Dispose has set the flag; UpdateSubscription is the
        /// only caller.
        /// </summary>
        private void CheckDisposed()
        {
            lock (_disposeLock)
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(nameof(WebEventSubscriber));
                }
            }
        }

        /// <summary>
        /// StopReceiving events
        /// </summary>
        public System.Threading.Tasks.Task StopReceiving()
        {
            // Builds and starts the connection if there is none yet. The returned task completes
            // after OnStopSubscription has handled any fault, so waiting on it does not throw for
            // a failed stop.
            var proxy = this.GetWebEventBridgeProxy();
            return proxy.Invoke("StopSubscription")
                .ContinueWith(this.OnStopSubscription);            
        }

        #region "IDisposable implementation"
        /// <summary>
        /// The flag is set first, so any later UpdateSubscription throws. Closed is then unhooked
        /// so that stopping the connection below does not call the handler's OnConnectionLost.
        /// </summary>
        public void Dispose()
        {
            lock (_disposeLock)
            {                
                _isDisposed = true;
            }

            if (this.connection != null)
            {
                this.connection.Closed -= this.OnConnectionFromMessageBusLost;
                this.connection.StateChanged -= this.Connection_StateChanged;
            }

            if (this.webEventBridgeProxy != null)
            {
                try
                {
                    // StopSubscription is requested without waiting, and only an exception thrown
                    // while the call is being started is ignored.
                    this.StopReceiving();
                }
                catch
                {
                }
                this.webEventBridgeProxy = null;   
            }

            try
            {
                // connection is null if the hub was never used; errors while stopping are
                // swallowed so that Dispose does not throw.
                this.connection?.Stop();
            }
            catch
            {
            }
        }
        #endregion

        #region "Events Handlers"
        /// <summary>
        /// A fault is passed on as the task's AggregateException; on success the returned
        /// subscription is stored and passed to OnSubscriptionChanged.
        /// </summary>
        private void OnModifySubscription(System.Threading.Tasks.Task<EventSubscription> task)
        {
            if (task.IsFaulted)
            {
                this.businessEventSubscriberHandler.OnExceptionRaised(task.Exception);
            }
            else
            {
                this.subscription = task.Result;
                this.businessEventSubscriberHandler.OnSubscriptionChanged(this.subscription);
            }
        }        

        /// <summary>
        /// Only failures are reported; a successful stop raises nothing.
        /// </summary>
        private void OnStopSubscription(System.Threading.Tasks.Task task)
        {
            if (task.IsFaulted)
            {
                this.businessEventSubscriberHandler.OnExceptionRaised(task.Exception);
            }
        }
        #endregion

        #region Internals
        /// <summary>
        /// Get the proxy for the WebEventBridge.
        /// </summary>
        protected IHubProxy GetWebEventBridgeProxy()
        {
            // The connection and proxy are built only while no proxy exists; later calls return
            // the stored proxy.
            if (this.webEventBridgeProxy == null)
            {                
                this.connection = new HubConnection(this.webEventBridgeUri);
                if (this.traceLevel != TraceLevels.None)
                {
                    this.connection.TraceLevel = this.traceLevel;
                    // The file name comes from the subscription id: id 42 gives trace42.log, a
                    // relative path. It is opened for append, with shared read and write.
                    var sw = new StreamWriter(new FileStream(string.Format("trace{0}.log", this.subscription.id), FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
                    this.connection.TraceWriter = sw;
                }
                // Closed goes to the same method as the server's OnConnectionFromMessageBusLost
                // callback, so the handler's OnConnectionLost is raised for either one.
                this.connection.Closed += this.OnConnectionFromMessageBusLost;
                this.connection.StateChanged += Connection_StateChanged;
                // The proxy is created and its callbacks registered before Start, because a
                // SignalR client hub proxy must exist before the connection starts to receive the
                // server's calls.
                this.webEventBridgeProxy = this.connection.CreateHubProxy(WebEventSubscriber.HubName);
                this.webEventBridgeProxy.On<IDictionary<string, object>>("OnBusinessEventReceived", this.OnBusinessEventReceived);
                this.webEventBridgeProxy.On<string>("OnExceptionRaised", this.OnExceptionRaised);
                this.webEventBridgeProxy.On("OnConnectionFromMessageBusLost", this.OnConnectionFromMessageBusLost);
                this.webEventBridgeProxy.On("OnConnectionToMessageBusEstablished", this.OnConnectionToMessageBusEstablished);
                this.webEventBridgeProxy.On<string>("OnManagementEvent", this.OnManagementEvent);
                Logging.Logger.Info("New Web event bridge has been created");
                // The start is waited for through OnConnectionStart, which reports a failure as a
                // management event instead of rethrowing it; the caller sees the failure only as a
                // connection that is not Connected.
                connection.Start().ContinueWith(OnConnectionStart).Wait();
            }

            return this.webEventBridgeProxy;
        }

        /// <summary>
        /// Only logs the change and does not notify the handler.
        /// </summary>
        private void Connection_StateChanged(StateChange stateChange)
        {
            Logging.Logger.Info($"Hub Connection state was changed from {stateChange.OldState} to {stateChange.NewState}");
        }

        /// <summary>
        /// Raises the ManagementEvent event.
        /// </summary>
        /// <param name="message">Error message.</param>
        protected void OnManagementEvent(string message)
        {
            this.businessEventSubscriberHandler.OnManagementEvent(message);
        }

        /// <summary>
        /// Raises the BusinessEventReceived event.
        /// </summary>
        /// <param name="eventProperties">Business event properties.</param>
        protected virtual void OnBusinessEventReceived(IDictionary<string, object> eventProperties)
        {
            this.businessEventSubscriberHandler.OnBusinessEventReceived(eventProperties);
        }

        /// <summary>
        /// Raises the ExceptionRaised event.
        /// </summary>
        /// <param name="message">Error message.</param>
        protected virtual void OnExceptionRaised(string message)
        {
            // The message string is wrapped in an AggregateException, so the handler gets the same
            // type as the faulted-task exceptions from OnModifySubscription and
            // OnStopSubscription.
            this.businessEventSubscriberHandler.OnExceptionRaised(new AggregateException(new[] { new Exception(message) }));
        }

        /// <summary>
        /// Raises the ConnectionLost event.
        /// </summary>
        protected virtual void OnConnectionFromMessageBusLost()
        {
            this.businessEventSubscriberHandler.OnConnectionLost();
        }

        /// <summary>
        /// Raises the ConnectionEstablished event.
        /// </summary>
        protected virtual void OnConnectionToMessageBusEstablished()
        {
            this.businessEventSubscriberHandler.OnConnectionEstablished();
        }

        /// <summary>
        /// Runs after Start completes; a faulted start passes only its exception message to
        /// OnManagementEvent, and a successful start does nothing.
        /// </summary>
        protected void OnConnectionStart(System.Threading.Tasks.Task task)
        {
            if (task.IsFaulted)
            {
                if (task.Exception != null)
                {
                    this.OnManagementEvent(task.Exception.Message);
                }
            }
        }
        #endregion

        /// <summary>
        /// Carries the session token and application id to the hub with each ModifySubscription
        /// call.
        /// </summary>
        private class ConnectionInfo
        {
            public string SessionToken;
            public string ApplicationId;
        }
    }
}
