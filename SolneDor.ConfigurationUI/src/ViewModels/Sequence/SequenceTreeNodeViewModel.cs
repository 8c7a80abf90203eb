/*
 * Decides which entities appear as nodes in the sequence tree. Null entities, the listed
 * connection point kinds, directories and video source groups are shown, while sequences and all
 * other types are hidden. CreateNewTreeNodeViewModel returns this same type, so nodes created
 * through it apply the same filter.
 */
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.ConfigurationUI.ViewModels.Sequence
{
    public class SequenceTreeNodeViewModel : Controls.ExtendedEntityTreeNodeViewModel
    {
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new SequenceTreeNodeViewModel();
        }

        /// <summary>
        /// Checks run top to bottom and the first match returns. An entity that is, or derives
        /// from, several listed types therefore gets the result of the earliest matching check.
        /// </summary>
        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            // A null entity counts as visible.
            if (entity == null)
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.ENTITY_TYPE_CONNECTIONPOINT_SERVERINSTALLATION))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.ENTITY_TYPE_CONNECTIONPOINT_LOCATION))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.ENTITY_TYPE_CONNECTIONPOINT_SERVER))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.ENTITY_TYPE_CONNECTIONPOINT_SERVERSERVICE))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.ENTITY_TYPE_CONNECTIONPOINT_HOST))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.ENTITY_TYPE_CONNECTIONPOINT_IP))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.ENTITY_TYPE_CONNECTIONPOINT_COM))
            {
                return true;
            }

            // Sequences are the one listed type that is hidden.
            if (entity.IsEqualOrSubtypeOf(EntityType.ENTITY_TYPE_SEQUENCE))
            {
                return false;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.ENTITY_TYPE_DIRECTORY))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.ENTITY_TYPE_VIDEOSOURCEGROUP))
            {
                return true;
            }



            return false;
        }

    }
}
