/*
 * Implements IServiceRegistry entirely through two delegates supplied at construction.
 * RegisterService and DeregisterService pass their arguments in the same order to the register or
 * deregister delegate and return its Error.
 */
using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    public class DefaultServiceRegistry : IServiceRegistry
    {
        private readonly Func<long, EntityType, string, int, VmsTimeout, Error> _registerFunction;
        private readonly Func<long, VmsTimeout, Error> _deregisterFunction;

        /// <summary>
        /// Each delegate's parameter order must match the interface method it serves, with id first
        /// and timeout last.
        /// </summary>
        public DefaultServiceRegistry(Func<long, EntityType, string, int, VmsTimeout, Error> registerFunction, Func<long, VmsTimeout, Error> deregisterFunction)
        {
            _registerFunction = registerFunction;
            _deregisterFunction = deregisterFunction;
        }

        public Error RegisterService(long id, EntityType type, string host, int port, VmsTimeout timeout)
        {
            return _registerFunction(id, type, host, port, timeout);
        }

        public Error DeregisterService(long id, VmsTimeout timeout)
        {
            return _deregisterFunction(id, timeout);
        }
    }
}
