using System.Runtime.CompilerServices;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Manages a set of GridObjects
    /// </summary>
    public interface GridObjectManager 
	{
		/// <summary>
		/// Registers a gridObject in the manager (only need when you use the oneclick)
		/// </summary>
		/// <param name="gridObject">the new gridObject</param>
		void Register(ArchiveGridObject gridObject);

		/// <summary>
		/// Registers a gridObject as selected in the manager (only need when you use the oneclick)
		/// </summary>
		/// <param name="gridObject">the new selected gridObject</param>
		void RegisterSelected(ArchiveGridObject gridObject);

		/// <summary>
		/// Deregisters a gridObject (only need when you use the oneclick)
		/// </summary>
		/// <param name="gridObject">the gridObject to deregister</param>
		void Deregister(ArchiveGridObject gridObject);

		/// <summary>
		/// Deregisters a gridObject (only need when you use the oneclick)
		/// </summary>
		/// <param name="gridObject">the gridObject to deregister</param>
		void DeregisterSelected(ArchiveGridObject gridObject);

		/// <summary>
		/// position of gridObject has changed
		/// </summary>
		/// <param name="gridObject"></param>
		void PositionChanged(ArchiveGridObject gridObject);

		/// <summary>
		/// Dispose manager and all registred gridObjects
		/// </summary>
		void Dispose();

		/// <summary>
		/// The current selected object
		/// </summary>
		ArchiveGridObject IsSelected {get;}

        /// <summary>
        /// gets the current archive time of all registered grid objects
        /// </summary>
        long CurrentArchiveTime { get; set; }

        /// <summary>
        /// update the current time and time range covered by the archive time slider.
        /// Called from outside when beginning or end of archive have been received or manually.
        /// </summary>
        void UpdateTimeRange();
    }
}
