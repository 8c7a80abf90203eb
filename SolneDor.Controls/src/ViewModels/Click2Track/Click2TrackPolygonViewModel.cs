/*
 * Polygon view model for one click-to-track region, created with a null base argument and tied to
 * its region view model. Hovering highlights it unless HideLabelWhileDrawing is set. When a map
 * tree node is dragged over it, the node's lightweight entity is looked up through its
 * installation's entity agent, and only an entity that exists and is visible allows a move.
 * Dropping such an entity binds its ID and name to the region of the drop target's view.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Map;
using SolneDor.Controls.ViewModels.Map;

namespace SolneDor.Controls.ViewModels.Click2Track
{
    public class Click2TrackPolygonViewModel : PolygonViewModel
    {
        public Click2TrackPolygonViewModel(Click2TrackRegionViewModel click2TrackRegionViewModel) : base(null)
        {
            Click2TrackRegionViewModel = click2TrackRegionViewModel;
            IsDragDropAllowed = true;
            AutomationID = "PolygonView " + Click2TrackRegionViewModel?.Click2TrackRegion?.Name;
        }

        public Click2TrackRegionViewModel Click2TrackRegionViewModel { get; }

        public override void OnMouseEnter()
        {
            if (HideLabelWhileDrawing)
            {
                return;
            }

            Highlight = true;
        }

        public override void OnMouseLeave()
        {
            Highlight = false;
        }

        public override void DragOver(GongSolutions.Wpf.DragDrop.IDropInfo info)
        {
            // The in-house drag and drop hands its DropInfo; another drop info carries nothing to read.
            if (!(info is DropInfo dropInfo))
            {
                return;
            }
            // Highlights the polygon before any check, so even a rejected drag lights it up until
            // OnDragLeave clears it.
            OnMouseEnter();
            MapTreeNodeViewModel mapTreeNodeViewModel = GetMapTreeNodeViewModel(dropInfo.DragInfo);
            if (mapTreeNodeViewModel == null)
            {
                return;
            }

            // A missing installation, agent or entity yields null here, which leaves Effects
            // unchanged so the drop is not offered as a move.
            LightweightEntity entity = GetEntityAgent(mapTreeNodeViewModel.InstallationID)?.GetLightweightEntity(mapTreeNodeViewModel.ID);
            if ((entity != null) && mapTreeNodeViewModel.IsEntityVisible(entity))
            {
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        public override void Drop(GongSolutions.Wpf.DragDrop.IDropInfo info)
        {
            if (!(info is DropInfo dropInfo))
            {
                return;
            }
            MapTreeNodeViewModel mapTreeNodeViewModel = GetMapTreeNodeViewModel(dropInfo.DragInfo);
            if (mapTreeNodeViewModel == null)
            {
                return;
            }

            LightweightEntity entity = GetEntityAgent(mapTreeNodeViewModel.InstallationID)?.GetLightweightEntity(mapTreeNodeViewModel.ID);
            if ((entity != null) && mapTreeNodeViewModel.IsEntityVisible(entity))
            {
                // The region comes from the target view's DataContext, not from this instance; a
                // context of another type is ignored.
                Click2TrackPolygonViewModel polygonViewModel = ((PolygonView)dropInfo.VisualTarget).DataContext as Click2TrackPolygonViewModel;
                if (polygonViewModel != null)
                {
                    Drop(entity, polygonViewModel.Click2TrackRegionViewModel);
                }
            }
        }

        public override void OnDragLeave()
        {
            OnMouseLeave();
        }

        /// <summary>
        /// The camera ID and name are overwritten together, then the colour is recomputed because a
        /// positive camera ID can turn a crimson region petrol, and the edit is reported.
        /// </summary>
        private void Drop(LightweightEntity entity, Click2TrackRegionViewModel regionViewModel)
        {
            regionViewModel.Click2TrackRegion.CameraID = entity.ID;
            regionViewModel.Click2TrackRegion.Name = entity.Name;
            regionViewModel.DetermineRegionColor();
            regionViewModel.Click2TrackPolygonViewModel.Modified?.Invoke();
        }

        /// <summary>
        /// Returns the dragged item only when it is a map tree node; any other source, or a null
        /// drag info, gives null.
        /// </summary>
        private MapTreeNodeViewModel GetMapTreeNodeViewModel(DragInfo dragInfo)
        {
            MapTreeNodeViewModel sourceItemViewModel = null;
            if (dragInfo == null)
            {
                return null;
            }

            if (dragInfo.SourceItem is MapTreeNodeViewModel mapTreeNodeViewModel)
            {
                sourceItemViewModel = mapTreeNodeViewModel;
            }

            return sourceItemViewModel;
        }

        /// <summary>
        /// Resolves through the shared installation manager; an unknown installation ID gives null
        /// instead of an agent.
        /// </summary>
        private IEntityAgent GetEntityAgent(Guid installationID)
        {
            return InstallationManager.GetInstance().GetInstallation(installationID)?.EntityAgent;
        }
    }
}
