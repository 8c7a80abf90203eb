namespace SolneDor.EventInterface
{
	/// <summary>
	/// Describes a type by id and name, e.g. a state, event or action type.
	/// </summary>
	public class SeiTypeInfo
	{
		/// <summary>
		/// Creates a new type description
		/// </summary>
		public SeiTypeInfo(int id, string name)
		{
			// No validation: ids need not be unique and the name may be null.
			Id = id;
			Name = name;
		}

		/// <summary>Id of the type</summary>
		public int Id { get; }
		/// <summary>
		/// Human readable name of the type
		/// </summary>
		public string Name { get; }
	}
}
