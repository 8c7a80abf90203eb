using System;
using System.Collections.Generic;

namespace SolneDor.Base
{
    /// <summary>
    /// Service-Registration, allows SolneDor and external modules to register services as singletons and
    /// resolve them via a key (alias) for the service
    /// </summary>
    public class CommonServiceRegistry
    {
        /// <summary>
        /// the singleton instance
        /// </summary>
        private static CommonServiceRegistry Instance;

        /// <summary>
        /// get the Singleton instance
        /// </summary>
        /// <returns></returns>
        public static CommonServiceRegistry GetInstance()
        {
            // Created lazily on first use; the constructor registers the default services.
            if (Instance == null)
            {
                Instance = new CommonServiceRegistry();
            }
            return Instance;
        }

        /// <summary>
        /// resolve a service from a given key (alias) (which was created by AddService), e.g. SIP
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T ResolveService<T>(String key)
        {
            object obj = null;
            // A missing key returns default(T), null for reference types; a stored service of
            // another type makes the cast throw InvalidCastException, and for a value type T a
            // missing key fails when unboxing null.
            if(GetInstance().ServiceMap.ContainsKey(key))
            {
                GetInstance().ServiceMap.TryGetValue(key, out obj);
            }
            return (T)obj;
        }

        /// <summary>
        /// resolve a service from a given interface type which should be resolved
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T ResolveService<T>()
        {
            object obj = null;
            // The key is the full type name from ToString, e.g. "System.String" for string, so
            // services added under an alias such as the defaults are not found by this overload.
            if(GetInstance().ServiceMap.ContainsKey(typeof(T).ToString()))
            {
                GetInstance().ServiceMap.TryGetValue(typeof(T).ToString(), out obj);
            }
            return (T)obj;
        }

        // the hashmap
        private Dictionary<String, Object> ServiceMap { get; set; }

        /// <summary>
        /// adds a service singleton to the registry
        /// </summary>
        /// <param name="key"></param>
        /// <param name="service"></param>
        public void AddService(String key, Object service)
        {
            // The first registration wins; adding an existing key again is ignored without error.
            if(!ServiceMap.ContainsKey(key))
            {
                ServiceMap.Add(key, service);
            }
        }

        /// <summary>
        /// adds new SolneDor default services
        /// </summary>
        private void InitServices()
        {
            AddService("RemoteTimerService", new RemoteTimerService(100));
            AddService("TimeoutService", new TimeoutService());
        }

        /// <summary>
        /// the constructor, which initializes the services
        /// </summary>
        private CommonServiceRegistry()
        {
            ServiceMap = new Dictionary<string, object>();
            InitServices();
        }
    }
}
