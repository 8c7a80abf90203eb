/*
 * Decides whether a map tree node dragged over the GIS map is accepted and, on drop, places its
 * entity on the map through the wrapped AdvancedMapViewModel. Outside config mode, DragOver and
 * Drop only forward the event to the surrounding grid layer when that layer is a DropTarget. In
 * config mode the dragged item must be a MapTreeNodeViewModel whose entity, loaded by ID, passes
 * IsEntityVisible, and Drop checks the license first. The coordinate overload of Drop asks the
 * user whether to replace an object already on the map or reuse stored coordinates, then adds the
 * element and reports the change.
 */
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.Map.Advanced
{
    /// <summary>
    /// The drag and drop operations of the GIS map
    /// </summary>
    public class DragDrop
    {
        #region Fields

        private readonly AdvancedMapViewModel _advancedMapViewModel;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor to create a new instance of <see cref="DragDrop"/>
        /// </summary>
        public DragDrop(AdvancedMapViewModel advancedMapViewModel)
        {
            _advancedMapViewModel = advancedMapViewModel;
        }

        #endregion

        #region DragDrop Logic

        /// <summary>
        ///  Determines whether a drag operation over the current item is accepted and, when appropriate,
        /// provides visual feedback to the user about the drop target.
        /// </summary>
        /// <param name="dropInfo"></param>
        public virtual void DragOver(DropInfo dropInfo)
        {
            // Outside config mode the map itself takes no tree nodes; if the grid layer is not a
            // DropTarget, the drag is simply ignored.
            if (!_advancedMapViewModel.IsConfigMode)
            {
                (_advancedMapViewModel.SurroundingGridLayer as DropTarget)?.DragOver(dropInfo);
                return;
            }

            if (dropInfo.DragInfo == null)
            {
                return;
            }

            DragInfo dragInfo = dropInfo.DragInfo;

            if (!(dragInfo.SourceItem is MapTreeNodeViewModel))
            {
                return;
            }

            MapTreeNodeViewModel mapTreeNodeViewModel = (MapTreeNodeViewModel)dragInfo.SourceItem;
            LightweightEntity tmpEntity =
                _advancedMapViewModel.GetEntityAgent().GetLightweightEntity(mapTreeNodeViewModel.ID);
            // When the entity is not visible, Effects stays as it was, so the drag gets no Move
            // feedback.
            if (mapTreeNodeViewModel.IsEntityVisible(tmpEntity))
            {
                dropInfo.Effects = System.Windows.DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Called after a successful drop. The method is responsible for
        /// performing the drop operation.
        /// </summary>
        /// <param name="dropInfo"></param>
        public virtual void Drop(DropInfo dropInfo)
        {
            if (!_advancedMapViewModel.IsConfigMode)
            {
                (_advancedMapViewModel.SurroundingGridLayer as DropTarget)?.Drop(dropInfo);
                return;
            }

            if (dropInfo.DragInfo == null)
            {
                return;
            }

            // Count + 1 tests the map as it would be with the dropped object, e.g. 10 objects are
            // checked as 11; this runs before the source type is tested.
            if (_advancedMapViewModel.IsAdvancedMapLicenseExceeded(_advancedMapViewModel.MapObjectViewModels.Count + 1))
            {
                _advancedMapViewModel.DialogService.ShowError(null, null, new Base.Error(ErrorCode.SolneDorWindowsClientAdvancedMapLicenseExceeded));
                return;
            }

            DragInfo dragInfo = dropInfo.DragInfo;

            if (!(dragInfo.SourceItem is MapTreeNodeViewModel))
            {
                return;
            }

            MapTreeNodeViewModel mapTreeNodeViewModel = (MapTreeNodeViewModel)dragInfo.SourceItem;
            LightweightEntity tmpEntity =
                _advancedMapViewModel.GetEntityAgent().GetLightweightEntity(mapTreeNodeViewModel.ID);
            if (mapTreeNodeViewModel.IsEntityVisible(tmpEntity))
            {
                Drop(mapTreeNodeViewModel.ID, dropInfo.DropPosition.X, dropInfo.DropPosition.Y);
            }
        }

        /// <summary>
        /// Drops the specified entity id.
        /// </summary>
        /// <param name="entityId">The entity.</param>
        /// <param name="posX">The position x.</param>
        /// <param name="posY">The position y.</param>
        public virtual void Drop(long entityId, double posX, double posY)
        {
            // An object for this entity is already on the map. Any answer but Yes leaves the map
            // untouched, while Yes removes the old object and falls through to add the entity at
            // the drop position.
            if (_advancedMapViewModel.MapObjectViewModels.Any(
                mgo => mgo.MapObject.LightweightEntity.ID == entityId))
            {
                VmsDialogResult result =
                    _advancedMapViewModel.DialogService.ShowQuestion(
                        Resource1.AdvancedMap_ItemAlreadyOnMap,
                        Resource1.AdvancedMap_ItemAlreadyOnMapReplace, false);

                if (result != VmsDialogResult.Yes)
                {
                    return;
                }

                _advancedMapViewModel.RemoveMapObject(entityId);
            }
            else
            {
                // For an entity not yet on the map, an element whose ID is not -1, that is not
                // flagged as displayed and whose X and Y are numbers can be placed at its stored
                // coordinates. On No, or when a condition fails, the drop position is used below.
                MapElement mapElement = _advancedMapViewModel.GetMapElementById(entityId);
                if (mapElement.ID != -1 && mapElement.IsDisplayedOnMap == false && !double.IsNaN(mapElement.X) &&
                    !double.IsNaN(mapElement.Y))
                {
                    VmsDialogResult result =
                        _advancedMapViewModel.DialogService.ShowQuestion(
                            Resource1.AdvancedMap_ElementHasCoordinates,
                            Resource1.AdvancedMap_UseElementCoordinates, false);
                    if (result == VmsDialogResult.Yes)
                    {
                        // The flag is set before AddMapElement so the element is added already
                        // marked as displayed, and returning skips the drop position.
                        mapElement.IsDisplayedOnMap = true;
                        _advancedMapViewModel.AddMapElement(mapElement);
                        _advancedMapViewModel.OnAdvancedMapObjectViewModelModified();
                        return;
                    }
                }
            }

            // Both remaining paths, confirmed replacement and plain add, end here and notify the
            // map view model of the change.
            _advancedMapViewModel.AddMapElement(entityId, posX, posY);
            _advancedMapViewModel.OnAdvancedMapObjectViewModelModified();
        }

        #endregion
    }
}
