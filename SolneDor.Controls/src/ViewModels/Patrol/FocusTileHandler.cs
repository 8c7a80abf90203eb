/*
 * Puts an entity into the first empty focus tile and clears focus tiles, both on video walls and
 * in local windows. A tile counts as empty when its grid element ID is zero or below, and clearing
 * writes -1 into it. Video walls are used only when dispatcher mode is active: they come from the
 * current user's display mappings, and their layers are read, changed and sent back whole. Local
 * tiles come from the repository and are changed through the grid layer view models, on the
 * dispatcher thread. Showing an entity tries the video walls first and falls back to local tiles;
 * closing clears both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.VideoWall;
using SolneDor.Controls.ViewModels.Layers;

namespace SolneDor.Controls.ViewModels.Patrol
{
	public class FocusTileHandler
	{
		private readonly IDispatcherWrapper _dispatcherWrapper;
		private readonly IFocusTileRepository _focusTileRepository;
		/// <summary>
		/// This is evaluated on every video-wall lookup, so a change of mode takes effect without
		/// building a new handler.
		/// </summary>
		private readonly Func<bool> _isDispatcherModeActive;

		public FocusTileHandler(
			IDispatcherWrapper dispatcherWrapper,
			IFocusTileRepository focusTileRepository,
			Func<bool> isDispatcherModeActive)
		{
			_dispatcherWrapper = dispatcherWrapper;
			_focusTileRepository = focusTileRepository;
			_isDispatcherModeActive = isDispatcherModeActive;
		}

		public void ShowEntityInFocusTile(Guid installationId, long entityId, long digitalPresetId)
		{
			// The local tiles are used only when no mapped video wall had an empty focus tile, or
			// when dispatcher mode is off.
			if (ShowEntityInFocusTileOnVideoWall(installationId, entityId, digitalPresetId))
				return;

			ShowEntityInFocusTileLocal(installationId, entityId, digitalPresetId);
		}

		private void ShowEntityInFocusTileLocal(Guid installationId, long entityId, long digitalPresetId)
		{
			// Off the dispatcher thread, the method queues itself on the dispatcher with the same
			// arguments and returns; the queued call then passes this check.
			if (!_dispatcherWrapper.CheckAccess())
			{
				_dispatcherWrapper.Invoke(new Action<Guid, long, long>(ShowEntityInFocusTileLocal), installationId, entityId, digitalPresetId);
				return;
			}
			IEnumerable<Tuple<IGridLayerViewModel, GridElement>> visibleFocusTiles = _focusTileRepository.GetVisibleFocusTiles();
			foreach (Tuple<IGridLayerViewModel, GridElement> visibleFocusTile in visibleFocusTiles)
			{
				IGridLayerViewModel gridLayer = visibleFocusTile.Item1;
				GridElement gridElement = visibleFocusTile.Item2;
				// Only the first empty tile is filled, because the loop breaks after it.
				if (gridElement.ID <= 0)
				{
					// The tile's position in the layer is found by matching its column and row.
					int index = gridLayer.GridLayerEntity.GridElements.FindIndex((GridElement ge) => ge.ColumIndex == gridElement.ColumIndex && ge.RowIndex == gridElement.RowIndex);
					gridLayer.ReplaceGridObject(installationId, entityId, null, index);
					// The index is looked up again after the replacement instead of being reused,
					// so it reflects GridElements as they stand after ReplaceGridObject.
					index = gridLayer.GridLayerEntity.GridElements.FindIndex((GridElement ge) => ge.ColumIndex == gridElement.ColumIndex && ge.RowIndex == gridElement.RowIndex);
					// A preset ID of -1 means no preset; any ID of 0 or above is applied to the
					// camera that now sits in the tile.
					if (digitalPresetId >= 0)
					{
						GetCameraGridObjectViewModel(gridLayer, index).ApplyDigitalCameraPosition(digitalPresetId);
					}
					break;
				}
			}
		}

		private bool ShowEntityInFocusTileOnVideoWall(Guid installationId, long entityId, long digitalPresetId)
		{
			foreach (VideoWallInterface allMappedVideoWallInterface in GetAllMappedVideoWallInterfaces(installationId))
			{
				GridLayerEntity layerFromVideowall = allMappedVideoWallInterface.GetLayerFromVideowall();
				foreach (GridElement item in GetAllFocusGridElements(layerFromVideowall))
				{
					// The first empty focus element across all mapped walls takes the entity, in
					// wall order. For example, if every focus tile on the first wall is taken, the
					// second wall's first empty tile is used. Only that wall's layer is sent back.
					if (item.ID <= 0)
					{
						item.ID = entityId;
						item.DigitalPresetID = digitalPresetId;
						allMappedVideoWallInterface.SendLayerToVideowall(layerFromVideowall);
						return true;
					}
				}
			}
			return false;
		}

		public void CloseAllFocusTiles(Guid installationId)
		{
			// Unlike showing, closing always clears both targets, with the video walls first.
			CloseAllFocusTilesOnVideoWall(installationId);
			CloseAllFocusTilesLocal(installationId);
		}

		private void CloseAllFocusTilesLocal(Guid installationId)
		{
			if (!_dispatcherWrapper.CheckAccess())
			{
				_dispatcherWrapper.Invoke(new Action<Guid>(CloseAllFocusTilesLocal), installationId);
				return;
			}
			IEnumerable<Tuple<IGridLayerViewModel, GridElement>> visibleFocusTiles = _focusTileRepository.GetVisibleFocusTiles();
			foreach (Tuple<IGridLayerViewModel, GridElement> visibleFocusTile in visibleFocusTiles)
			{
				IGridLayerViewModel gridLayer = visibleFocusTile.Item1;
				GridElement gridElement = visibleFocusTile.Item2;
				int index = gridLayer.GridLayerEntity.GridElements.FindIndex((GridElement ge) => ge.ColumIndex == gridElement.ColumIndex && ge.RowIndex == gridElement.RowIndex);
				// An entity ID of -1 leaves the tile empty.
				gridLayer.ReplaceGridObject(installationId, -1L, null, index);
			}
		}

		private void CloseAllFocusTilesOnVideoWall(Guid installationId)
		{
			foreach (VideoWallInterface allMappedVideoWallInterface in GetAllMappedVideoWallInterfaces(installationId))
			{
				GridLayerEntity layerFromVideowall = allMappedVideoWallInterface.GetLayerFromVideowall();
				foreach (GridElement item in GetAllFocusGridElements(layerFromVideowall))
				{
					item.ID = -1L;
					item.DigitalPresetID = -1L;
				}
				// Each wall's layer is sent back once, after all of its focus elements have been
				// reset.
				allMappedVideoWallInterface.SendLayerToVideowall(layerFromVideowall);
			}
		}

		/// <summary>
		/// Maps each focus-tile entry to the element in GridElements with the same column and row,
		/// so edits to the yielded elements change the layer that is sent back. List.Find yields
		/// null when no element matches.
		/// </summary>
		private IEnumerable<GridElement> GetAllFocusGridElements(GridLayerEntity gridLayerEntity)
		{
			foreach (GridElement focusTile in gridLayerEntity.FocusTileGridElements)
			{
				yield return gridLayerEntity.GridElements.Find((GridElement e) => e.ColumIndex == focusTile.ColumIndex && e.RowIndex == focusTile.RowIndex);
			}
		}

		/// <summary>
		/// Returns the grid object whose corresponding element equals the element at the index,
		/// cast to a camera view model, or null if none matches.
		/// </summary>
		private CameraGridObjectViewModel GetCameraGridObjectViewModel(IGridLayerViewModel gridLayerViewModel, int index)
		{
			foreach (GridObjectViewModel gridObject in gridLayerViewModel.GridObjects)
			{
				if (gridLayerViewModel.GetCorrespondingGridElement(gridObject).Equals(gridLayerViewModel.GridLayerEntity.GridElements[index]))
				{
					return (CameraGridObjectViewModel)gridObject;
				}
			}
			return null;
		}

		private IEnumerable<VideoWallInterface> GetAllMappedVideoWallInterfaces(Guid installationId)
		{
			// With dispatcher mode off there are no walls, so both video-wall paths do nothing.
			if (!_isDispatcherModeActive())
			{
				return new VideoWallInterface[0];
			}
			// Gives one interface per display mapping in the current user's profile, looked up by
			// module ID. The query is lazy and runs each time it is enumerated.
			return from d in InstallationManager.GetInstance().GetInstallation(installationId).EventAgent.GetCurrentUserProfile().DisplayMappings
				select VideoWallInterface.GetInstanceByModuleID(installationId, d.DisplayModuleID);
		}
	}
}
