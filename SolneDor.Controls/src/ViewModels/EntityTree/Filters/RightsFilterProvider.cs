/*
 * Filters entity tree items by one right type, fixed at construction: an entity passes only if the
 * current user holds that right, and most types must pass extra checks as well.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree.Filters
{
    public class RightsFilterProvider : IFilterProvider
    {
        private readonly RightType _rightType;

        public RightsFilterProvider(RightType rightType)
        {
            _rightType = rightType;
        }

        public bool IsValid(ILightweightEntity entity)
        {
            var type = (long) entity.Type;
            // These two raw type codes skip the enabled check and the camera check entirely.
            if (type == 3012 || type == 3013)
                return entity.CurrentUserHasRight(_rightType);

            if (!entity.InheritedEnabled)
                return false;

            //Right check
            return entity.IsEqualOrSubtypeOf(EntityType.Camera) && entity.CurrentUserHasRight(_rightType);
        }
    }
}
