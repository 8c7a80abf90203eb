using System.Collections;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
	/// <summary>
	/// Comparer for comparing Buttons.
	/// The <see cref="Button.Name"/>, <see cref="Button.SortKey"/> and <see cref="Button.InstallationID"/> properties will be used for comparison.
	/// </summary>
	public class ButtonComparer : IComparer, IComparer<HeavyweightEntity>
	{
		/// <summary>
		/// Compares two objects and returns a value indicating whether one is lower than, equal to, or higher than the other.
		/// </summary>
		/// <param name="o1">The first object to compare. The other parameter is not taken into account.</param>
		/// <param name="o2">The second object. All that is done is checked that its actually a <see cref="Button"/>.</param>
		/// <returns>
		/// Value Condition Less than zero<paramref name="o1"/> is less than <paramref name="o2"/>. Zero<paramref name="o1"/> equals <paramref name="o2"/>. Greater than zero<paramref name="o1"/> is greater than <paramref name="o2"/>.
		/// </returns>
		public int Compare(object o1, object o2)
		{
			Button b1;
			Button b2;
			b1 = o1 as Button;
			// Anything that is not a Button, null included, compares equal to every other object.
			if (b1 == null)
				return 0;

			b2 = o2 as Button;
			if (b2 == null)
				return 0;

			// b1 and b2 are typed Button, so this call binds to the Button overload. Passing o1
			// and o2 directly would recurse into this method.
			return Compare(b1, b2);
		}

		/// <summary>
		/// Compares two objects and returns a value indicating whether one is lower than, equal to, or higher than the other.
		/// </summary>
		/// <param name="entity1">The first object to compare. The other parameter is not taken into account.</param>
		/// <param name="entity2">The second object. All that is done is checked that its actually a <see cref="Button"/>.</param>
		/// <returns>
		/// Value Condition Less than zero<paramref name="entity1"/> is less than <paramref name="entity2"/>. Zero<paramref name="entity1"/> equals <paramref name="entity2"/>. Greater than zero<paramref name="entity1"/> is greater than <paramref name="entity2"/>.
		/// </returns>
		public int Compare(HeavyweightEntity entity1, HeavyweightEntity entity2)
		{
			Button b1;
			Button b2;
			b1 = entity1 as Button;
			if (b1 == null)
				return 0;

			b2 = entity2 as Button;
			if (b2 == null)
				return 0;

			// As above, this binds to the Button overload rather than recursing.
			return Compare(b1, b2);
		}

		/// <summary>
		/// Compares two objects and returns a value indicating whether one is lower than, equal to, or higher than the other.
		/// </summary>
		/// <param name="b1">The first object to compare. The other parameter is not taken into account.</param>
		/// <param name="b2">The second object to compare</param>
		/// <returns>
		/// Value Condition Less than zero<paramref name="b1"/> is less than <paramref name="b2"/>. Zero<paramref name="b1"/> equals <paramref name="b2"/>. Greater than zero<paramref name="b1"/> is greater than <paramref name="b2"/>.
		/// </returns>
		public int Compare(Button b1, Button b2)
		{
		    // Buttons from different installations are ordered by the installation names from
		    // configuration. SortKey and Name only order buttons within one installation. If both
		    // names compare equal, the result is 0.
		    if (b1.InstallationID != b2.InstallationID)
		    {
		        InstallationSettings is1 = ConfigurationManager.Conf.GetInstallationSettings(b1.InstallationID);
		        InstallationSettings is2 = ConfigurationManager.Conf.GetInstallationSettings(b2.InstallationID);

		        return NatCompare.Compare(is1.Name, is2.Name);
		    }
		    
		    // The result here is always exactly 1 or -1.
		    if (b1.SortKey != b2.SortKey)
		    {
		        if (b1.SortKey > b2.SortKey) return 1;

		        return -1;
		    }

            // Name is the last tie-break, used once installation and SortKey match.
            return NatCompare.Compare(b1.Name, b2.Name);
        }
	}
}
