using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.PTZ
{
    /// <summary>
    /// factory to retrieve a PTZ manager instance
    /// </summary>
    public class PTZManagerFactory
	{
		#region Members

		/// <summary>
		/// global single instance of PTZ manager
		/// </summary>
		private static IPTZManager Instance;

		/// <summary>
		/// a lock object for the singleton pattern
		/// </summary>
		static private object InstanceLock = new object();

		#endregion
		#region General methods

		/// <summary>
		/// Makes sure that there is only one instance of thePTZManager in the application. This method will return this instance troughout the system.
		/// </summary>
		/// <returns>The instance of the PTZ manager.</returns>
		static public IPTZManager GetInstance()
		{
			// we must ensure that no other thread can enter this context for security purpose, otehrwise multiple instances
			// of the manager are created
			lock (InstanceLock)
			{
				// create instance if not created already
				if (Instance == null)
				{
					// Init runs inside the lock, so no other thread can get the instance before it
					// is initialised.
					Instance = new PTZManagerImpl();
					((PTZManagerImpl)Instance).Init();
				}
			}
			
			// Once created, the shared instance is never replaced.
			return Instance;
		}

        /// <summary>
        /// returns a new instance
        /// </summary>
        /// <returns></returns>
        static public IPTZManager GetNewInstance()
        {
            // This bypasses the shared instance. Each call returns a separate, freshly initialised
            // manager.
            var newInstance = new PTZManagerImpl();
            newInstance.Init();
            return newInstance;
        }

		#endregion

	}
}
