using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The events of one installation: the core pushes them once the client has subscribed with its profile (or a service
    /// with its ID); they are turned into heavyweight events and handed to the subscribers one after the other, in the
    /// order they came, on the agent's own thread.
    /// </summary>
    public class EventAgentImpl : IEventAgent
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(EventAgentImpl));

        private readonly BlockingCollection<HeavyweightEvent> _queue = new BlockingCollection<HeavyweightEvent>();
        private readonly List<long> _branchIDs = new List<long>();
        private ICoreServiceProxy _proxy;
        private IEntityAgent _entityAgent;
        private Thread _deliveryThread;
        private Profile _currentProfile;
        private UserLoginDetails _loginDetails;
        private long _serviceID = -1;

        public Guid InstallationID { get; private set; }

        public event Action<HeavyweightEvent> HeavyweightEventReceived;

        public event Action<Profile, Profile> ProfileChanged;

        public Error Init(ICoreServiceProxy proxy, IEntityAgent agent)
        {
            _entityAgent = agent;
            InstallationID = agent.InstallationID;
            SwitchToNewProxy(proxy);
            _deliveryThread = new Thread(DeliverEvents) { IsBackground = true, Name = "EventAgent" };
            _deliveryThread.Start();
            return Error.OK;
        }

        public Error SwitchToNewProxy(ICoreServiceProxy proxy)
        {
            if (_proxy != null)
            {
                _proxy.VmsEventReceived -= OnVmsEventReceived;
            }
            _proxy = proxy;
            _proxy.VmsEventReceived += OnVmsEventReceived;
            // A new core knows nothing of the subscription, so it is made again.
            return _currentProfile != null || _serviceID >= 0 ? Subscribe() : Error.OK;
        }

        /// <summary>
        /// In service mode the events come in through the service's own dispatcher as Notify requests.
        /// </summary>
        public Error SetService(ISrpcDispatcher dispatcher, long serviceID, Action<List<long>> changeSubscribedEventTypes)
        {
            _serviceID = serviceID;
            dispatcher.RegisterRequestName("Notify", (request, id) =>
            {
                OnVmsEventReceived(VMSEvent.FromGObject(request));
                return new MethodResult<GObject>(Error.OK);
            });
            return Subscribe();
        }

        public Error SetCurrentProfile(Profile p, UserLoginDetails details)
        {
            var oldProfile = _currentProfile;
            _currentProfile = p;
            _loginDetails = details;
            var error = Subscribe();
            if (error == Error.OK)
            {
                ProfileChanged?.Invoke(p, oldProfile);
            }
            return error;
        }

        public Profile GetCurrentUserProfile()
        {
            return _currentProfile;
        }

        public void UpdateSubscribedAdditionalBranchIDs(List<long> newBranchIDs)
        {
            lock (_branchIDs)
            {
                _branchIDs.Clear();
                _branchIDs.AddRange(newBranchIDs);
            }
            Subscribe();
        }

        /// <summary>
        /// Subscribes to all event types: a client for its user and profile, a service for its ID.
        /// </summary>
        private Error Subscribe()
        {
            List<long> branchIDs;
            lock (_branchIDs)
            {
                branchIDs = _branchIDs.ToList();
            }
            if (_serviceID >= 0)
            {
                return _proxy.SubscribeService(_serviceID, new List<long>(), branchIDs, VmsTimeout.Default);
            }
            return _proxy.Subscribe(_loginDetails?.UserID ?? -1, _currentProfile?.ID ?? -1, 0, new List<long>(), branchIDs,
                                    _loginDetails?.WindowsUserName, VmsTimeout.Default);
        }

        private void OnVmsEventReceived(VMSEvent vmsEvent)
        {
            var heavyweightEvent = HeavyweightEventFactory.CreateFromVmsEvent(vmsEvent);
            heavyweightEvent.InstallationID = InstallationID;
            EnqueueEvent(heavyweightEvent);
        }

        public void EnqueueEvent(HeavyweightEvent heavyEvent)
        {
            if (!_queue.IsAddingCompleted)
            {
                _queue.Add(heavyEvent);
            }
        }

        private void DeliverEvents()
        {
            foreach (var heavyweightEvent in _queue.GetConsumingEnumerable())
            {
                try
                {
                    HeavyweightEventReceived?.Invoke(heavyweightEvent);
                }
                catch (Exception e)
                {
                    Log.Error("DeliverEvents", "A subscriber failed on " + heavyweightEvent + ": " + e);
                }
            }
        }

        public void Announce(HeavyweightEvent evt, VmsTimeout timeout)
        {
            var error = _proxy.Announce(evt.ToVMSEvent(), timeout);
            if (error != Error.OK)
            {
                Log.Info("Announce", "Announcing " + evt + " returned " + error);
            }
        }

        public void Announce(HeavyweightEvent evt)
        {
            Announce(evt, VmsTimeout.Default);
        }

        public MethodResult<List<HeavyweightEvent>> GetEvents(long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, long[] categoryIDs, string searchString, long start, long stop, int maxEventCount, VmsTimeout timeout)
        {
            return ToHeavyweightEvents(_proxy.GetEvents(eventIDs, eventTypes, entityIDs, causeIDs, categoryIDs, searchString, start, stop, maxEventCount, timeout));
        }

        public MethodResult<List<HeavyweightEvent>> GetSingleEvents(long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, long[] categoryIDs, string searchString, long start, long stop, int maxEventCount, VmsTimeout timeout)
        {
            return ToHeavyweightEvents(_proxy.GetEventSlices(eventIDs, eventTypes, entityIDs, causeIDs, categoryIDs, searchString, start, stop, maxEventCount, timeout));
        }

        public MethodResult<List<HeavyweightEvent>> GetSingleEvents(long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, string searchString, long start, long stop, int maxEventCount, VmsTimeout timeout)
        {
            return GetSingleEvents(eventIDs, eventTypes, entityIDs, causeIDs, new long[0], searchString, start, stop, maxEventCount, timeout);
        }

        private MethodResult<List<HeavyweightEvent>> ToHeavyweightEvents(MethodResult<List<VMSEvent>> result)
        {
            if (result.Result != Error.OK)
            {
                return new MethodResult<List<HeavyweightEvent>>(result.Result);
            }
            return new MethodResult<List<HeavyweightEvent>>(result.ReturnValue.Select(vmsEvent =>
            {
                var heavyweightEvent = HeavyweightEventFactory.CreateFromVmsEvent(vmsEvent);
                heavyweightEvent.InstallationID = InstallationID;
                return heavyweightEvent;
            }).ToList());
        }

        public Error DeleteEvents(List<EventType> types, long delta, VmsTimeout timeout)
        {
            return _proxy.DeleteEvents(types, delta, timeout);
        }

        public Error DeleteSingleEvent(long eventID, VmsTimeout timeout)
        {
            return _proxy.DeleteSingleEvent(eventID, timeout);
        }

        public void Dispose()
        {
            if (_proxy != null)
            {
                _proxy.VmsEventReceived -= OnVmsEventReceived;
            }
            _queue.CompleteAdding();
        }
    }
}
