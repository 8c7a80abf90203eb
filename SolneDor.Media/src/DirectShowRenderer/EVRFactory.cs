/*
 * Keeps a process-wide queue of EVRCacheEntry objects for reuse. GetItem hands out a queued entry
 * or builds and creates a fresh one, PutBackItem returns an entry to the queue, and Dispose
 * disposes whatever is still queued. The queue has its own lock, separate from the lock that
 * creates the single instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.Media.DirectShowRenderer
{
    public class EVRFactory : IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(EVRFactory));

        private static EVRFactory Instance = null;
        private static object FactoryLock = new object();

        private object _elementListLock = new object();
        private Queue<EVRCacheEntry> _listElements = new Queue<EVRCacheEntry>();

        /// <summary>
        /// The lock makes concurrent first calls share one instance.
        /// </summary>
        public static EVRFactory GetInstance()
        {
            lock (FactoryLock)
            {
                if (Instance == null)
                {
                    Instance = new EVRFactory();
                }
            }

            return Instance;
        }

        private EVRFactory()
        {
        }

        /// <summary>
        /// Reused entries come out in the order they were put back. New ones are built outside the
        /// lock, so a slow Create does not block other callers. A failed Create disposes the entry
        /// and returns null.
        /// </summary>
        public EVRCacheEntry GetItem()
        {
            lock (_elementListLock)
            {
                if (_listElements.Count > 0)
                {
                    return _listElements.Dequeue();
                }
            }

            EVRCacheEntry evr = new EVRCacheEntry();
            if (!evr.Create())
            {
                Log.Info("GetItem", "Can't get Item");
                evr.Dispose();
                return null;
            }

            return evr;
        }

        /// <summary>
        /// The entry goes back exactly as it is, including its enabled state.
        /// </summary>
        public void PutBackItem(EVRCacheEntry item)
        {
            lock (_elementListLock)
            {
                _listElements.Enqueue(item);
            }
        }

        /// <summary>
        /// Only entries sitting in the queue are disposed; entries currently handed out are not
        /// tracked here.
        /// </summary>
        public void Dispose()
        {
            foreach (var element in _listElements)
            {
                element.Dispose();
            }
        }
    }
}
