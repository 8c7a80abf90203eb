/*
 * Provides a dictionary insert that adds a pair only when its key is not already present.
 */
using System.Collections.Generic;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    public static class DictionaryExtensions
    {
        public static void TryAdd<K, T>(this Dictionary<K, T> dictionary, K key, T value)
        {
            // A duplicate key is skipped without throwing, so the value stored first is kept.
            if (!dictionary.ContainsKey(key)) dictionary.Add(key, value);
        }
    }
}
