using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base
{
    /// <summary>
    /// A hash set that may be used from several threads; enumerating and Where work on a snapshot.
    /// </summary>
    public class ConcurrentHashSet<T> : IEnumerable<T>
    {
        private readonly HashSet<T> _set = new HashSet<T>();

        public int Count
        {
            get { lock (_set) { return _set.Count; } }
        }

        public bool Add(T item)
        {
            lock (_set) { return _set.Add(item); }
        }

        public bool Remove(T item)
        {
            lock (_set) { return _set.Remove(item); }
        }

        public bool Contains(T item)
        {
            lock (_set) { return _set.Contains(item); }
        }

        public void UnionWith(IEnumerable<T> other)
        {
            List<T> items = other.ToList();
            lock (_set) { _set.UnionWith(items); }
        }

        public List<T> Where(Func<T, bool> predicate)
        {
            return ToList().Where(predicate).ToList();
        }

        public List<T> ToList()
        {
            lock (_set) { return _set.ToList(); }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
