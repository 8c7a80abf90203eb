using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.Joystick;
using Source = SolneDor.BusinessLogic.Joystick.Source;
using Target = SolneDor.BusinessLogic.Joystick.Target;
using SolneDor.BusinessLogic.VideoWall;
using SolneDor.Controls.ViewModels.Layers;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// Turns a joystick button sequence into opening a camera, layer, map or web page in a client
    /// window or on a video wall display module.
    /// </summary>
    internal class JoystickButtonSequenceHandler
    {
        private readonly IInstallationRepository _installationRepository;
        private readonly IDispatcherWrapper _dispatcherWrapper;
        private readonly ApplicationViewModel _applicationViewModel;
        private readonly IEntityIdForEntityNumberProvider _entityIdForEntityNumber;
        private readonly IVideoWallRepository _videoWallRepository;

        internal JoystickButtonSequenceHandler(IInstallationRepository installationRepository, IDispatcherWrapper dispatcherWrapper, [SuppressMessage("ReSharper", "SuggestBaseTypeForParameter")] ApplicationViewModel applicationViewModel, IEntityIdForEntityNumberProvider entityIdForEntityNumber, IVideoWallRepository videoWallRepository)
        {
            _installationRepository = installationRepository;
            _dispatcherWrapper = dispatcherWrapper;
            _applicationViewModel = applicationViewModel;
            _entityIdForEntityNumber = entityIdForEntityNumber;
            _videoWallRepository = videoWallRepository;
        }

        /// <summary>
        /// Returns false without acting unless the main target is a window or display agent and
        /// exactly one installation is logged in, because readable numbers are resolved against
        /// that single installation only.
        /// </summary>
        internal bool OnVirtualSequenceTriggered(JoystickButtonSequence sequence)
        {
            var isTargetValid = IsTargetValid(sequence.MainTarget);
            if (!isTargetValid)
            {
                return false;
            }
            
            var isSingleInstallationLogin = IsSingleInstallationLogin();
            if (!isSingleInstallationLogin)
            {
                return false;
            }

            switch (sequence.Source)
            {
                case Source.CAMERA:
                    return OpenCameraFromButtonSequence(sequence.SourceId, sequence.MainTarget, sequence.MainTargetId, sequence.SubTarget, sequence.SubTargetId);
                case Source.LAYER:
                    return OpenPredefinedLayerFromButtonSequence(sequence.SourceId, sequence.MainTarget, sequence.MainTargetId);
                case Source.LAYERDEFINITION:
                    return OpenTemporaryLayerFromButtonSequence(sequence.DimensionIdOfTemporaryLayer, sequence.MainTarget, sequence.MainTargetId);
                case Source.MAP:
                    return OpenMapFromButtonSequence(sequence.SourceId, sequence.MainTarget, sequence.MainTargetId, sequence.SubTarget, sequence.SubTargetId);
                case Source.WEBPAGE:
                    return OpenWebpageFromButtonSequence(sequence.SourceId, sequence.MainTarget, sequence.MainTargetId, sequence.SubTarget, sequence.SubTargetId);
                default:
                    return false;
            }
        }

        private bool IsTargetValid(Target target)
        {
            return target == Target.WINDOW || target == Target.DISPLAYAGENT;
        }

        private bool IsSingleInstallationLogin()
        {
            // With zero or several installations the readable numbers would be ambiguous, so only
            // a count of exactly one passes.
            return _installationRepository.GetInstallationIDs().Count == 1;
        }

        private IInstallationFacade GetSingleInstallation()
        {
            // Only valid after IsSingleInstallationLogin has passed; First throws on an empty
            // list.
            return _installationRepository.GetInstallationFacade(_installationRepository.GetInstallationIDs().First());
        }

        private bool OpenCameraFromButtonSequence(int readableCameraID, Target target, int targetID, Target subTarget, int tileIndex)
        {
            var entityId = _entityIdForEntityNumber.GetEntityIDForCameraNumber(GetSingleInstallation().InstallationID, readableCameraID);
            if (entityId.Result == Error.OK)
            {
                return OpenEntityFromButtonSequence(entityId.ReturnValue, target, targetID, subTarget, tileIndex);
            }
            Log.Warn(nameof(OpenCameraFromButtonSequence), $"Failed to get camera ID from readable ID: {readableCameraID}: { entityId.Result }");
            return false;
        }

        private bool OpenPredefinedLayerFromButtonSequence(int readableLayerID, Target target, int targetID)
        {
            var entityId = _entityIdForEntityNumber.GetEntityIDForLayerNumber(GetSingleInstallation().InstallationID, readableLayerID);
            if (entityId.Result == Error.OK)
            {
                // Predefined layers always fill a whole window or wall, so no tile sub-target is
                // passed on.
                return OpenEntityFromButtonSequence(entityId.ReturnValue, target, targetID, Target.NONE, -1);
            }
            Log.Warn(nameof(OpenPredefinedLayerFromButtonSequence), $"Failed to get layer ID from readable ID: {readableLayerID}: { entityId.Result }");
            return false;
        }

        /// <summary>
        /// Temporary layers are not fetched from the server but taken from the built-in grid
        /// definitions; a dimension of zero or less is rejected.
        /// </summary>
        private bool OpenTemporaryLayerFromButtonSequence(int dimensionID, Target target, int targetID)
        {
            // Window and layer view models must be touched on the UI thread, so off-thread calls
            // are marshalled there and wait for the result.
            if (!_dispatcherWrapper.CheckAccess())
            {
                return (bool)_dispatcherWrapper.Invoke(new Func<int, Target, int, bool>(OpenTemporaryLayerFromButtonSequence), dimensionID, target, targetID);
            }
            if (dimensionID > 0)
            {
                var gridLayer = GetGridLayerEntityFromDefinitions(dimensionID);
                if (gridLayer != null)
                {
                    // Built-in definitions carry no installation, so the single logged-in one is
                    // assigned before opening.
                    gridLayer.InstallationID = GetSingleInstallation().InstallationID;
                    if (target == Target.WINDOW)
                    {
                        return OpenEntityInWindow(targetID, Target.NONE, -1, gridLayer);
                    }
                    return OpenEntityInDisplayAgent(gridLayer, targetID, gridLayer.InstallationID, Target.NONE, -1);
                }
            }
            Log.Warn(nameof(OpenTemporaryLayerFromButtonSequence), $"Failed to get temporary layer of dimension {dimensionID}");
            return false;
        }

        private bool OpenMapFromButtonSequence(int readableMapID, Target target, int targetID, Target subTarget, int tileIndex)
        {
            var entityId = _entityIdForEntityNumber.GetEntityIDForMapNumber(GetSingleInstallation().InstallationID, readableMapID);
            if (entityId.Result == Error.OK)
            {
                return OpenEntityFromButtonSequence(entityId.ReturnValue, target, targetID, subTarget, tileIndex);
            }
            Log.Warn(nameof(OpenMapFromButtonSequence), $"Failed to get map ID from readable ID: {readableMapID}: { entityId.Result }");
            return false;
        }

        private bool OpenWebpageFromButtonSequence(int readableWebpageID, Target target, int targetID, Target subTarget, int tileIndex)
        {
            var entityId = _entityIdForEntityNumber.GetEntityIDForWebpageNumber(GetSingleInstallation().InstallationID, readableWebpageID);
            if (entityId.Result == Error.OK)
            {
                return OpenEntityFromButtonSequence(entityId.ReturnValue, target, targetID, subTarget, tileIndex);
            }
            Log.Warn(nameof(OpenWebpageFromButtonSequence), $"Failed to get webpage ID from readable ID: {readableWebpageID}: { entityId.Result }");
            return false;
        }

        /// <summary>
        /// Built-in definition IDs are negative and tied to the dimension, e.g. dimension 1 maps to
        /// ID -10 and dimension 3 to -12. Returns null if none matches; on duplicates the last
        /// match wins.
        /// </summary>
        private static GridLayerEntity GetGridLayerEntityFromDefinitions(int dimensionID)
        {
            var entityId = -9 - dimensionID;
            GridLayerEntity returnEntity = null;
            var gridLayerDefinitions = GridLayerEntity.GetGridLayerDefinitions();
            foreach (var gridLayerEntity in gridLayerDefinitions)
            {
                if (gridLayerEntity.ID == entityId)
                {
                    returnEntity = gridLayerEntity;
                }
            }

            return returnEntity;
        }

        private bool OpenEntityFromButtonSequence(long entityID, Target target, int targetID, Target subTarget, int tileIndex)
        {
            // Window and layer view models must be touched on the UI thread, so off-thread calls
            // are marshalled there and wait for the result.
            if (!_dispatcherWrapper.CheckAccess())
            {
                return (bool)_dispatcherWrapper.Invoke(new Func<long, Target, int, Target, int, bool>(OpenEntityFromButtonSequence), entityID, target, targetID, subTarget, tileIndex);
            }
            var installation = GetSingleInstallation();
            var entityRes = installation.EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(entityID);
            if (entityRes.Result == Error.OK)
            {
                var entity = entityRes.ReturnValue;
                if (target == Target.WINDOW)
                {
                    return OpenEntityInWindow(targetID, subTarget, tileIndex, entity);
                }
                if (target == Target.DISPLAYAGENT)
                {
                    return OpenEntityInDisplayAgent(entity, targetID, installation.InstallationID, subTarget, tileIndex);
                }
            }
            else
            {
                Log.Warn(nameof(OpenEntityFromButtonSequence), $"Failed to retrieve entity with ID {entityID} from server.");
            }

            return false;
        }

        /// <summary>
        /// Built-in temporary layers (ID -10 or less) are matched by column and row count against
        /// non-predefined layers already open, so the same dimension is reused instead of opened
        /// twice; other entities are matched by installation and ID. An existing match is brought
        /// to the front, otherwise a new layer is shown.
        /// </summary>
        private bool OpenEntityInWindow(int windowID, HeavyweightEntity entity, VmsWindowViewModel windowVm)
        {
            GridLayerViewModel existingLayer = null;
            if (entity.Type == EntityType.GRIDLAYER && entity.ID <= -10)
            {
                if (entity is GridLayerEntity gridEntity)
                {
                    foreach (var layerVm in windowVm.SurveillenceModeGridLayers.GridLayerViewModels)
                    {
                        if (!layerVm.IsPredefinedLayer
                            && layerVm.NumColums == gridEntity.NumberColums
                            && layerVm.NumRows == gridEntity.NumberRows)
                        {
                            existingLayer = layerVm;
                        }
                    }
                }
            }
            else
            {
                existingLayer = windowVm.SurveillenceModeGridLayers.GetGridLayerViewModel(entity.InstallationID, entity.ID);
            }

            if (existingLayer != null)
            {
                windowVm.SurveillenceModeGridLayers.BringToFront(existingLayer.InstallationID, existingLayer.EntityID);
            }
            else
            {
                var vm = GridLayerViewModel.CreateGridLayer(entity, null, false);
                _applicationViewModel.ShowGridLayer(vm, DisplayMode.INSURVEILLANCE, windowID);
            }

            return true;
        }

        /// <summary>
        /// Window numbers refer to WindowIndex; an unknown window yields false.
        /// </summary>
        internal bool OpenEntityInWindow(int windowID, Target subTarget, int tileIndex, HeavyweightEntity entity)
        {
            var windowVm = _applicationViewModel.AllWindows.FirstOrDefault(item => item.WindowIndex == windowID);
            if (windowVm != null)
            {
                if (subTarget == Target.TILE)
                {
                    return OpenEntityInTile(tileIndex, entity, windowVm);
                }
                return OpenEntityInWindow(windowID, entity, windowVm);
            }

            return false;
        }

        private static bool OpenEntityInTile(int tileIndex, HeavyweightEntity entity, VmsWindowViewModel windowVm)
        {
            // Readable tile numbers start at 1, so 0 or negative numbers are rejected before
            // conversion.
            if (tileIndex > 0)
            {
                // 1-based index starting from left upper tile for readable index
                // 0-based index starting from left upper tile for internal uses
                tileIndex--;
                var layerVm = windowVm.SurveillenceModeGridLayers.SelectedGridLayerViewModel;
                if (IsReplaceGridObjectAllowed(layerVm, tileIndex))
                {
                    layerVm.ReplaceGridObject(entity.InstallationID, entity.ID, tileIndex, true, null);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Refuses when no layer is selected or the tile index is past the grid element count. A
        /// predefined layer accepts a replacement only if it is unlocked or the tile is one of its
        /// focus or alarm tiles; other layers always accept.
        /// </summary>
        private static bool IsReplaceGridObjectAllowed(GridLayerViewModel layerVm, int tileIndex)
        {
            if (layerVm == null)
            {
                return false;
            }
            if (layerVm.GridLayerEntity.GridElements.Count < tileIndex + 1 )
            {
                return false;
            }
            var indexInsideGridElements = GridElement.FindIndexForPosition(tileIndex, layerVm.GridLayerEntity.GridElements);
            var gridElement = layerVm.GridLayerEntity.GridElements[(int)indexInsideGridElements];
            if (layerVm.IsPredefinedLayer)
            {
                var isUnlockedLayer = layerVm.IsPredefinedLayer && !layerVm.IsLockedLayer;
                var isFocusTileOfChangeableLayer = layerVm.IsPredefinedLayer && IsFocusTileGridElement(layerVm, gridElement);
                var isAlarmTileAndPredefinedLayer = layerVm.IsPredefinedLayer && IsAlarmTileGridElement(layerVm, gridElement);
                return isUnlockedLayer || isFocusTileOfChangeableLayer || isAlarmTileAndPredefinedLayer; // focus (and alarm tile to define which alarm tile shows first) of a predefined layer can be changed
            }
            return true;
        }

        private static bool IsFocusTileGridElement(GridLayerViewModel layerVm, GridElement gridElement)
        {
            return layerVm.GridLayerEntity.FocusTileGridElements.Any(t => AreGridElementsInSameLocation(gridElement, t));
        }

        private static bool IsAlarmTileGridElement(GridLayerViewModel layerVm, GridElement gridElement)
        {
            return layerVm.GridLayerEntity.AlarmTileGridElements.Any(t => AreGridElementsInSameLocation(gridElement, t));
        }

        /// <summary>
        /// Grid elements count as the same tile when column and row indices match, whatever their
        /// other properties.
        /// </summary>
        private static bool AreGridElementsInSameLocation(GridElement gridElementA, GridElement gridElementB)
        {
            return gridElementA.ColumIndex == gridElementB.ColumIndex && gridElementA.RowIndex == gridElementB.RowIndex;
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private bool OpenEntityInDisplayAgent(HeavyweightEntity entity, int displayAgentNumber, Guid installationID, Target subTarget, int tileIndex)
        {
            var handler = _videoWallRepository.GetInstanceByDisplayModuleNumber(installationID, displayAgentNumber);
            if (handler != null)
            {
                // Starts as a value that is not kOKCode, so a sub-target other than TILE or NONE
                // reports failure.
                var error = unchecked((ErrorCode)(-1));
                if (subTarget == Target.TILE)
                {
                    error = handler.SendEntityToVideowallLocalTile(installationID, entity.ID, tileIndex);
                }
                else if (subTarget == Target.NONE)
                {
                    if (entity.Type == EntityType.GRIDLAYER)
                    {
                        error = handler.SendLayerToVideowall(entity as GridLayerEntity);
                    }
                    else
                    {
                        // The video wall only takes layers, so a single entity is wrapped in a 1x1
                        // layer.
                        var gridLayer = GridLayerEntity.Create1X1Layer(entity, null);
                        error = handler.SendLayerToVideowall(gridLayer);
                    }
                }
                return error == ErrorCode.kOKCode;
            }

            Log.Info(nameof(OpenEntityInDisplayAgent), $"No video wall module for DisplayAgentNumber {displayAgentNumber} found.");
            return false;
        }

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(JoystickButtonSequenceHandler));
    }
}
