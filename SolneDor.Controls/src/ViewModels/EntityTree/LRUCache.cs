using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    /// <summary>
    /// Implements a Least-Recently-Used caching mechanism which caches the given number of results for given keys and
    /// queries.
    /// </summary>
    /// <typeparam name="KType">The type of the keys for queries.</typeparam>
    /// <typeparam name="VType">The type of the result of queries.</typeparam>
    public class LRUCache<KType, VType>
    {
        /// <summary>
        /// This amount of cache entries is used as default by the standard constructor.
        /// </summary>
        public const int DEFAULT_CACHE_SIZE = 1;

        /// <summary>
        /// The maximum amount of results to cache.
        /// </summary>
        public int CacheMaximum { get; protected set; }

        public int Count => Cache.Count;

        /// <summary>
        /// This cache maps queries with query results. For each query the result is cached together with the time the
        /// query result was last used.
        /// </summary>
        protected readonly Dictionary<KType, Tuple<VType, KType, long>> Cache
            = new Dictionary<KType, Tuple<VType, KType, long>>();

        /// <summary>
        /// Indicates whether evicted cache objects should be disposed after removal from the cache.
        /// </summary>
        private readonly bool _disposeAfterRemovalIfPossible;

        /// <summary>
        /// The last timestamp handed out, so that each new timestamp is strictly greater.
        /// </summary>
        private long _lastTimestamp;

        /// <summary>
        /// Initializes a cache for the given maximum number of results.
        /// </summary>
        /// <param name="cacheMaximum">The maximum number of results to cache.</param>
        /// <exception cref="ArgumentException">Thrown if cacheMaximum is lower than 1.</exception>
        public LRUCache(int cacheMaximum=DEFAULT_CACHE_SIZE, bool disposeAfterRemovalIfPossible=false)
        {
            // Zero or negative sizes are rejected, so the cache always holds at least one entry
            // after cleansing.
            if (cacheMaximum <= 0)
                throw new ArgumentException("The maximum value for any LRUCache must be greater than 0.");
            _disposeAfterRemovalIfPossible = disposeAfterRemovalIfPossible;
            CacheMaximum = cacheMaximum;
        }

        /// <summary>
        /// Retrieves the current time in milliseconds since epoch.
        /// </summary>
        protected long GetTimestamp()
        {
            // Local time in milliseconds; entries created in the same millisecond get
            // increasing timestamps, so the newest entry always sorts first.
            long now = new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds();
            if (now <= _lastTimestamp)
                now = _lastTimestamp + 1;
            _lastTimestamp = now;
            return now;
        }

        /// <summary>
        /// Sorts the cache according to the timestamp descending.
        /// </summary>
        /// <returns>Cache entries sorted according to the timestamp descending.</returns>
        protected List<Tuple<VType, KType, long>> GetCacheEntriesSortedByTimestampDescending()
        {
            List<Tuple<VType, KType, long>> cacheEntryList = Cache.Values.ToList();
            cacheEntryList.Sort((Tuple<VType, KType, long> l, Tuple<VType, KType, long> r) =>
            {
                // Sorting is newest first, so the oldest entry is at the end of the list and
                // removed from there.
                if (l.Item3 == r.Item3)
                    return 0;
                return l.Item3 > r.Item3 ? -1 : 1;
            });
            return cacheEntryList;
        }

        /// <summary>
        /// Removes the least recently used entries from the cache until the number of entries is below the maximum.
        /// </summary>
        protected void CleanseCache()
        {
            // Called after each insert, so normally only one entry is over the limit and removed.
            if (Cache.Count <= CacheMaximum)
                return;

            // actually it is an evil construct that this list needs to be re-created all the time when method
            // cleanseCache is called
            List<Tuple<VType, KType, long>> cacheEntryList = GetCacheEntriesSortedByTimestampDescending();
            while (Cache.Count > CacheMaximum)
            {
                // The tuple stores its own key, so the dictionary entry can be found from the
                // sorted list.
                KType keyOfLastUsed = cacheEntryList.Last().Item2;
                // dispose the evicted cache object if requested
                if (_disposeAfterRemovalIfPossible)
                    (Cache[keyOfLastUsed].Item1 as IDisposable)?.Dispose();
                Cache.Remove(keyOfLastUsed);
                // Dropping the list tail keeps it in step with the dictionary for the next loop
                // pass.
                cacheEntryList.RemoveAt(cacheEntryList.Count - 1);
            }
        }

        /// <summary>
        /// Retrieves the cached query result for the given key. If no result is available, the result will be
        /// calculated using the given create function.
        /// </summary>
        /// <param name="key">The key for retrieving a query result.</param>
        /// <param name="createFunc">The function to use if there is no cached query result for the given key. This
        /// function will be called with the parameter of the query.</param>
        /// <param name="fromCache">Returns true, if the result was from the cache or was created before.</param>
        /// <returns>The query result for the given key.</returns>
        public VType GetOrCreate(KType key, Func<VType> createFunc, out bool fromCache)
        {
            // The whole lookup, creation and eviction run under one lock, so createFunc also runs
            // while the lock is held.
            lock (this)
            {
                // Does the cache contain a query result for this query?
                if (Cache.ContainsKey(key))
                {
                    // First update time key was last used ...
                    Tuple<VType, KType, long> previousEntry = Cache[key];
                    // A hit only refreshes the timestamp; the stored value is reused, not
                    // recreated.
                    Cache[key] = new Tuple<VType, KType, long>(previousEntry.Item1, key, GetTimestamp());
                    // ... then return query result that was cached before.
                    fromCache = true;
                    return Cache[key].Item1;
                }

                // No query result for this query found in cache --> Create query result and store it in the cache
                VType queryResult = createFunc();
                // The new entry is added before cleansing, so with a maximum of 1 the previous
                // entry is evicted, never the new one.
                Cache[key] = new Tuple<VType, KType, long>(queryResult, key, GetTimestamp());
                CleanseCache();
                fromCache = false;
                return queryResult;
            }
        }
    }
}
