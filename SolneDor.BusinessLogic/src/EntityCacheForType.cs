using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Keeps the heavyweight entities of one entity type (and its subtypes) of an installation, read once through the entity
    /// agent and kept up to date from the entity events that the owner hands on.
    /// </summary>
    public class EntityCacheForType<T> : IEnumerable<T>, IDisposable where T : HeavyweightEntity
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(EntityCacheForType<T>));

        private readonly IEntityAgent _agent;
        private readonly object _lock = new object();
        private Dictionary<long, T> _entities = new Dictionary<long, T>();
        private EntityType _type;

        public EntityCacheForType(IEntityAgent agent)
        {
            _agent = agent;
        }

        public Error SetEntityType(EntityType type)
        {
            _type = type;
            var result = _agent.GetHeavyweightEntitiesByType<T>(type);
            if (result.Result != Error.OK)
            {
                return result.Result;
            }
            lock (_lock)
            {
                _entities = result.ReturnValue.ToDictionary(entity => entity.ID);
            }
            return Error.OK;
        }

        public T Get(long id)
        {
            lock (_lock)
            {
                return _entities.TryGetValue(id, out var entity) ? entity : null;
            }
        }

        public bool Contains(long id)
        {
            lock (_lock)
            {
                return _entities.ContainsKey(id);
            }
        }

        /// <summary>
        /// A changed or set entity of the cached type is read again; a deleted one is dropped.
        /// </summary>
        public void OnHeavyweightEvent(HeavyweightEvent evt)
        {
            switch (evt)
            {
                case EntityDeleted deleted:
                    lock (_lock)
                    {
                        _entities.Remove(deleted.SourceID);
                    }
                    break;
                case EntityChanged changed when IsCachedType(changed.EntityType, changed.SourceID):
                    Reload(changed.SourceID);
                    break;
                case EntitySet set when IsCachedType(set.EntityType, set.SourceID):
                    Reload(set.SourceID);
                    break;
            }
        }

        private bool IsCachedType(EntityType type, long id)
        {
            return Contains(id) || _agent.IsEqualOrSubtypeOf(_type, type);
        }

        private void Reload(long id)
        {
            var result = _agent.GetHeavyweightEntityByID<T>(id);
            if (result.Result != Error.OK || result.ReturnValue == null)
            {
                Log.Info("Reload", "Cannot read entity " + id + ": " + result.Result);
                return;
            }
            lock (_lock)
            {
                _entities[id] = result.ReturnValue;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (_lock)
            {
                return _entities.Values.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _entities.Clear();
            }
        }
    }
}
