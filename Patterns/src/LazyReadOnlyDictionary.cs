/*
 * Caches values from a supplied getter: the indexer computes each key's value on first lookup and
 * reuses it until Invalidate drops all entries.
 */
using System.Collections.Generic;

namespace Patterns
{
    public class LazyReadOnlyDictionary<K, V>
    {
        public delegate V Getter( K key );

        public LazyReadOnlyDictionary( Getter getter )
        {
            _getter = getter;
        }

        public V this[K key]
        {
            get
            {
                // The getter runs under the lock, so concurrent first lookups of a key call it
                // once, but a slow getter stalls every other lookup.
                lock( _lock )
                {
                    if( !_dictionary.ContainsKey( key ) )
                    {
                        var value = _getter( key );
                        _dictionary.Add( key, value );
                        return value;
                    }
                    return _dictionary[key];
                }
            }
        }

        public void Invalidate()
        {
            lock( _lock )
                _dictionary = new Dictionary<K, V>();
        }


        private Getter _getter;
        private Dictionary<K, V> _dictionary = new Dictionary<K, V>();
        private readonly object _lock = new object();
    }
}
