/*
 * Keeps one process-wide pool of VMR9WindowlessCacheEntry objects for reuse. GetItem hands out a
 * pooled entry or creates a new one, and callers return entries with PutBackItem. Dispose releases
 * the entries that are still pooled.
 */
using System.Collections.Generic;

namespace SolneDor.Media.DirectShowRenderer
{
    public class VMR9WindowlessFactory : System.IDisposable
    {
        /// <summary>
        /// The singleton is created lazily, and GetInstance takes FactoryLock so that concurrent
        /// first calls create only one instance.
        /// </summary>
        private static VMR9WindowlessFactory Instance = null;
        private static object FactoryLock = new object();

        public static VMR9WindowlessFactory GetInstance()
        {
            lock (FactoryLock)
            {
                if (Instance == null)
                {
                    Instance = new VMR9WindowlessFactory();
                }
            }
            return Instance;
        }

        private object _elementListLock = new object();
        private Queue<VMR9WindowlessCacheEntry> _listElements = new Queue<VMR9WindowlessCacheEntry>();

        private VMR9WindowlessFactory()
        {
        }

        public VMR9WindowlessCacheEntry GetItem()
        {
            lock (_elementListLock)
            {
                if (_listElements.Count > 0)
                {
                    return _listElements.Dequeue();
                }
            }
            // Creation runs outside the lock, so a slow Create does not hold up other threads. If
            // Create fails, the partly built entry is disposed and null is returned.
            VMR9WindowlessCacheEntry newCacheItem = new VMR9WindowlessCacheEntry();
            if (!newCacheItem.Create())
            {
                newCacheItem.Dispose();
                return null;
            }
            return newCacheItem;
        }

        public void PutBackItem(VMR9WindowlessCacheEntry item)
        {
            lock (_elementListLock)
            {
                // Returned entries are handed out again by later GetItem calls in first-in,
                // first-out order.
                _listElements.Enqueue(item);
            }
        }

        public void Dispose()
        {
            // Only entries currently in the queue are disposed, and entries still held by callers
            // are not touched.
            foreach (VMR9WindowlessCacheEntry item in _listElements)
            {
                item.Dispose();
            }
        }
    }
}
