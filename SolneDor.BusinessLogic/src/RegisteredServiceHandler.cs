/*
 * Keeps a set of services registered with a service registry by re-registering every recorded
 * service each time the timer fires. Add records a service only if its registration succeeds, and
 * Remove deregisters it and forgets it. The first successful registration starts the timer, and
 * removing the last recorded service stops it.
 */
using System;
using System.Collections.Generic;

using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    public class RegisteredServiceHandler : IDisposable
    {
        private readonly ITimer _timer;
        private readonly TimeSpan _registerInterval;
        private readonly TimeSpan _srpcTimeOutInterval;
        private readonly IServiceRegistry _registry;
        private readonly List<RegisteredServiceInfo> _registeredServices;

        public RegisteredServiceHandler(IServiceRegistry registry, ITimer timer, TimeSpan registerInterval,
            TimeSpan srpcTimeOutInterval)
        {
            _timer = timer;
            // The timer is wired here, so the callback fires only after Start or a first
            // successful Register has started it.
            _timer.Callback = OnTimerCallback;
            _registerInterval = registerInterval;
            _srpcTimeOutInterval = srpcTimeOutInterval;
            _registry = registry;
            _registeredServices = new List<RegisteredServiceInfo>();
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Stopping first keeps the timer from firing again while re-registration is in progress;
        /// Start then restarts the interval from the end of this pass.
        /// </summary>
        private void OnTimerCallback()
        {
            Stop();
            // Register rewrites _registeredServices, so iteration goes over a snapshot.
            var idsCopy = new List<RegisteredServiceInfo>(_registeredServices);
            foreach (var id in idsCopy)
            {
                if (id != null)
                {
                    // Re-registrations use the configured SRPC timeout rather than the one passed
                    // to Add; a failing one leaves its entry recorded for the next pass.
                    Register(id.ID, id.Type, id.Host, id.Port, new VmsTimeout((int)_srpcTimeOutInterval.TotalMilliseconds));
                }
            }

            Start();
        }

        private Error Register(long id, EntityType type, string host, int port, VmsTimeout timeout)
        {
            var registerResult = _registry.RegisterService(id, type, host, port, timeout);
            if (registerResult == Error.OK)
            {
                var info = new RegisteredServiceInfo
                {
                    ID = id,
                    Type = type,
                    Host = host,
                    Port = port
                };
                if (_registeredServices.Count == 0)
                {
                    _timer.Start(_registerInterval);
                }
                // Contains and Remove rely on RegisteredServiceInfo's equality, so re-registering
                // an equal entry replaces it and moves it to the end of the list.
                if (_registeredServices.Contains(info))
                {
                    _registeredServices.Remove(info);
                }
                _registeredServices.Add(info);
            }
            return registerResult;
        }

        public Error Add(long id, EntityType type, string host, int port, VmsTimeout timeout)
        {
            return Register(id, type, host, port, timeout);
        }

        public Error Remove(long id, VmsTimeout timeout)
        {
            var deregisterResult = _registry.DeregisterService(id, timeout);
            // Entries are dropped whatever the deregistration result.
            _registeredServices.RemoveAll(rsi => rsi.ID == id);
            if (_registeredServices.Count == 0)
            {
                Stop();
            }
            return deregisterResult;
        }

        public void RegisterAllService()
        {
            OnTimerCallback();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        public void Start()
        {
            _timer.Start(_registerInterval);
        }
    }
}
