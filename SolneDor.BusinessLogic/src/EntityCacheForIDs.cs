using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Keeps the heavyweight entities of the IDs added to it, read once through the entity agent and read again when
    /// the owner hands on a change of one of them (dropped when it is deleted).
    /// </summary>
    public class EntityCacheForIDs : IDisposable
    {
        private readonly IEntityAgent _agent;
        private readonly object _lock = new object();
        private readonly Dictionary<long, HeavyweightEntity> _entities = new Dictionary<long, HeavyweightEntity>();

        public EntityCacheForIDs(IEntityAgent agent)
        {
            _agent = agent;
        }

        public bool Contains(long id)
        {
            lock (_lock)
            {
                return _entities.ContainsKey(id);
            }
        }

        /// <summary>Reads the entity and keeps it; an ID the agent can't read is not kept.</summary>
        public Error AddEntityID(long id)
        {
            var result = _agent.GetHeavyweightEntityByID<HeavyweightEntity>(id);
            if (result.Result == Error.OK && result.ReturnValue != null)
            {
                lock (_lock)
                {
                    _entities[id] = result.ReturnValue;
                }
            }
            return result.Result;
        }

        public T Get<T>(long id) where T : HeavyweightEntity
        {
            lock (_lock)
            {
                return _entities.TryGetValue(id, out var entity) ? entity as T : null;
            }
        }

        public void OnHeavyweightEvent(HeavyweightEvent evt)
        {
            if (!Contains(evt.SourceID))
            {
                return;
            }
            if (evt is EntityDeleted)
            {
                lock (_lock)
                {
                    _entities.Remove(evt.SourceID);
                }
            }
            else if (evt is EntityChanged || evt is EntitySet)
            {
                AddEntityID(evt.SourceID);
            }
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
