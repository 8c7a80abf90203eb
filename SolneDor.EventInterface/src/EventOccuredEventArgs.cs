using System;

namespace SolneDor.EventInterface
{
	/// <summary>
	/// Describes an event that occurred on an item
	/// </summary>
	public class EventOccuredEventArgs : EventArgs
	{
		/// <summary>
		/// Id of the item this event applies to.
		/// </summary>
		public int ItemId { get; set; }
		/// <summary>
		/// Id of the event type, as defined in <see cref="SeiPlugin.GetEventTypeInfos"></see>
		/// </summary>
		public int EventId { get; set; }
		/// <summary>
		/// When did this really happen.
		/// </summary>
		public DateTime Time { get; set; }
		/// <summary>
		/// Additional textual information about this event.
		/// </summary>
		public string Description { get; set; }
	}
}
