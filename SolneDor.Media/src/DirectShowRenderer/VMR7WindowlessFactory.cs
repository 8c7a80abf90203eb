/*
 * Keeps one process-wide pool of VMR-7 windowless entries so their filters are reused instead of
 * rebuilt. GetItem hands out a queued entry as it is, or creates and initializes a new one outside
 * the lock and returns null if that fails. PutBackItem queues an entry again, and after Dispose it
 * disposes the entry instead.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.Media.DirectShowRenderer
{
    public class VMR7WindowlessFactory : IDisposable
    {
        private static VMR7WindowlessFactory Instance = null;
        private static object FactoryLock = new object();

        private bool _disposed;

        public static VMR7WindowlessFactory GetInstance()
        {
            // Creates the single instance lazily under a lock; it is never replaced, even after
            // Dispose.
            lock (FactoryLock)
            {
                if (Instance == null)
                {
                    Instance = new VMR7WindowlessFactory();
                }
            }

            return Instance;
        }

        private object _elementListLock = new object();

        private Queue<VMR7WindowlessCacheEntry> _listElements = new Queue<VMR7WindowlessCacheEntry>();

        private VMR7WindowlessFactory()
        {
        }

        public VMR7WindowlessCacheEntry GetItem()
        {
            lock (_elementListLock)
            {
                if (_listElements.Count > 0)
                {
                    return _listElements.Dequeue();
                }
            }

            // Creation runs outside the lock, so a slow Create does not block other callers
            // returning or taking entries.
            VMR7WindowlessCacheEntry vmr7 = new VMR7WindowlessCacheEntry();
            if (!vmr7.Create())
            {
                vmr7.Dispose();
                return null;
            }
            return vmr7;
        }

        public void PutBackItem(VMR7WindowlessCacheEntry item)
        {
            lock (_elementListLock)
            {
                if (_disposed)
                {
                    item.Dispose();
                    return;
                }
                _listElements.Enqueue(item);
            }
        }

        public void Dispose()
        {
            lock (_elementListLock)
            {
                foreach (VMR7WindowlessCacheEntry item in _listElements)
                {
                    item.Dispose();
                }
                _disposed = true;
            }
        }
    }
}
