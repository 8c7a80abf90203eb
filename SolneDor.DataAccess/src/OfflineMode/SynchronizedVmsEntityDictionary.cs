/*
 * Keeps VMS entities keyed by their ID in a dictionary guarded by one private lock, so that
 * several threads can add, replace, remove and look up entries. Each method takes the lock for its
 * whole operation. The Find methods return new lists, so callers can iterate the results while
 * other threads change the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.DataAccess.OfflineMode
{
    internal class SynchronizedVmsEntityDictionary : IDisposable
    {
        private readonly Dictionary<long, VMSEntity> _entities = new Dictionary<long, VMSEntity>();
        private readonly object                      _entitiesLock = new object();

        /// <summary>
        /// Empties the map under the lock. Nothing marks the instance as disposed, so later calls
        /// keep working on the empty map.
        /// </summary>
        public void Dispose()
        {
            lock (_entitiesLock)
            {
                _entities.Clear();
            }
        }

        internal void Set(VMSEntity entity)
        {
            lock (_entitiesLock)
            {
                // Indexer assignment replaces any entry with the same ID instead of throwing on a
                // duplicate.
                _entities[entity.ID] = entity;
            }
        }

        internal bool Remove(long id)
        {
            lock (_entitiesLock)
            {
                return _entities.Remove(id);
            }
        }

        internal bool TryGetValue(long id, out VMSEntity entity)
        {
            lock (_entitiesLock)
            {
                return _entities.TryGetValue(id, out entity);
            }
        }

        internal List<VMSEntity> FindValues(Func<VMSEntity, bool> predicate)
        {
            lock (_entitiesLock)
            {
                // The predicate runs while the lock is held, so a slow predicate blocks every
                // other caller until the copy is finished.
                return new List<VMSEntity>(_entities.Values.Where(predicate));
            }
        }

        internal List<long> FindKeys(Func<long, bool> predicate)
        {
            lock (_entitiesLock)
            {
                return new List<long>(_entities.Keys.Where(predicate));
            }
        }
    }
}
