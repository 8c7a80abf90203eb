/*
 * Implements the camera access agent and repository interfaces with fixed answers. Every operation
 * returns Error.OK or a result with nothing loaded, and ignores its arguments; no server or proxy
 * is contacted. ServiceEntityRestrictingAgent binds this behaviour to RestrictedEntity.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    public abstract class ServiceEntityCameraAccessAgent<TEntity> :
        IEntityCameraAccessAgent<TEntity>, ICameraAccessEntityRepository<TEntity> where TEntity : CameraAccessEntity<TEntity>
    {
        /// <summary>
        /// The proxy is neither stored nor used, so switching always succeeds.
        /// </summary>
        public Error SwitchToNewProxy(ICoreServiceProxy proxy)
        {
            return Error.OK;
        }

        public MethodResult<CreateCameraAccessEntitiesResult<TEntity>> CreateEntities(IEnumerable<long> entities,
                                                                                      IEnumerable<long> receivers,
                                                                                      long startAt, long stopAt,
                                                                                      VmsTimeout timeout)
        {
            // The success result wraps a freshly constructed result object. None of the entity,
            // receiver, time or timeout arguments affect it.
            return new MethodResult<CreateCameraAccessEntitiesResult<TEntity>>(new CreateCameraAccessEntitiesResult<TEntity>());
        }

        public Error EditEntity(long @for, long id, long startAt, long stopAt, VmsTimeout timeout)
        {
            return Error.OK;
        }

        public MethodResult<GetCameraAccessEntitiesByResult<TEntity>> GetEntitiesByFromServer()
        {
            return new MethodResult<GetCameraAccessEntitiesByResult<TEntity>>(new GetCameraAccessEntitiesByResult<TEntity>());
        }

        public IEnumerable<TEntity> GetEntities()
        {
            // Array.Empty gives a shared zero-length array, so callers see no entities and no
            // allocation is made.
            return Array.Empty<TEntity>();
        }

        public Error GetEntitiesFromServer()
        {
            return Error.OK;
        }

        public IEnumerable<long> GetCurrentlyActiveEntityIds()
        {
            return Array.Empty<long>();
        }

        public TEntity GetEntity(long entityId)
        {
            // Whatever entityId is asked for, a new entity built from -1 and an empty tuple list
            // is returned, never null.
            return CameraAccessEntity<TEntity>.Create(-1, new List<Tuple<long, long>>());
        }
    }

    /// <summary>
    /// Adds no members; all of its behaviour comes from the base agent.
    /// </summary>
    public class ServiceEntityRestrictingAgent : ServiceEntityCameraAccessAgent<RestrictedEntity>
    {
    }
}
