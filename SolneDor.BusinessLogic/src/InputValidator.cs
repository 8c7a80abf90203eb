/*
 * Checks whether an input entity shows its expected status. Missing, disabled, error-status and
 * non-input entities all pass; for an input, the inherited status must equal the valid state for
 * its type.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic;

public class InputValidator
{
	internal bool IsValid(ILightweightEntity? entity, IEventInterfaceValidInputState eventInterfaceValidInputState)
	{
		if (entity == null)
			return true;
		if (!entity.InheritedEnabled)
			return true;
		if (SolneDor.Base.IntExtensions.IsStatusError(entity.InheritedStatus))
			return true;
		if (!IsInput(entity.Type))
			return true;
		// Example: a DALInputBinary with inherited status 1 expects 0, so it is invalid; an
		// InputMotionSolneDor with status 1 is valid.
		return entity.InheritedStatus == GetStateOfInputThatIsConsideredValid(entity, eventInterfaceValidInputState);
	}

	private static bool IsInput(EntityType type)
	{
		return type is EntityType.DALInputExtern or EntityType.DALInputIntern or EntityType.DALInputBinary
			or EntityType.InputMotionSolneDor or EntityType.InputBinaryExtern or EntityType.MeasurementPoint
			or EntityType.EventInterfaceGroup;
	}

	/// <summary>
	/// The entity must not be null. A type outside the switch yields -1, and event interface groups
	/// take their valid state from the supplied provider.
	/// </summary>
	public int GetStateOfInputThatIsConsideredValid(ILightweightEntity? entity, IEventInterfaceValidInputState eventInterfaceValidInputState)
	{
		int result = -1;
		switch (entity!.Type)
		{
		case EntityType.DALInputExtern:
		case EntityType.DALInputIntern:
		case EntityType.DALInputBinary:
			result = 0;
			break;
		case EntityType.InputMotionSolneDor:
		case EntityType.InputBinaryExtern:
		case EntityType.MeasurementPoint:
			result = 1;
			break;
		case EntityType.EventInterfaceGroup:
			result = eventInterfaceValidInputState.GetValidStateForEventInterfaceGroup(entity);
			break;
		}
		return result;
	}
}
