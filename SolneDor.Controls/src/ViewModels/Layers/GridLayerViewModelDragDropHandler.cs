using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.DigitalZoom;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels.Map;
using SolneDor.Controls.ViewModels.Map.Advanced;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.Controls.VideowallMap;
using System.Windows.Media.Animation;
using System;

namespace SolneDor.Controls.ViewModels.Layers
{
	/// <summary>
	/// Checks if the selected position of a heavyWeightEntity is still the same
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses",
		Justification = "Called via reflections")]
	internal class GridElementCheck
	{
		/// <summary>
		/// Determines whether [is same grid element] [the specified old id].
		/// </summary>
		/// <param name="oldInstallationId">The old installation id.</param>
		/// <param name="oldId">The old id.</param>
		/// <param name="newInstallationId">The new installation id.</param>
		/// <param name="newId">The new id.</param>
		/// <returns></returns>
		private static bool IsSameGridElement(Guid oldInstallationId, long oldId, Guid newInstallationId, long newId)
		{

			return (oldInstallationId.Equals(newInstallationId) && (oldId == newId));
		}

		/// <summary>
		/// Determines whether [is same digital preset] [the specified old position].
		/// </summary>
		/// <param name="oldPosition">The old position.</param>
		/// <param name="newPosition">The new position.</param>
		/// <returns></returns>
		private static bool IsSameDigitalPreset(DigitalPresetPosition oldPosition, DigitalPresetPosition newPosition)
		{

			if (oldPosition == null && newPosition == null)
			{
				return true;
			}

			// Null and non-null count as different; two nulls are handled above, since Equals
			// cannot be called on a null old position.
			return (oldPosition != null && oldPosition.Equals(newPosition));
		}

		/// <summary>
		/// Determines whether the specified element is the same.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="installationId">The installation id.</param>
		/// <param name="entityId">The entity id.</param>
		/// <param name="position">The position.</param>
		/// <returns></returns>
		internal bool IsSame(GridElement element, Guid installationId, long entityId, DigitalPresetPosition position)
		{
			// An element matches only when installation, entity id and digital preset all agree,
			// so one camera at another preset is a different element.
			return GridElementCheck.IsSameGridElement(element.InstallationID, element.ID, installationId, entityId) &&
			       GridElementCheck.IsSameDigitalPreset(element.DigitalPresetPosition, position);
		}
	}

	/// <summary>
	/// Handles gridLayer view model drag drop
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Function checks all dragDrop variants")]
	public class GridLayerViewModelDragDropHandler
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private GridLayerViewModel _gridLayerViewModel = null;

		/// <summary>
		///  Sets gridLayer view model
		/// </summary>
		/// <param name="gridLayerViewModel">The gridLayerViewModel to be set</param>
		public GridLayerViewModelDragDropHandler(GridLayerViewModel gridLayerViewModel)
		{
			_gridLayerViewModel = gridLayerViewModel;
		}

		/// <summary>
		/// Starts the drag operation from dragInfo
		/// </summary>
		/// <param name="dragInfo"> The drag Info with actual drag informations</param>
		public void StartDrag(DragInfo dragInfo)
		{
			var sourceGridObject = dragInfo.SourceItem as GridObjectViewModel;
			if (sourceGridObject == null)
			{
				return;
			}

			// Effects is set to None before returning so the drag is refused, not merely left with
			// no data.
			if(!sourceGridObject.IsDragDropAllowed)
			{
				dragInfo.Effects = DragDropEffects.None;
				return;
			}
			dragInfo.Data = sourceGridObject;
			dragInfo.Effects = DragDropEffects.Move;
		}

		/// <summary>
		/// Checks if mouse is over the dropInfo
		/// </summary>
		/// <param name="dropInfo"> The drop Info with actual drop informations</param>
		public void DragOver(DropInfo dropInfo)
		{
			// Each check returns true once it has decided the outcome, whether or not it set an
			// effect; later checks run only when earlier ones left the case open.
			if(CheckDropInfo(dropInfo))
			{
				return;
			}
			if(CheckDragDropObject(dropInfo))
			{
				return;
			}
			// Dropping onto itself or onto a videowall screen layout tile leaves the effect unset,
			// so the drop is refused.
			if(dropInfo.DragInfo.SourceItem == dropInfo.TargetItem ||
				(dropInfo.TargetItem is VideowallScreenLayoutGridObjectViewModel))
			{
				return;
			}

			if(dropInfo.DragInfo.Data is EntityTreeNodeViewModel)
			{
				EntityTreeNodeViewModel entityTreeNode = (EntityTreeNodeViewModel)dropInfo.DragInfo.Data;
				var entity = GridObjectViewModel.GetEntityAgent(entityTreeNode.EntityModel.InstallationID).GetLightweightEntity(entityTreeNode.EntityModel.ID);
				if(CheckDropObjectEntityType(entity))
				{
					return;
				}
				dropInfo.Effects = DragDropEffects.Move;
				return;
			}
			if(!(dropInfo.DragInfo.SourceItem is GridObjectViewModel))
			{
				return;
			}

			GridObjectViewModel sourceGridObject = (GridObjectViewModel)dropInfo.DragInfo.SourceItem;

			// Focus and alarm tiles and grid layers may not be dragged out as a source.
			if(CheckTypeOfSourceGridObject(sourceGridObject))
			{
				return;
			}
			dropInfo.Effects = DragDropEffects.Move;
		}

		private bool CheckDragDropObject(DropInfo dropInfo)
		{
			// A DragDropObject is accepted on any target that passed CheckDropInfo, as long as its
			// entity has an allowed type.
			DragDropObject dragDropObject = dropInfo.DragInfo.Data as DragDropObject;
			if(dragDropObject != null)
			{
				var entity = GridObjectViewModel.GetEntityAgent(dragDropObject.InstallationID).GetLightweightEntity(dragDropObject.EntityID);
				if(CheckDropObjectEntityType(entity))
				{
					return true;
				}
				dropInfo.Effects = DragDropEffects.Move;
				return true;
			}
			return false;
		}

		private bool CheckDropInfo(DropInfo dropInfo)
		{

			// Text is accepted on any target with Copy or Move, before any DragInfo or target
			// check.
			if(dropInfo.IsText)
			{
				dropInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
				return true;
			}

			GridObjectViewModel targetGridObject;
			
			// Returns true (handled, no effect) when there is no DragInfo, the source is an empty
			// tile, or the target is not a grid object.
			if(dropInfo.DragInfo == null || (dropInfo.DragInfo.SourceItem is EmptyGridObjectViewModel) ||
				(targetGridObject = dropInfo.TargetItem as GridObjectViewModel) == null)
			{

				return true;
			}


			if(CheckIsNotDroppable(dropInfo, targetGridObject))
			{
				return true;
			}
			return false;
		}

		private bool CheckIsNotDroppable(DropInfo dropInfo, GridObjectViewModel targetGridObject)
		{
			// In config mode only focus tiles are blocked.
			if(_gridLayerViewModel.IsConfigMode)
			{
				return targetGridObject.IsFocusTile;
			}
			// In a predefined layer a locked tile still accepts drops from the same visual, and
			// focus or alarm tiles accept drops from anywhere.
			if(_gridLayerViewModel.IsPredefinedLayer && targetGridObject.IsLocked)
			{
				return !(CheckIsFocusOrAlarmTile(targetGridObject)) 
					&& (dropInfo.DragInfo.VisualSource != dropInfo.VisualTarget);
			}
			return false;
		}

		private bool CheckIsFocusOrAlarmTile(GridObjectViewModel targetGridObject)
		{
			return targetGridObject.IsFocusTile || targetGridObject.IsAlarmTile;
		}

		private bool CheckTypeOfSourceGridObject(GridObjectViewModel sourceGridObject)
		{
			if(CheckIsFocusOrAlarmTile(sourceGridObject) || sourceGridObject is GridLayerViewModel)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Handles elements of dropInfo and saves new layer position if the element is moved or replaced to the other entityTreeView
		/// </summary>
		/// <param name="dropInfo"> The dropInfo with actual drop informations</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Resolving dragDrop with 1. ")]
		public void Drop(DropInfo dropInfo)
		{
			// Drop may be called off the UI thread; it is re-dispatched so that dialogs and layout
			// changes run on the UI thread.
			if (!DelegateUtils.CheckAccess())
			{
				DelegateUtils.Invoke(new Action<DropInfo>(Drop), dropInfo);
				return;
			}

			// Dropped text goes to the camera mapping flow except for the Avianova product, where
			// it falls through to the normal checks.
			if(dropInfo.IsText && ProductInfo.CurrentProduct != Product.LanratraAvianova)
			{
				DropText(dropInfo);
				return;
			}

			//Nothing is to drop because dragged installation has no camera
			if (dropInfo.DragInfo == null)
			{
				return;
			}

			//Is to drop on a target GridObject?
			GridObjectViewModel gridObjectViewModel;
			// The order below matters: a DragDropObject is handled before the same-position check,
			// so dropping one onto its own tile still replaces it.
			if ((gridObjectViewModel = dropInfo.TargetItem as GridObjectViewModel) == null)
			{
				return;
			}

			//Is to drop a new GridObject in this layer?
			DragDropObject dragDropObject = dropInfo.DragInfo.Data as DragDropObject;
			if (dragDropObject != null)
			{
				ProceedDropWithDragDropObject(dragDropObject, gridObjectViewModel);
				return;
			}

			//Nothing is to drop because dragged GridObject was dropped on its own position in the layer
			if (dropInfo.DragInfo.VisualSourceItem == dropInfo.VisualTargetItem)
			{
				return;
			}

			//Is to drop a new GridObject replacing a GridObject from tree in this layer?
			EntityTreeNodeViewModel entityTreeNodeViewModel;
			if ((entityTreeNodeViewModel = dropInfo.DragInfo.SourceItem as EntityTreeNodeViewModel) != null)
			{
				ProceedDropWithEntityTreeNodeViewModel(entityTreeNodeViewModel, gridObjectViewModel);
				return;
			}

			//Is to drag a GridObject that is contained in the same layer?
			if (dropInfo.DragInfo.SourceCollection == dropInfo.TargetCollection)
			{
				ProceedDropWithSameGridLayer(dropInfo, gridObjectViewModel);
				return;
			}

			ProceedDropWithDifferentGridLayer(dropInfo, gridObjectViewModel);

		}

		private void ProceedDropWithDragDropObject(DragDropObject dragDropObject, GridObjectViewModel gridObjectViewModel)
		{
			var entity = GridObjectViewModel.GetEntityAgent(dragDropObject.InstallationID).GetLightweightEntity(dragDropObject.EntityID);
			if(CheckDropObjectEntityType(entity))
			{
				return;
			}

			var result = GridObjectViewModel.GetEntityAgent(dragDropObject.InstallationID).GetHeavyweightEntityByID<HeavyweightEntity>(dragDropObject.EntityID, null);
			if (result.Result != Error.OK)
			{
				Log.Warn("Drop", "Failed to get the Heavyweight for this id");
				return;
			}

			// Map tiles are never replaced by a DragDropObject drop; the check comes after the
			// entity lookup, so a failed lookup is still logged.
			if (gridObjectViewModel is MapViewModel || gridObjectViewModel is AdvancedMapViewModel)
			{
				return;
			}

			_gridLayerViewModel.ReplaceGridObject(result.ReturnValue, gridObjectViewModel);

		}

		private void ProceedDropWithEntityTreeNodeViewModel(EntityTreeNodeViewModel entityTreeNodeViewModel, GridObjectViewModel o)
		{
			var entity = GridObjectViewModel.GetEntityAgent(entityTreeNodeViewModel.EntityModel.InstallationID).GetLightweightEntity(entityTreeNodeViewModel.EntityModel.ID);
			if(CheckDropObjectEntityType(entity))
			{
				return;
			}

			var result = GridObjectViewModel.GetEntityAgent(entityTreeNodeViewModel.EntityModel.InstallationID).GetHeavyweightEntityByID<HeavyweightEntity>(entityTreeNodeViewModel.EntityModel.ID, null);
			if (result.Result != Error.OK)
			{
				Log.Warn("Drop", "Failed to get the Heavyweight for this id");
				return;
			}

			//Allow drop of a heavyweight which is already a part of the layout only if close is allowed
			var cmds = o.GetCloseMessages();
			// If the target tile reports close messages, the user must confirm them all in one
			// question; answering No cancels the replace.
			if(cmds.Count > 0)
			{
				string header = Resource1.CameraCloseQuestion;
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				cmds.ForEach(delegate (string line)
				{
					sb.AppendLine(line);
				});
				if (VmsDialogs.ShowQuestion(header, sb.ToString(), false) == VmsDialogResult.No)
				{
					return;
				}
			}

			_gridLayerViewModel.ReplaceGridObject(result.ReturnValue, o);

		}

		private void ProceedDropWithSameGridLayer(DropInfo dropInfo1, GridObjectViewModel targetGridObject1)
		{
			GridObjectViewModel sourceGridObject1 = dropInfo1.DragInfo.SourceItem as GridObjectViewModel;
			if (sourceGridObject1 == null)
			{
				return;
			}

			//Not permitted to change FocusCameras and AlarmCameras
			if(CheckIsFocusOrAlarmTile(sourceGridObject1))
			{
				return;
			}

			// A focus or alarm target is replaced instead of swapped, and the source entity is
			// recorded for that target position in the previous layout dictionary.
			if(CheckIsFocusOrAlarmTile(targetGridObject1))
			{
				//replace
				_gridLayerViewModel.ReplaceGridObject(sourceGridObject1.GridObject.Entity, targetGridObject1);
				//Add gridObject back
				_gridLayerViewModel.AddToPreviousLayoutDictionary(targetGridObject1.GridPosition.Position, sourceGridObject1.GridObject.Entity.ID);
			}
			else
			{
				//change places
				_gridLayerViewModel.ExchangeGridObjects(targetGridObject1, sourceGridObject1);
			}
		}

		private void ProceedDropWithDifferentGridLayer(DropInfo dropInfo2, GridObjectViewModel gridObjectViewModel1)
		{
			GridObjectViewModel sourceGridObject2 = dropInfo2.DragInfo.SourceItem as GridObjectViewModel;
			if (sourceGridObject2 == null)
			{
				return;
			}

			var entity = GridObjectViewModel.GetEntityAgent(sourceGridObject2.InstallationID).GetLightweightEntity(sourceGridObject2.EntityID);
			if(CheckDropObjectEntityType(entity))
			{
				return;
			}

			var result = GridObjectViewModel.GetEntityAgent(sourceGridObject2.InstallationID).GetHeavyweightEntityByID<HeavyweightEntity>(sourceGridObject2.EntityID, null);
			if (result.Result != Error.OK)
			{
				Log.Warn("Drop", "Failed to get the Heavyweight for this id");
				return;
			}

			ZoomInfo zoomInfo = null;
			DewarpingPosition digitalPtzPosition = null;
			CameraGridObjectViewModel cameraGridObjectViewModel;
			// Only camera tiles carry a view state; a dewarping position takes precedence, and
			// zoom info is read only when there is none. Both null gives a preset with neither.
			if ((cameraGridObjectViewModel = sourceGridObject2 as CameraGridObjectViewModel) != null)
			{
				// A camera tile without a render facade is dropped silently, with no replace.
				if (cameraGridObjectViewModel.CameraGridObject.RenderFacade == null)
				{
					// That impossible state should not happen. The only way may be in the config mode where the layout may be lost because several configured
					// gridObjects lost ther internal renderFacade threads and parameters
					return;
				}
				digitalPtzPosition = cameraGridObjectViewModel.GetDewarpingPosition();
				if (digitalPtzPosition == null)
				{
					zoomInfo = cameraGridObjectViewModel.GetZoomInfo();
				}
			}

			_gridLayerViewModel.ReplaceGridObject(result.ReturnValue, gridObjectViewModel1, new DigitalPresetPosition(digitalPtzPosition, zoomInfo));

		}

		private bool CheckDropObjectEntityType(LightweightEntity entity)
		{
			// Returns true to reject: null, or any type outside IEntity except the three listed
			// types.
			if(entity == null || 
				(
					!(entity.IsEqualOrSubtypeOf(EntityType.IEntity)) &&
					EntityType.ReleaseUnknownEntity != entity.Type && 
					(int)EntityType.DestinationBrowserProfileEntry != (int)entity.Type && 
					EntityType.AuthorizationResult != entity.Type)
				)
			{
				return true;
			}
			return false;
		}
		private void DropText(DropInfo dropInfo)
		{
			// Every installation may be chosen as destination for dropped text.
			Predicate<Guid> predicateCanBeDestination = installationID =>  true;

			Guid installationId = InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, predicateCanBeDestination);

			// An empty id means the installation choice was cancelled.
			if (installationId.Equals(Guid.Empty))
			{
				return;
			}

			InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationId);
			// The camera selection starts at the branch of the current user.
			long rootBranch = installation.EntityAgent.GetLightweightEntity(installation.AuthAgent.CurrentUserID).GetBranchID();

			CameraSelectionView cameraSelectionView = new CameraSelectionView
			{
				DataContext = new CameraSelectionViewModel(installationId, rootBranch),
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			};

			// A stored mapping for the same text is reused without asking; otherwise the dialog
			// asks for a camera and the new mapping is kept in the configuration.
			StringCameraMapping stringCameraMapping = Base.Configuration.ConfigurationManager.Conf.StringCameraMappings.Find(p => p.IdentifierString == (dropInfo.Data as string));

			bool? result;
			if (stringCameraMapping != null)
			{
				var existingCamera = GridObjectViewModel.GetEntityAgent(stringCameraMapping.InstallationID).GetHeavyweightEntityByID<HeavyweightEntity>(stringCameraMapping.EntityID, null);

				if (existingCamera.Result != Error.OK)
				{
					Log.Warn("Drop", "Failed to get the Heavyweight for this id");
					return;
				}

				_gridLayerViewModel.ReplaceGridObject(existingCamera.ReturnValue, dropInfo.TargetItem as GridObjectViewModel);
			}
			else if ((result = VmsDialogs.ShowDialog(cameraSelectionView)) != null && result == true)
			{
				stringCameraMapping = new StringCameraMapping
				{
					EntityID = ((CameraSelectionViewModel)cameraSelectionView.DataContext).AvailableCameras.SelectedEntry.Entity.ID,
					IdentifierString = dropInfo.Text,
					InstallationID = installationId
				};

				// The mapping is stored before the camera lookup, so it stays even if the lookup
				// then fails.
				Base.Configuration.ConfigurationManager.Conf.StringCameraMappings.Add(stringCameraMapping);

				var existingCamera = GridObjectViewModel.GetEntityAgent(stringCameraMapping.InstallationID).GetHeavyweightEntityByID<HeavyweightEntity>(stringCameraMapping.EntityID, null);

				if (existingCamera.Result != Error.OK)
				{
					Log.Warn("Drop", "Failed to get the Heavyweight for this id");
					return;
				}

				_gridLayerViewModel.ReplaceGridObject(existingCamera.ReturnValue, dropInfo.TargetItem as GridObjectViewModel);
			}
		}
	}
}
