/*
 * Base for agents that keep a local list of camera access entities loaded through a core service
 * proxy. Subclasses supply the server calls and read the proxy and token through the protected
 * members. Init stores the proxy and loads the list, while SwitchToNewProxy only stores it without
 * reloading.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
    public abstract class ClientEntityCameraAccessAgent<TEntity> : IEntityCameraAccessAgent<TEntity>, IServiceAgent, ICameraAccessEntityRepository<TEntity> where TEntity : CameraAccessEntity<TEntity>
    {
        private DataAccess.ICoreServiceProxy _proxy;
        private List<TEntity> _entities = new List<TEntity>();
        protected ClientEntityCameraAccessAgent(System.Func<IToken> getToken)
        {
            TokenFunc = getToken;
        }
        protected System.Func<IToken> TokenFunc { get; }
        protected DataAccess.ICoreServiceProxy Proxy => _proxy;

        public Error Init(DataAccess.ICoreServiceProxy proxy)
        {
            _proxy = proxy;
            return GetEntitiesFromServer();
        }

        public Error SwitchToNewProxy(DataAccess.ICoreServiceProxy proxy)
        {
            _proxy = proxy;
            return Error.OK;
        }

        public abstract MethodResult<CreateCameraAccessEntitiesResult<TEntity>> CreateEntities(IEnumerable<long> entities,
            IEnumerable<long> receivers, long startAt, long stopAt, VmsTimeout timeout);

        public abstract Error EditEntity(long @for, long id, long startAt, long stopAt, VmsTimeout timeout);
        public IEnumerable<TEntity> GetEntities()
        {
            // Returns the live list itself, which GetEntitiesFromServer replaces on each reload.
            return _entities;
        }

        public Error GetEntitiesFromServer()
        {
            var result = GetEntitiesFromServerInternal();
            Error returnResult = result.Result;
            // The old list is dropped before the result is checked, so any failed load leaves an
            // empty list.
            _entities = new List<TEntity>();
            if (result.Result == Error.OK)
            {
                _entities = result.ReturnValue.Results;
            }
            else if (result.Result.Code == VmsErrors.UserNotFoundFailure)
            {
                returnResult = Error.OK;
            }
            return returnResult;
        }

        protected abstract MethodResult<GetCameraAccessEntitiesResult<TEntity>> GetEntitiesFromServerInternal();

        public IEnumerable<long> GetCurrentlyActiveEntityIds()
        {
            return _entities.Where(entity => entity.IsCurrentlyActive()).Select(entity => entity.EntityId);
        }

        public TEntity GetEntity(long entityId)
        {
            // Uses First, so an id that is not in the list throws InvalidOperationException.
            return _entities.First(entity => entity.EntityId == entityId);
        }
        public abstract MethodResult<GetCameraAccessEntitiesByResult<TEntity>> GetEntitiesByFromServer();
    }
}
