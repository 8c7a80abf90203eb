using System;
using System.Collections.Generic;

namespace SolneDor.Base
{
    /// <summary>
    /// Dictionary with two key.
    /// </summary>
    public class TwoKeyDictionary<TKey1, TKey2, TValue>
    {
        /// <summary>
        /// Keys are wrapped in the private pair type below, whose equality and hash combine both
        /// keys.
        /// </summary>
        private Dictionary<Tuple<TKey1, TKey2>, TValue> _dict;

        /// <summary>
        /// Creates empty dictionary.
        /// </summary>
        public TwoKeyDictionary()
        {
            _dict = new Dictionary<Tuple<TKey1, TKey2>, TValue>();
        }

        /// <summary>
        /// Creates new dictionary from existing.
        /// </summary>
        public TwoKeyDictionary(TwoKeyDictionary<TKey1, TKey2, TValue> dictionary)
        {
            // Copies the entries; values of reference type stay shared between both dictionaries.
            _dict = new Dictionary<Tuple<TKey1, TKey2>, TValue>(dictionary._dict);
        }

        /// <summary>
        /// Checks if dictionary contains key1 and key2
        /// </summary>
        public bool ContainsKey(TKey1 key1, TKey2 key2)
        {
            return _dict.ContainsKey(new Tuple<TKey1, TKey2>(key1, key2));
        }

        /// <summary>
        /// Tries to get data with specified key1 and key2 into out parameter.
        /// </summary>
        public bool TryGetValue(TKey1 key1, TKey2 key2, out TValue data)
        {
            return _dict.TryGetValue(new Tuple<TKey1, TKey2>(key1, key2), out data);
        }

        /// <summary>
        /// Gets or sets value.
        /// </summary>
        public TValue this[TKey1 key1, TKey2 key2]
        {
            get { return _dict[new Tuple<TKey1, TKey2>(key1, key2)]; }
            set { _dict[new Tuple<TKey1, TKey2>(key1, key2)] = value; }
        }

        /// <summary>
        /// Count of values.
        /// </summary>
        public int Count
        {
            get { return _dict.Count; }
        }

        /// <summary>
        /// Values.
        /// </summary>
        public IEnumerable<TValue> Values
        {
            get { return _dict.Values; }
        }

        /// <summary>
        /// Gets a value with the specified keys.
        /// </summary>
        public TValue GetValue(TKey1 key1, TKey2 key2)
        {
            return _dict[new Tuple<TKey1, TKey2>(key1, key2)];
        }

        /// <summary>
        /// Sets value for specified keys.
        /// </summary>
        public void SetValue(TKey1 key1, TKey2 key2, TValue data)
        {
            _dict[new Tuple<TKey1, TKey2>(key1, key2)] = data;
        }

        /// <summary>
        /// Removes value with specified keys.
        /// </summary>
        public bool Remove(TKey1 key1, TKey2 key2)
        {
            return _dict.Remove(new Tuple<TKey1, TKey2>(key1, key2));
        }

        /// <summary>
        /// Removes all values with specified key1.
        /// </summary>
        public void RemoveAll(TKey1 key1)
        {
            List<Tuple<TKey1, TKey2>> keysToRemove = new List<Tuple<TKey1, TKey2>>();

            foreach (Tuple<TKey1, TKey2> t in _dict.Keys)
            {
                // Throws when key1 is null; entries are collected first because a dictionary
                // cannot be changed while it is being enumerated.
                if (key1.Equals(t.Key1))
                {
                    keysToRemove.Add(t);
                }
            }

            keysToRemove.ForEach(t => Remove(t.Key1, t.Key2));
        }

        /// <summary>
        /// Removes all values.
        /// </summary>
        public void Clear()
        {
            _dict.Clear();
        }

        private class Tuple<X, Y>
        {
            internal readonly X Key1;
            internal readonly Y Key2;

            private int? _hashCode;

            internal Tuple(X key1, Y key2)
            {
                Key1 = key1;
                Key2 = key2;
            }

            public override bool Equals(object obj)
            {
                var that = obj as Tuple<X, Y>;
                if (that == null)
                    return false;

                // Throws when Key1 or Key2 is null.
                return Key1.Equals(that.Key1) && Key2.Equals(that.Key2);
            }

            public override int GetHashCode()
            {
                // The hash is cached because the keys are readonly and cannot change.
                if (!_hashCode.HasValue)
                    _hashCode = (Key1 + "_" + Key2).GetHashCode();

                return _hashCode.Value;
            }
        }
    }
}
