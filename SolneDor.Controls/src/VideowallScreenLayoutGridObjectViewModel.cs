/*
 * Specialises the map view model for a videowall screen layout grid. It pins scaling at 1.0, turns
 * off lasso and eye options, and hides the field-of-view radio on each added icon. Drag and drop
 * is refused in live mode. In config mode only camera entities dragged from the entity tree are
 * accepted, and each one dropped becomes a layout element placed at the drop point.
 */
using System.Windows;
using System.Windows.Controls;
using GongSolutions.Wpf.DragDrop;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;

namespace SolneDor.Controls
{
    public class VideowallScreenLayoutGridObjectViewModel : MapViewModel
    {
        public VideowallScreenLayoutGridObjectViewModel(VideowallScreenLayoutGridObject gridObject, bool isConfigMode) : base(gridObject, isConfigMode)
        {
            LassoModeEnabled = false;
            LassoModeAvailable = false;
            EyeOptionsAvailable = false;
            IconSizeMax = 500;
            IconSizeRescaleFactor = 15.0;
            SpaceBetweenLabenAndIcon = -10;
        }

        /// <summary>
        /// The getters always return 1.0 while the setters still store into the base fields, so
        /// whatever callers assign, the grid is drawn unscaled.
        /// </summary>
        public override double ScaleX { get => 1.0; set => scaleX = value; }
        public override double ScaleY { get => 1.0; set => scaleY = value; }
        public override double ScreenScaleFactor { get => 1.0; }

        public override void DragOver(DropInfo dropInfo)
        {
            if(!IsConfigMode)
            {
                DragOverLiveMode(dropInfo);
                return;
            }
            // in config mode only cameras may be dropped
            if (dropInfo.DragInfo == null) return; // the case when the user drops somehwere outside the Grid


            DragInfo sender = dropInfo.DragInfo;
            if (sender.SourceItem is ExtendedEntityTreeNodeViewModel)
            {
                ExtendedEntityTreeNodeViewModel droppedEntity = (ExtendedEntityTreeNodeViewModel)sender.SourceItem;
                // The tree node's ID is resolved to a lightweight entity so its type can be
                // checked. Drop repeats this check on its own rather than relying on this method.
                var droppedEntityType = GetEntityAgent().GetLightweightEntity(droppedEntity.ID);

                if ((droppedEntityType).IsEqualOrSubtypeOf(Base.EntityType.Camera))
                {
                    // Only a camera sets Move; any other source item leaves Effects as the
                    // DropInfo already had it.
                    dropInfo.Effects = DragDropEffects.Move;
                    return;
                }
            }
        }

        private void DragOverLiveMode(DropInfo dropInfo)
        {
            // Setting None rejects every drag while the grid is not in config mode.
            dropInfo.Effects = DragDropEffects.None;
        }
        protected override void AddMapObjectViewModel(MapObjectViewModel newMapObjectVM)
        {
            // Hidden before the base adds the view model, so icons on this grid never offer the
            // radio.
            newMapObjectVM.IconVM.FOVRadioVisible = false;

            base.AddMapObjectViewModel(newMapObjectVM);
        }

        public override void Drop(DropInfo dropInfo)
        {
            //this method should only run Configuration handling -> if not just return
            if (!IsConfigMode)
            {
                return;
            }
            if (dropInfo.DragInfo == null) return; // the case when the user drops somehwere outside the Grid
            DragInfo sender = dropInfo.DragInfo;
            if (sender.SourceItem is ExtendedEntityTreeNodeViewModel)
            {
                ExtendedEntityTreeNodeViewModel droppedEntity = (ExtendedEntityTreeNodeViewModel)sender.SourceItem;
                var droppedEntityType = GetEntityAgent().GetLightweightEntity(droppedEntity.ID);
              
                if (!droppedEntityType.IsEqualOrSubtypeOf(Base.EntityType.Camera))
                {
                    return;
                }
                double xpos = (float)dropInfo.DropPosition.X;
                double ypos = (float)dropInfo.DropPosition.Y;


                // The drop point is stored as a percentage of the grid size. For example, X=200 on
                // a 400-wide grid gives 50, so the position holds when the grid is resized. The
                // other arguments are fixed values.
                var newLayoutElem = new LayoutElement(droppedEntityType.ID,
                       (float)((xpos * 100) / Width),
                       (float)((ypos * 100) / Height),
                       5.0f,
                       0.0f,
                       0.0f,
                       90.0f,true,false
                       );
                    MapGridObject.AddLayoutObject(newLayoutElem);
              
            }
        }
    }
}
