/*
 * Caches each user's camera access entities, keyed by user id and user name from the token. On a
 * miss, the subclass creates an agent, Init loads the entities through the current core proxy, and
 * the array is stored. The shared timer is then reset with the cached entities of all users. The
 * whole cache is emptied on Clear, Dispose, a proxy switch, or an EntityCameraAccessChanged event
 * for this entity type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
    public abstract class CameraAccessEntitiesCache<TEntity> : ICameraAccessEntitiesCache<TEntity>, IDisposable, IServiceAgent where TEntity : CameraAccessEntity<TEntity>
    {
        private readonly IDictionary<Tuple<long, string>, TEntity[]> _entitiesCache = new Dictionary<Tuple<long, string>, TEntity[]>();
        private DataAccess.ICoreServiceProxy _coreServiceProxy;
        public CameraAccessEntitiesTimer CameraAccessEntitiesTimer { get; }

        protected CameraAccessEntitiesCache(DataAccess.ICoreServiceProxy coreServiceProxy, ITimeService timer)
        {
            _coreServiceProxy = coreServiceProxy;
            CameraAccessEntitiesTimer = new CameraAccessEntitiesTimer(timer);
        }

        public void SetTimer(IToken token)
        {
            // Only users already in the cache get their timer set. Unknown users are ignored.
            var key = new Tuple<long, string>(token.Payload.UserId, token.Payload.UserName);
            TEntity[] entities;
            if (_entitiesCache.TryGetValue(key, out entities))
            {
                CameraAccessEntitiesTimer.SetTimer(entities);
            }
        }

        public void Dispose()
        {
            _entitiesCache.Clear();
            CameraAccessEntitiesTimer.Dispose();
        }

        public void Clear()
        {
            _entitiesCache.Clear();
        }

        public Error SwitchToNewProxy(DataAccess.ICoreServiceProxy proxy)
        {
            _coreServiceProxy = proxy;
            // Entries fetched through the old proxy are dropped, so the next request reloads
            // through the new one.
            _entitiesCache.Clear();
            return Error.OK;
        }

        public void OnHeavyweightEventReceived(HeavyweightEvent obj)
        {
            if (obj is EntityCameraAccessChanged<TEntity>)
            {
                _entitiesCache.Clear();
            }
        }

        public virtual MethodResult<List<TEntity>> GetCameraAccessEntities(IToken token)
        {
            var key = new Tuple<long, string>(token.Payload.UserId, token.Payload.UserName);
            TEntity[] entities;
            if (_entitiesCache.TryGetValue(key, out entities))
            {
                return new MethodResult<List<TEntity>>(entities.ToList());
            }

            var agent = CreateAgent(() => token);
            var resultError = agent.Init(_coreServiceProxy);
            // Failures are not cached, so the next call tries the server again.
            if (resultError != Error.OK)
            {
                return new MethodResult<List<TEntity>>(resultError);
            }
            entities =  agent.GetEntities().ToArray();
            _entitiesCache[key] = entities;
            // The timer always gets the entities of all cached users, not only the one just
            // loaded.
            CameraAccessEntitiesTimer.SetTimer(_entitiesCache.Values.SelectMany(cached => cached).ToArray());
            return new MethodResult<List<TEntity>>(entities.ToList());
        }

        protected abstract ClientEntityCameraAccessAgent<TEntity> CreateAgent(System.Func<IToken> getToken);

        internal MethodResult<TEntity> GetCameraAccessForEntity(IToken token, long entityId)
        {
            var entities = GetCameraAccessEntities(token);
            if (entities.Result != Error.OK)
            {
                return new MethodResult<TEntity>(entities.Result);
            }
            // If no entity has this id, the return value is null.
            return new MethodResult<TEntity>(entities.ReturnValue.FirstOrDefault(entity => entity.EntityId == entityId));
        }
    }
}
