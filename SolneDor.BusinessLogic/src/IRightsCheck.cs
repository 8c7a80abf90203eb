/*
 * Declares checks that a right fits an entity type and that the current user holds it on an
 * entity.
 */
using System;
using SolneDor.Base;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public interface IRightsCheck
    {
        bool EntityRightCombinationValid(EntityType entityType, RightType rightType);
        bool CurrentUserHasRight(Guid installationID, long entityID, RightType rightType);
    }
}
