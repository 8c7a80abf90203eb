using System.Collections.Generic;
using System.Linq;

namespace SolneDor.EventInterface
{
	/// <summary>
	/// Represents an item in your automation systems. Those item are devices, e.g. doors, boom barriers or
	/// sub-items of other devices, e.g, parking places.
	/// The <see cref="TypeId"/> should match one of the plugin's <see cref="SeiPlugin.GetItemTypeInfos"/> entries.
	/// </summary>
	public abstract class SeiItem
	{
		/// <summary>
		/// Gets all direct child items.
		/// </summary>
		/// <example>A parking garage has floors as child-items, each floor has n parking places as children items.
		/// </example>
		public IEnumerable<SeiItem> ChildItems { get; protected set; }

		/// <summary>
		/// Use the TypeId to indicate what kind of item this is.
		/// </summary>
		public int TypeId { get; }

		/// <summary>
		/// Id of this item.
		/// </summary>
		public int Id { get; }

		/// <summary>Human-readable name.</summary>
		public string Name { get; }

		/// <summary>
		/// ChildItems starts as an empty list, so it is non-null until a subclass assigns it
		/// through the protected setter.
		/// </summary>
		protected SeiItem(int id, string name, int typeId)
		{
			Id = id;
			Name = name;
			TypeId = typeId;
			ChildItems = new List<SeiItem>();
		}

		/// <summary>
		/// Count() walks the whole ChildItems sequence on each call and throws if a subclass has
		/// set ChildItems to null.
		/// </summary>
		public override string ToString()
			=> $"{nameof(SeiItem)} {Name}, Id={Id}, Type={TypeId}, {ChildItems.Count()} children";
	}
}
