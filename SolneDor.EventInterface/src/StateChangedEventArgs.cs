using System;

namespace SolneDor.EventInterface
{
	/// <summary>
	/// Describes a change in the state of an item.
	/// </summary>
	public class StateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Id of the item this state change applies to.
		/// </summary>
		public int ItemId { get; set; }
		/// <summary>
		/// Id of the new state
		/// </summary>
		public int NewStateId { get; set; }
		/// <summary>
		/// When did this really happen.
		/// </summary>
		public DateTime Time { get; set; }
		/// <summary>
		/// Additional textual information about this state change.
		/// </summary>
		public string Description { get; set; }
	}
}
