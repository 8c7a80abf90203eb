/*
 * Map view model for a videowall screen layout grid object, with a fixed scale and with lasso and
 * eye options turned off. In config mode, dragging a tree node whose entity is a camera, or a
 * subtype of camera, over the map shows a move effect. Dropping such a node adds a map element at
 * the drop point, given as percentages of the map's width and height. In live mode drags show no
 * effect and drops do nothing.
 */
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Map;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls.VideowallMap
{
    public class VideowallScreenLayoutGridObjectViewModel : MapViewModel
    {
        public VideowallScreenLayoutGridObjectViewModel(VideowallScreenLayoutGridObject gridObject, bool isConfigMode) 
            : base(gridObject, isConfigMode, null)
        {
            LassoModeEnabled = false;
            LassoModeAvailable = false;
            EyeOptionsAvailable = false;
        }

        public override double ScaleX
        {
            get
            {
                 return 1;
            }
        }

        public override double ScreenScaleFactor
        {
            get
            {
                return 5;
            }
        }

        public override void DragOver(DropInfo dropInfo)
        {
            if (!IsConfigMode)
            {
                DragOverLiveMode(dropInfo);
                return;
            }

            if (dropInfo.DragInfo == null)
            {
                return;
            }

            DragInfo dragInfo = dropInfo.DragInfo;
            if (!(dragInfo.SourceItem is ExtendedEntityTreeNodeViewModel))
            {
                return;
            }

            ExtendedEntityTreeNodeViewModel sourceItem = (ExtendedEntityTreeNodeViewModel)dragInfo.SourceItem;
            // Only camera entities set Move; for any other entity, Effects is left as it was.
            if(GetEntityAgent().GetLightweightEntity(sourceItem.ID).IsEqualOrSubtypeOf(EntityType.CAMERA))
            {
                dropInfo.Effects = System.Windows.DragDropEffects.Move;
            }

            
        }

        private void DragOverLiveMode(DropInfo dropInfo)
        {
            // Live mode rejects every drag, which matches Drop ignoring all drops outside config
            // mode.
            dropInfo.Effects = System.Windows.DragDropEffects.None;
        }

        public override void Drop(DropInfo dropInfo)
        {
            if(!IsConfigMode)
            {
                return;
            }

            if (dropInfo.DragInfo == null)
            {
                return;
            }

            DragInfo dragInfo = dropInfo.DragInfo;
            if (!(dragInfo.SourceItem is ExtendedEntityTreeNodeViewModel))
            {
                return;
            }

            ExtendedEntityTreeNodeViewModel sourceItem = (ExtendedEntityTreeNodeViewModel)dragInfo.SourceItem;
            LightweightEntity le = GetEntityAgent().GetLightweightEntity(sourceItem.ID);
            if(!le.IsEqualOrSubtypeOf(EntityType.CAMERA))
            {
                return;
            }

            double xPos = (float)dropInfo.DropPosition.X;
            double yPos = (float)dropInfo.DropPosition.Y;

            // The position is stored as a percent of the map size, so a drop at X 200 on a map 400
            // wide gives 50; the other arguments are fixed values.
            var newMapElement = new MapElement(le.ID, (float)(xPos * 100 / Width),
                (float)(yPos * 100 / Height), 5, 0, 0, 90, true, MapElement.DEFAULT_FIELDOFVIEW_COLOR, 0, 10, true, true,50);
                
            MapGridObject.AddLayoutObject(newMapElement);
        }
    }
}
