/*
 * Declares a read-only availability flag and a check of whether one entity type equals another or
 * derives from it.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
	public interface IAvailable
	{
		bool IsAvailable { get; }
	}

	public interface IEntityTypeCheck
	{
		bool IsEqualOrSubtypeOf(EntityType superType, EntityType typeToCheck);
	}
}
