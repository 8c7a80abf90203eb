/*
 * Reports an entity as visible when it equals or derives from any type in a list given at
 * construction.
 */
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.Map
{
    public class EntityVisibilityCheckByType : IEntityVisibilityCheck
    {
        private readonly IEnumerable<EntityType> _visibleTypes;

        public EntityVisibilityCheckByType(IEnumerable<EntityType> visibleTypes)
        {
            _visibleTypes = visibleTypes;
        }

        public bool IsVisible(ILightweightEntity entity)
        {
            // The list is enumerated anew on each call, and an empty list makes every entity
            // invisible.
            foreach (var visibleType in _visibleTypes)
            {
                if (entity.IsEqualOrSubtypeOf(visibleType))
                    return true;
            }

            return false;
        }
    }
}
