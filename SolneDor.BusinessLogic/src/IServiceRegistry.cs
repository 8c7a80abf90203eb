/*
 * Declares registering a service by ID, entity type, host and port, and removing it by ID, each
 * bounded by a timeout.
 */
using System;
using SolneDor.Base;
using SolneDor.DataAccess.Srpc;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    public interface IServiceRegistry
    {
        Error RegisterService(long id, EntityType type, String host, int port, VmsTimeout timeout);
        Error DeregisterService(long id, VmsTimeout timeout);
    }
}
