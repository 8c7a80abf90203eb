#region USING

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using DirectShowLib;
using SolneDor.Base;

#endregion

namespace SolneDor.Media
{
    /// <summary>
    /// Process-wide pool of EVR cache entries; returned entries are reused before new ones are
    /// created.
    /// </summary>
    public class EVRFactory : IDisposable
    {

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns>The one and only instance of the enumerator.</returns>
        public static EVRFactory GetInstance()
        {
            lock (_factoryLock)
            {
                if (_instance == null)
                    _instance = new EVRFactory();
            }

            return _instance;
        }
        /// <summary>
        /// The element list lock object
        /// </summary>
        private object _elementListLock = new object();
        
        /// <summary>
        /// The list element
        /// </summary>
        private Queue<EVRCacheEntry> _listElements = new Queue<EVRCacheEntry>();
        /// <summary>
        /// The Logger
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        
        private static EVRFactory _instance = null;
        private static object _factoryLock = new object();

        private EVRFactory()
        {
        }
        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <returns>An item from the dict.</returns>
        public EVRCacheEntry GetItem()
        {
            lock (_elementListLock)
            {
                if(_listElements.Count>0)
                {
                    return _listElements.Dequeue();
                }
            }

            // Created outside the lock because Create blocks on the entry's worker thread; null is
            // returned when creation fails.
            EVRCacheEntry result = new EVRCacheEntry();
            if(!result.Create())
            {
                Log.Info("GetItem", "Can't get Item");
                result.Dispose();
                return null;
            }
            return result;
        }
        /// <summary>
        /// Puts the back item.
        /// </summary>
        /// <param name="item">Reuse an item.</param>
        public void PutBackItem(EVRCacheEntry item)
        {
            lock (_elementListLock)
            {
                // Entries are queued as they are, so the caller is responsible for the state of a
                // returned entry.
                _listElements.Enqueue(item);
            }
        }
        public void Dispose()
        {
            // Walks the queue without taking the list lock and does not empty it, so entries
            // remain queued after disposal.
            foreach (EVRCacheEntry cacheEntry in this._listElements)
            {
                cacheEntry.Dispose();
            }
        }
    }
}
