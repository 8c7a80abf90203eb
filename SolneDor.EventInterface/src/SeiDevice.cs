using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.EventInterface
{
	/// <summary>
	/// Abstract base class for all virtual devices. Instances are created by a <see cref="SeiPlugin"/>.
	/// </summary>
	public abstract class SeiDevice : IDisposable
	{
		/// <summary>
		/// Initializes the <see cref="SeiDevice"></see> with required and optional parameters.
		/// </summary>
		/// <param name="requiredParameters">All parameters the user of this device has to supply, as specified in <see cref="SeiPlugin.GetRequiredParameters"></see>. <remarks>If one of the required parameters is empty, an <see cref="ArgumentException"></see> is thrown. </remarks> </param>
		/// <param name="optionalParameters">All parameters the user of this device had given as optional paramters, <remarks>e.g. an alternative file path</remarks>.</param>
		public virtual void Init(IEnumerable<SeiParameter> requiredParameters, IEnumerable<SeiParameter> optionalParameters)
		{
			// Only the required list is checked; optional parameters are never read here, so a
			// null optionalParameters passes through to overrides unchanged.
			if (requiredParameters == null)
				throw new ArgumentNullException("requiredParameters");
			// Materialized once so a lazy or one-shot sequence is not enumerated again by later
			// checks or by overrides that reuse it.
			var reqParam = requiredParameters.ToList();

			// Null, empty and whitespace-only values all count as empty; every offending name is
			// collected so a single exception lists them all, joined by commas, e.g. "Required
			// parameters are empty: user,host".
			var emptyParameter = reqParam.Where(p => String.IsNullOrWhiteSpace(p.Value)).Select(p => p.Name).ToList();
			if (emptyParameter.Count > 0)
				throw new ArgumentException("Required parameters are empty: " + String.Join(",", emptyParameter));
		}

		/// <summary>
		/// Disposes all resources held by the <see cref="SeiDevice"/>. This is a good place to close open network connections and release references.
		/// </summary>
		public virtual void Dispose()
		{
		}


		/// <summary>
		/// The (configured) top level items of you virtual device.
		/// </summary>
		/// <returns>A collection of the root items, not <see langword="null"/></returns>
		public virtual IEnumerable<SeiItem> GetItems()
		{
			// Returns a fresh empty list rather than null, matching the documented "not null"
			// contract that overrides should keep.
			return new List<SeiItem>();
		}

		/// <summary>
		/// Notifies the subscriber of <see cref="StateChangedCallback"></see>
		/// </summary>
		/// <param name="stateChanged"></param>
		protected void RaiseStateChanged(StateChangedEventArgs stateChanged)
		{
			// With no subscriber set, raised state changes are dropped silently.
			if (StateChangedCallback != null)
			{
				// Invoked synchronously on the caller's thread, so a slow or throwing callback
				// blocks or propagates into the device code that raised it.
				StateChangedCallback(this, stateChanged);
			}
		}

		/// <summary>
		/// Notifies the subscriber of <see cref="EventOccuredCallback"></see>
		/// </summary>
		/// <param name="eventOccured"></param>
		protected void RaiseEventOccured(EventOccuredEventArgs eventOccured)
		{
			// Same rule as state changes: no subscriber means the event is dropped, otherwise the
			// callback runs synchronously.
			if (EventOccuredCallback != null)
				EventOccuredCallback(this, eventOccured);
		}

		/// <summary>
		/// Triggers an action on the given item.
		/// </summary>
		/// <param name="itemId"></param>
		/// <param name="actionTypeId"></param>
		public virtual void ExecuteAction(int itemId, int actionTypeId)
		{
		}

		/// <summary>
		/// Returns the current state of the given item.
		/// </summary>
		public virtual int GetItemState(int itemId)
		{
			// Default reports 0 for every item id, known or not.
			return 0;
		}

		/// <summary>
		/// Returns an empty list rather than null for any item id unless overridden.
		/// </summary>
		public virtual IEnumerable<int> GetItemStates(int itemId)
		{
			return new List<int>();
		}

		/// <summary>
		/// Called when the state of an item changes. Use RaiseStateChanged to invoke it.
		/// </summary>
		public Action<object, StateChangedEventArgs> StateChangedCallback { get; set; }

		/// <summary>
		/// Called when an event occurs on an item. Use RaiseEventOccured to invoke it.
		/// </summary>
		public Action<object, EventOccuredEventArgs> EventOccuredCallback { get; set; }
	}
}
