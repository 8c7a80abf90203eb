/*
 * Carries out one patrol step. Action entries trigger their action in the background. Layer,
 * camera, layout and digital-preset entries first resolve a lightweight entity in the background,
 * and the continuation then shows it in a focus tile, sends it to a video wall through the user's
 * display mappings, or opens it in a local window. The handler remembers, per window, which entity
 * the patrol opened there, so the next step in that window closes it, and stopping the patrol
 * closes them all.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Layers;

namespace SolneDor.Controls.ViewModels.Patrol
{
	public class PatrolStepHandler
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(PatrolStepHandler));
		private readonly IInstallationRepository _installationRepository;
		private readonly IAsynchronizer _asynchronizer;
		private readonly IDisplayHandler _displayHandler;
		/// <summary>
		/// Maps a window index to the ID of the entity the patrol opened in that window. Entities
		/// that were already open before the step are not recorded.
		/// </summary>
		private readonly Dictionary<int, long> _patrolActionsOpened = new Dictionary<int, long>();
		/// <summary>
		/// Set from outside. While it is true, the next focus-tile show clears all focus tiles
		/// first and then resets the flag, so the clearing happens once per pause.
		/// </summary>
		public bool IsFirstFocusTileActionAfterPause;

		public PatrolStepHandler(IInstallationRepository installationRepository, IAsynchronizer asynchronizer, IDisplayHandler displayHandler)
		{
			_installationRepository = installationRepository;
			_asynchronizer = asynchronizer;
			_displayHandler = displayHandler;
		}

		public void PatrolStopped(Guid installationId)
		{
			// Removes every layer the patrol opened, then forgets them all.
			_patrolActionsOpened.ForEach(delegate(KeyValuePair<int, long> windowId)
			{
				_displayHandler.RemoveAndDisposeGridLayer(installationId, windowId.Value);
			});
			_patrolActionsOpened.Clear();
		}

		public void Handle(Guid installationId, PatrolEntry selectedPatrolEntry)
		{
			// Entry types are checked in this order and only the first match is handled. Layer
			// entries never go to a focus tile, because they pass false.
			if (selectedPatrolEntry == null)
				return;
			PatrolActionEntry patrolActionEntry = selectedPatrolEntry as PatrolActionEntry;
			if (patrolActionEntry != null)
			{
				HandleAction(installationId, patrolActionEntry);
				return;
			}
			PatrolLayerEntry patrolLayerEntry = selectedPatrolEntry as PatrolLayerEntry;
			if (patrolLayerEntry != null)
			{
				HandleShowEntity(installationId, patrolLayerEntry.LayerID, patrolLayerEntry.Window, false);
				return;
			}
			PatrolCameraEntry patrolCameraEntry = selectedPatrolEntry as PatrolCameraEntry;
			if (patrolCameraEntry != null)
			{
				HandleShowEntity(installationId, patrolCameraEntry.CameraID, patrolCameraEntry.Window, patrolCameraEntry.ShowInFocusTile);
				return;
			}
			PatrolLayoutEntry patrolLayoutEntry = selectedPatrolEntry as PatrolLayoutEntry;
			if (patrolLayoutEntry != null)
			{
				HandleShowEntity(installationId, patrolLayoutEntry.LayoutID, patrolLayoutEntry.Window, patrolLayoutEntry.ShowInFocusTile);
				return;
			}
			PatrolDigitalPresetEntry patrolDigitalPresetEntry = selectedPatrolEntry as PatrolDigitalPresetEntry;
			if (patrolDigitalPresetEntry != null)
			{
				HandleShowEntity(installationId, patrolDigitalPresetEntry.DigitalPresetID, patrolDigitalPresetEntry.Window, patrolDigitalPresetEntry.ShowInFocusTile);
			}
		}

		private void HandleShowEntity(Guid installationId, long entityID, int window, bool showInFocusTile)
		{
			IInstallationFacade installation = _installationRepository.GetInstallationFacade(installationId);
			// The installation is resolved on the calling thread. Only the entity lookup runs in
			// the background, and ExecuteShowEntity receives the finished task.
			_asynchronizer.Start((object obj) =>
			{
				return GetLightWeightEntityWithInformation(installation, entityID, window,  showInFocusTile);
			}, null, delegate (Task<Tuple<LightweightEntity, int, bool>> task)
			{
				ExecuteShowEntity(task);
			});
		}

		private Tuple<LightweightEntity, int, bool> GetLightWeightEntityWithInformation(IInstallationFacade installation, long entityID, int window, bool showInFocusTile)
		{
			LightweightEntity lightweightEntity = installation.EntityAgent.GetLightweightEntity(entityID);
			return new Tuple<LightweightEntity, int, bool>(lightweightEntity, window, showInFocusTile);
		}

		private void ExecuteShowEntity(Task<Tuple<LightweightEntity, int, bool>> task)
		{
			// If the lookup failed, the failure is logged at info level and the step shows
			// nothing.
			if (task.Exception != null)
			{
				Log.Info("ExecuteShowEntity", $"GetLightweightEntity threw {task.Exception}");
				return;
			}
			Tuple<LightweightEntity, int, bool> result = task.Result;
			if (result == null)
			{
				Log.Info("ExecuteShowEntity", "GetLightweightEntity returned null");
				return;
			}
			LightweightEntity entity = result.Item1;
			int window = result.Item2;
			bool showInFocusTile = result.Item3;
			Profile myProfile = _installationRepository.GetInstallationFacade(entity.InstallationID).EventAgent.GetCurrentUserProfile();
			// This is computed before the focus-tile branch but only used on the window and
			// video-wall path.
			long displayModuleId = GetDisplayModuleId(myProfile, window);
			if (showInFocusTile)
			{
				if (IsFirstFocusTileActionAfterPause)
				{
					IsFirstFocusTileActionAfterPause = false;
					_displayHandler.CloseAllFocusTiles(entity.InstallationID);
				}
				// For a digital preset, the entity shown is its logical parent with the preset's
				// own ID. Any other entity passes -1, meaning no preset.
				if (entity.Type == EntityType.DigitalPreset)
				{
					_displayHandler.ShowEntityInFocusTile(entity.InstallationID, entity.LogicalParentID, entity.ID);
				}
				else
				{
					_displayHandler.ShowEntityInFocusTile(entity.InstallationID, entity.ID, -1L);
				}
				return;
			}
			// The entity the patrol opened in this window on an earlier step is removed before the
			// new one is shown.
			if (_patrolActionsOpened.ContainsKey(window))
			{
				_displayHandler.RemoveAndDisposeGridLayer(entity.InstallationID, _patrolActionsOpened[window]);
				_patrolActionsOpened.Remove(window);
			}
			// The entity is tracked only if it was not already open, so a later step or
			// PatrolStopped never closes a layer the patrol did not open.
			if (!IsEntityAlreadyOpened(entity))
			{
				if (_patrolActionsOpened.ContainsKey(window))
				{
					_patrolActionsOpened[window] = entity.ID;
				}
				else
				{
					_patrolActionsOpened.Add(window, entity.ID);
				}
			}
			// In video-wall dispatcher mode with a module found, the layer goes to the wall with
			// alarm ID -1. If no module is found, the code falls through to the local window
			// branches.
			if (_displayHandler.IsVideowallDispatcherMode && displayModuleId != -1)
			{
				GridLayerEntity gridLayerEntity = GetGridLayerEntity(entity);
				if (gridLayerEntity != null && displayModuleId != -1)
				{
					_displayHandler.SendLayerToVideoWall(gridLayerEntity, gridLayerEntity.InstallationID, -1L, displayModuleId);
				}
			}
			else if (entity.Type == EntityType.DigitalPreset)
			{
				_displayHandler.ShowDigitalPreset(entity.InstallationID, entity.LogicalParentID, entity.ID, window);
			}
			else
			{
				_displayHandler.ShowGridLayer(entity.InstallationID, entity.ID, window);
			}
		}

		/// <summary>
		/// Any entity that is not a grid layer is wrapped in a new 1x1 layer. A grid layer is
		/// loaded as a heavyweight entity, and the result is null if the load does not return OK or
		/// does not yield a GridLayerEntity.
		/// </summary>
		private GridLayerEntity GetGridLayerEntity(LightweightEntity entity)
		{
			GridLayerEntity gridLayerEntity = null;
			if (entity.Type != EntityType.GridLayer)
			{
				gridLayerEntity = GridLayerEntity.Create1X1Layer(entity);
			}
			else
			{
				MethodResult<HeavyweightEntity> heavyweightEntityByID = _installationRepository.GetInstallationFacade(entity.InstallationID).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(entity.ID);
				if (heavyweightEntityByID.Result == Error.OK)
				{
					gridLayerEntity = (heavyweightEntityByID.ReturnValue as GridLayerEntity);
				}
			}
			return gridLayerEntity;
		}

		/// <summary>
		/// Example: with mappings PopUpDisplay 1 to module 7 and 2 to module 9, window 2 gives 9.
		/// Window 3 gives the default mapping's module if that is above 0, and -1 otherwise.
		/// Outside dispatcher mode the result is always -1.
		/// </summary>
		private long GetDisplayModuleId(Profile myProfile, int window)
		{
			if (_displayHandler.IsVideowallDispatcherMode)
			{
				List<DisplayMapping> displayMappings = myProfile.DisplayMappings;
				foreach (DisplayMapping displayMapping in displayMappings)
				{
					if (displayMapping.PopUpDisplay == window)
					{
						return displayMapping.DisplayModuleID;
					}
				}
				if (myProfile.DefaultDisplayMapping.DisplayModuleID > 0)
				{
					return myProfile.DefaultDisplayMapping.DisplayModuleID;
				}
			}
			return -1L;
		}

		/// <summary>
		/// A layer counts as open when it has the same installation and either it is a 1x1 layer
		/// whose single element holds the entity, or its own entity ID matches.
		/// </summary>
		private bool IsEntityAlreadyOpened(LightweightEntity entity)
		{
			foreach (IGridLayerViewModel allOpenGridLayer in _displayHandler.GetAllOpenGridLayers())
			{
				if (allOpenGridLayer.InstallationID.Equals(entity.InstallationID) && allOpenGridLayer.Is1x1Layer && allOpenGridLayer.Entity is GridLayerEntity gridLayerEntity && gridLayerEntity.GridElements.Count == 1 && gridLayerEntity.GridElements[0].ID == entity.ID)
				{
					return true;
				}
				if (allOpenGridLayer.InstallationID.Equals(entity.InstallationID) && allOpenGridLayer.EntityID == entity.ID)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The action is triggered in the background and its outcome is neither checked nor
		/// recorded in _patrolActionsOpened.
		/// </summary>
		private void HandleAction(Guid installationId, PatrolActionEntry entry)
		{
			IInstallationFacade installation = _installationRepository.GetInstallationFacade(installationId);
			_asynchronizer.Start(delegate
			{
				installation.EntityAgent.TriggerAction(entry.ActionID);
			});
		}
	}
}
