/*
 * Keeps one process-wide pool of VMR9 cache entries. GetItem hands out a pooled entry if one is
 * queued, or else creates a new one and runs its Create. PutBackItem queues an entry again so the
 * next caller can reuse it.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.Media
{
    public class VMR9WindowlessFactory : IDisposable
    {
        private static VMR9WindowlessFactory Instance = null;
        private static object FactoryLock = new object();
        private object _elementListLock = new object();
        private Queue<VMR9WindowlessCacheEntry> _listElements = new Queue<VMR9WindowlessCacheEntry>();


        private VMR9WindowlessFactory()
        {
        }


        /// <summary>
        /// The lock ensures that only one instance is ever created.
        /// </summary>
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

        /// <summary>
        /// Only the queue access is locked; building a new entry happens outside the lock. If
        /// Create fails, the entry is disposed and null is returned.
        /// </summary>
        public VMR9WindowlessCacheEntry GetItem()
        {
            lock (_elementListLock)
            {
                if (_listElements.Count > 0)
                {
                    return _listElements.Dequeue();
                }
            }
            var vmr9Item = new VMR9WindowlessCacheEntry();
            if (!vmr9Item.Create())
            {
                vmr9Item.Dispose();
                return null;
            }
            return vmr9Item;
        }

        /// <summary>
        /// Queues the entry as it is, without resetting it. The renderer disables an entry before
        /// returning it.
        /// </summary>
        public void PutBackItem(VMR9WindowlessCacheEntry item)
        {
            lock (_elementListLock)
            {
                _listElements.Enqueue(item);
            }
        }

        public void Dispose()
        {
            foreach (var item in _listElements)
            {
                item.Dispose();
            }
        }
    }
}
