using System.Collections.Generic;

namespace SolneDor.EventInterface
{
	/// <summary>
	/// Describes an item type with the ids of its states, state groups, events and actions.
	/// </summary>
	public class SeiItemTypeInfo
	{
		/// <summary>
		/// Creates a information object about a given item type with type info about its states, actions and input events.
		/// </summary>
		public SeiItemTypeInfo(int id, string name, IEnumerable<int> stateTypeIds, IEnumerable<int> eventTypeIds, IEnumerable<int> actionTypeIds)
		{
			// The sequences are stored as given, not copied, so later changes to a mutable source
			// show through these properties.
			Id = id;
			Name = name;
			StateTypeIds = stateTypeIds;
			// This overload sets an empty array so StateGroupIds is never null when no groups are
			// given.
			StateGroupIds = new int[] { };
			EventTypeIds = eventTypeIds;
			ActionTypeIds = actionTypeIds;
		}

		/// <summary>
		/// Creates a information object about a given item type with type info about its states, state groups, actions and input events.
		/// </summary>
		public SeiItemTypeInfo(int id, string name, IEnumerable<int> stateTypeIds, IEnumerable<int> stateGroupIds, IEnumerable<int> eventTypeIds, IEnumerable<int> actionTypeIds)
		{
			// All sequences are stored as passed; a null argument stays null here, unlike the
			// shorter overload.
			Id = id;
			Name = name;
			StateTypeIds = stateTypeIds;
			StateGroupIds = stateGroupIds;
			EventTypeIds = eventTypeIds;
			ActionTypeIds = actionTypeIds;
		}

		/// <summary>
		/// Human readable name of the item type
		/// </summary>
		public string Name { get; }
		/// <summary>
		/// Id of the item type
		/// </summary>
		public int Id { get; }
		/// <summary>Collection of the state type IDs items of this type report.</summary>
		public IEnumerable<int> StateTypeIds { get; }
		/// <summary>
		/// Collection of the state group IDs items of this type report.
		/// </summary>
		public IEnumerable<int> StateGroupIds { get; }
		/// <summary>
		/// Collection of the event type IDs items of this type report.
		/// </summary>
		public IEnumerable<int> EventTypeIds { get; }
		/// <summary>
		/// Collection of the action type IDs items of this type support.
		/// </summary>
		public IEnumerable<int> ActionTypeIds { get; }
	}
}
