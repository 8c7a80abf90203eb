using System.Collections.Generic;

namespace SolneDor.EventInterface
{
	/// <summary>
	/// Represents a group of states of a <see cref="SeiItem"></see>.
	/// </summary>
	public class SeiStateGroupInfo
	{
		/// <summary>
		/// Creates a new state group.
		/// </summary>
		public SeiStateGroupInfo(int id, string name, bool isDefaultGroup, IEnumerable<int> states)
		{
			// States is kept as the caller's sequence without copying; nothing here checks that
			// only one group is marked default.
			Id = id;
			Name = name;
			States = states;
			IsDefaultGroup = isDefaultGroup;
		}

		/// <summary>Id of the state group</summary>
		public int Id { get; }

		/// <summary>
		/// Human readable name of the state group
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Indicates the default group
		/// </summary>
		public bool IsDefaultGroup { get; }

		/// <summary>
		/// Contains state Id of all states which belong to this group
		/// </summary>
		public IEnumerable<int> States { get; }
	}
}
