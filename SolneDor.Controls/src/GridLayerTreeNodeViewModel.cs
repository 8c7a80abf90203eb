/*
 * Decides which entities appear in a grid layer tree: cameras, sensors, grid layers, layouts and
 * their subtypes, plus entities of exactly the Parallel type. An entity is hidden when it is the
 * requesting node's own entity and has a multi-layout above it. Child nodes are created with this
 * same type, so the rule applies throughout the tree.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls
{
    public class GridLayerTreeNodeViewModel : ExtendedEntityTreeNodeViewModel
    {
        public GridLayerTreeNodeViewModel()
            : base()
        {
        }

        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new GridLayerTreeNodeViewModel();
        }

        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            // A null entity counts as visible.
            if (entity == null)
            {
                return true;
            }

            // Only the requester's own entity is checked against its ancestors, and the walk
            // starts with the requester itself while skipping nodes that have no EntityModel. A
            // MultiLayout, or a subtype of it, anywhere up the chain hides the entity; otherwise
            // the type checks below still decide.
            if (requester.InstallationID == entity.InstallationID && requester.ID == entity.ID)
            {
                var parent = requester;
                while (parent != null)
                {
                    if (parent.EntityModel == null)
                    {
                        parent = parent.Parent;

                        continue;
                    }

                    if (parent.EntityModel.IsEqualOrSubtypeOf(EntityType.MultiLayout))
                    {
                        return false;
                    }

                    parent = parent.Parent;
                }
            }

            //Parallels are always visible
            if (entity.Type.Equals(EntityType.Parallel))
            {
                return true;
            }

            //Cameras and Sensors are always visible
            if (entity.IsEqualOrSubtypeOf(EntityType.Camera)
                || entity.IsEqualOrSubtypeOf(EntityType.Sensor))
            {
                return true;
            }

            //Grid layers are always visible
            if (entity.IsEqualOrSubtypeOf(EntityType.GridLayer))
            {
                return true;
            }

            //Layouts are always visible
            if (entity.IsEqualOrSubtypeOf(EntityType.Layout))
            {
                return true;
            }

            // Parallel is compared by exact type, while the other four kinds also accept subtypes;
            // every other entity is hidden.
            return false;
        }
    }
}
