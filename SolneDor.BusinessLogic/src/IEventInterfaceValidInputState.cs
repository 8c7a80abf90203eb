/*
 * Returns, as an int, the valid input state for an event interface group entity.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
	public interface IEventInterfaceValidInputState
	{
		int GetValidStateForEventInterfaceGroup(ILightweightEntity entity);
	}
}
