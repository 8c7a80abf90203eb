using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.LPR
{
    internal class LprHelper
    {
        /// <summary>
        /// Returns true when there are no groups, or when any group grants live or archive rights.
        /// </summary>
        internal bool HasAnyLprRights(IEntityRepository repository)
        {
            const EntityType ENTITY_TYPE = EntityType.ET_GROUP;
            var groups = repository.GetLightweightEntitiesByType(ENTITY_TYPE);
            // if there are no groups, thus no child entities for it, the user is not able to see anything, so let him enter...
            if (groups.Count > 0)
            {
                foreach (var group in groups)
                {
                    if (group.CurrentUserHasRight(RightType.RT_SHOW_LIVE) || group.CurrentUserHasRight(RightType.RT_SHOW_ARCHIVE))
                    {
                        return true;
                    }
                }
            }
            else
            {
                return true;
            }

            return false;
        }
    }
}
