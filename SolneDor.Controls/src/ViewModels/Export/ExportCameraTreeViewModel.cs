/*
 * Fills the export camera tree once. Cameras the current user may see and operate are added first,
 * each keeping its logical parent id. Their ancestor groups are then added pass by pass until
 * every item's parent is in the tree or the item is a root, marked by parent id -1. Ancestor
 * entries come only from enabled groups, lists of sets and sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using Lanratra.Export.Advanced.UI.ViewModels;

namespace SolneDor.Controls.ViewModels.Export
{
    public class ExportCameraTreeViewModel : BaseCameraTreeViewModel
    {
        private readonly IEntityAgent _entityAgent;

        public ExportCameraTreeViewModel(IEntityAgent entityAgent)
        {
            _entityAgent = entityAgent ?? throw new ArgumentNullException(nameof(entityAgent));
        }

        public override void LoadCameraTree()
        {
            // The guard keeps repeated calls from adding the same items a second time.
            if (!IsCameraTreeLoaded)
            {
                // These enabled group entities are the only candidates that AddCameraPaths can add
                // as ancestor entries.
                var visibleLogicalCameraGroups = _entityAgent.GetLightweightEntitiesByType(EntityType.LOGICAL_ITEMLIST)
                    .Where(p => (p.Type == EntityType.LOGICAL_ITEMLIST || p.Type == EntityType.LIST_OF_SETS ||
                                 p.Type == EntityType.SET) && p.InheritedEnabled).ToList();

                // Camera items get true as the first argument; path items further down get it only
                // when the entity is a video source or a subtype of one.
                _entityAgent.GetLightweightEntitiesByType(EntityType.VIDEO_SOURCE)
                    .Where(IncludeInTree).ToList()
                    .ForEach(c => CameraTreeItems.Add(new CayugaCameraTreeItemViewModel(true,
                        new SolneDorCayugaVideoSourceProperties(c.Name, c.ID, _entityAgent.InstallationID,
                            ImageCacheManager.GetImageSource(_entityAgent.InstallationID, c.MediaID, 16)), c.LogicalParentID)));

                AddCameraPaths(visibleLogicalCameraGroups);

                IsCameraTreeLoaded = true;
            }
        }

        /// <summary>
        /// Each pass adds the parents that are still missing, and an added group may itself have a
        /// missing parent, so the loop repeats until a pass finds none. For example, a camera under
        /// group 10, with group 10 under group 5 and group 5 a root, takes three passes: the first
        /// adds 10, the second adds 5, the third finds nothing.
        /// </summary>
        private void AddCameraPaths(List<LightweightEntity> paths)
        {
            List<long> missingParents;
            do
            {
                missingParents = GetMissingParents();
                foreach (var id in missingParents)
                {
                    LightweightEntity lightweightEntity = paths.Find(x => x.ID == id);
                    CameraTreeItems.Add(new CayugaCameraTreeItemViewModel(lightweightEntity.IsEqualOrSubtypeOf(EntityType.VIDEO_SOURCE),
                        new SolneDorCayugaVideoSourceProperties(lightweightEntity.Name, lightweightEntity.ID,
                            _entityAgent.InstallationID,
                            ImageCacheManager.GetImageSource(_entityAgent.InstallationID, lightweightEntity.MediaID, 16)),
                        lightweightEntity.LogicalParentID));
                }
            } while (missingParents.Any());
        }

        private List<long> GetMissingParents()
        {
            var missingParents = new List<long>();
            // A snapshot is iterated while Exists searches the live list; parent id -1 counts as a
            // root, and each missing id is collected only once.
            foreach (var item in CameraTreeItems.ToList())
            {
                if (!CameraTreeItems.Exists(x => x.Id == item.ParentId) && item.ParentId != -1 &&
                    !missingParents.Contains(item.ParentId))
                    missingParents.Add(item.ParentId);
            }
            return missingParents;
        }

        /// <summary>
        /// An entity must be enabled and viewable, and must also allow either remote client control
        /// or execute.
        /// </summary>
        private bool IncludeInTree(LightweightEntity entity)
        {
            if (!entity.InheritedEnabled)
                return false;
            return entity.CurrentUserHasRight(RightType.VIEW) &&
                   (entity.CurrentUserHasRight(RightType.REMOTE_CLIENT_CONTROL) ||
                    entity.CurrentUserHasRight(RightType.EXECUTE));
        }
    }
}
