/*
 * Holds a fixed set of heavyweight entities keyed by ID, built once from the constructor's
 * sequence and served from memory afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    public class CachedHeavyweightEntityRepository<T> : IRepository<long, T> where T : HeavyweightEntity
    {
        private readonly IDictionary<long, T> _entities;

        public CachedHeavyweightEntityRepository(IEnumerable<T> allEntities)
        {
            // ToDictionary throws when two entities share an ID; Get later throws
            // KeyNotFoundException for an ID that is not present.
            _entities = allEntities.ToDictionary(e => e.ID);
        }

        public T Get(long id)
        {
            return _entities[id];
        }

        public IEnumerable<T> GetAll()
        {
            return _entities.Values;
        }
    }
}
