/*
 * Filters an entity tree down to patrol-related entities: a node of this type shows an entity only
 * when the entity is null or is equal to, or a subtype of, one of the listed patrol, PTZ, preset,
 * file item and camera entity types.
 */
using SolneDor.Base;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.BusinessLogic;

namespace SolneDor.ConfigurationUI.ViewModels.Patrol
{
    public class PatrolTreeNodeViewModel : SolneDor.Controls.ExtendedEntityTreeNodeViewModel
    {
        public PatrolTreeNodeViewModel()
        {
        }

        /// <summary>
        /// instantiates new EntityTreeNodeViewModel
        /// </summary>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            // Returns this same node type, so any node built through this override applies the
            // same CheckVisibility filter.
            return new PatrolTreeNodeViewModel();
        }

        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            // A null entity counts as visible rather than being filtered out.
            if (entity == null)
                return true;

            // Each check returns early on a match, so their order does not change the result; an
            // entity matching none of them reaches the final false.
            if (entity.IsEqualOrSubtypeOf(EntityType.PtzPatrol))
                return true;

            if (entity.IsEqualOrSubtypeOf(EntityType.PtzPatrolGroup))
                return true;

            if (entity.IsEqualOrSubtypeOf(EntityType.PtzPatrolControlPoint))
                return true;

            if (entity.IsEqualOrSubtypeOf(EntityType.PtzControlPoint))
                return true;

            if (entity.IsEqualOrSubtypeOf(EntityType.PtzControlPointGroup))
                return true;

            if (entity.IsEqualOrSubtypeOf(EntityType.PtzOperation))
                return true;

            if (entity.IsEqualOrSubtypeOf(EntityType.CameraPresetPosition))
                return true;

            if (entity.IsEqualOrSubtypeOf(EntityType.CameraPresetPositionGroup))
                return true;

            if (entity.IsEqualOrSubtypeOf(EntityType.FileCameraTkpFileItem))
                return true;

            if (entity.IsEqualOrSubtypeOf(EntityType.CameraPtz))
                return true;

            if (entity.IsEqualOrSubtypeOf(EntityType.CameraPtzLocation))
                return true;

            return false;
        }
    }
}
