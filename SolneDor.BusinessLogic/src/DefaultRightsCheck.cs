/*
 * Implements IRightsCheck by forwarding both checks, with arguments unchanged, to the static
 * RightsCheck class and returning its answer.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	public class DefaultRightsCheck : IRightsCheck
	{
		public bool EntityRightCombinationValid(EntityType entityType, RightType rightType)
    {
      return RightsCheck.EntityRightCombinationValid(entityType, rightType);
		}

		public bool CurrentUserHasRight(System.Guid installationID, long entityID, RightType rightType)
		{
			return RightsCheck.CurrentUserHasRight(installationID, entityID, rightType);
		}
	}
}
