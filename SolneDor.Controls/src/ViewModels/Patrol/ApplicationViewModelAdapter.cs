/*
 * Implements IDisplayHandler by passing grid-layer, digital-preset and video-wall requests on to
 * an ApplicationViewModel, and focus-tile requests on to a FocusTileHandler. The show and remove
 * calls for grid layers and digital presets always use DisplayMode.Window, so callers only choose
 * the window index.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Layers;

namespace SolneDor.Controls.ViewModels.Patrol
{
	public class ApplicationViewModelAdapter : IDisplayHandler
	{
		private readonly ApplicationViewModel _viewModel;
		/// <summary>
		/// Focus-tile requests go to this handler and never reach the view model.
		/// </summary>
		private readonly FocusTileHandler _focusTileHandler;

		public ApplicationViewModelAdapter(ApplicationViewModel viewModel, FocusTileHandler focusTileHandler)
		{
			_viewModel = viewModel;
			_focusTileHandler = focusTileHandler;
		}

		public bool IsVideowallDispatcherMode => _viewModel.IsVideowallDispatcherMode;

		public IEnumerable<IGridLayerViewModel> GetAllOpenGridLayers()
		{
			return _viewModel.GetAllOpenGridLayers();
		}

		/// <summary>
		/// The window number is passed through unchanged as the target window, and the display mode
		/// is fixed to Window.
		/// </summary>
		public void ShowGridLayer(Guid installationID, long entityId, int window)
		{
			_viewModel.ShowGridLayer(installationID, entityId, DisplayMode.Window, window);
		}

		public void RemoveAndDisposeGridLayer(Guid installationID, long entityID)
		{
			_viewModel.RemoveAndDisposeGridLayer(installationID, entityID, DisplayMode.Window);
		}

		public void ShowDigitalPreset(Guid installationID, long entityID, long digitalPresetID, int windowIndex)
		{
			_viewModel.ShowDigitalPreset(installationID, entityID, digitalPresetID, DisplayMode.Window, windowIndex);
		}

		/// <summary>
		/// Unlike the other view-model calls, this one adds no display mode and forwards its
		/// arguments exactly as given.
		/// </summary>
		public void SendLayerToVideoWall(GridLayerEntity gridLayerEntity, Guid installationID, long alarmID, long videowallScreenModuleID)
		{
			_viewModel.SendLayerToVideoWall(gridLayerEntity, installationID, alarmID, videowallScreenModuleID);
		}

		public void ShowEntityInFocusTile(Guid installationId, long entityId, long digitalPresetId)
		{
			_focusTileHandler.ShowEntityInFocusTile(installationId, entityId, digitalPresetId);
		}

		public void CloseAllFocusTiles(Guid installationId)
		{
			_focusTileHandler.CloseAllFocusTiles(installationId);
		}
	}
}
