namespace SolneDor.BusinessLogic.VideoWall
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SolneDor.Base;
    using SolneDor.BusinessLogic.HeavyweightEntities;

    /// <summary>
    /// One video wall screen module as the client sends to it: a layer, or a single entity into one of its tiles. The
    /// screen is reached through its display agent (DisplayAgentInterface); one instance is kept per screen module.
    /// </summary>
    public class VideoWallInterface : IVideoWallInterface
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(VideoWallInterface));
        private static readonly Dictionary<long, VideoWallInterface> Instances = new Dictionary<long, VideoWallInterface>();

        private readonly VideowallScreenModuleEntity _screenModule;
        private readonly DisplayAgentInterface _displayAgent;

        /// <summary>
        /// Told when a screen shows another layer.
        /// </summary>
        public static Action<GridLayerEntity> OnVideowallScreenContentChanged;

        /// <summary>
        /// Told when a screen module can't be reached.
        /// </summary>
        public static Action<VideowallScreenModuleEntity> OnScreenModuleNotReachable;

        private VideoWallInterface(VideowallScreenModuleEntity screenModule, DisplayAgentInterface displayAgent)
        {
            _screenModule = screenModule;
            _displayAgent = displayAgent;
            _displayAgent.OnVideowallScreenContentChanged += layer => OnVideowallScreenContentChanged?.Invoke(layer);
        }

        public long ScreenModuleEnitityID => _screenModule.ID;

        public static VideoWallInterface GetInstance(VideowallScreenModuleEntity screenModule)
        {
            if (screenModule == null)
            {
                return null;
            }
            lock (Instances)
            {
                if (!Instances.TryGetValue(screenModule.ID, out var instance))
                {
                    var displayAgent = DisplayAgentInterface.GetInstance(screenModule);
                    if (displayAgent == null)
                    {
                        return null;
                    }
                    instance = new VideoWallInterface(screenModule, displayAgent);
                    Instances.Add(screenModule.ID, instance);
                }
                return instance;
            }
        }

        public static VideoWallInterface GetInstanceByModuleID(Guid installationID, long screenModuleID)
        {
            var entityAgent = InstallationManager.GetInstance().GetInstallation(installationID)?.EntityAgent;
            var screenModule = entityAgent?.GetHeavyweightEntityByID<VideowallScreenModuleEntity>(screenModuleID);
            return screenModule != null && screenModule.Result == Error.OK ? GetInstance(screenModule.ReturnValue) : null;
        }

        /// <summary>
        /// The screen module that the current user's profile maps the client's display (window) number to.
        /// </summary>
        public static VideoWallInterface GetInstanceByDisplayModuleNumber(Guid installationID, int clientDisplayNumber)
        {
            var profile = InstallationManager.GetInstance().GetInstallation(installationID)?.CurrentUserProfile;
            var mapping = profile?.DisplayMappings?.FirstOrDefault(candidate => candidate.PopUpDisplay == clientDisplayNumber);
            return mapping != null ? GetInstanceByModuleID(installationID, mapping.DisplayModuleID) : null;
        }

        /// <summary>
        /// The screen module that the installation's entity numbering gives the number (a keyboard's monitor number).
        /// </summary>
        public static VideoWallInterface GetInstanceByTileNumber(Guid installationID, int tileNumber)
        {
            return EntityNumberHelper.GetEntityIDForDisplayAgentNumber(installationID, tileNumber, out var screenModuleID) == ErrorCode.OK
                ? GetInstanceByModuleID(installationID, screenModuleID)
                : null;
        }

        /// <summary>
        /// Shows an alarm on the displays with the numbers (the entity numbering of the screen modules): a triggered
        /// alarm (event ID above 0) as its alarm layer, else the alarm scenario itself. The last error of a display is
        /// returned.
        /// </summary>
        public static ErrorCode ShowAlarmOnVideowallDisplay(Guid installationID, long alarmScenarioID, long alarmEventID, List<int> clientDisplayNumbers)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(installationID);
            var scenario = installation?.EntityAgent?.GetLightweightEntity(alarmScenarioID);
            var alarm = installation?.AlarmAgent?.GetAlarmScenario(alarmScenarioID);
            if (scenario == null || alarm == null)
            {
                return ErrorCode.ObjectNotFound;
            }

            var result = ErrorCode.OK;
            foreach (var number in clientDisplayNumbers)
            {
                var display = GetInstanceByTileNumber(installationID, number);
                var error = display == null
                    ? ErrorCode.ErrorVideoWallInterfaceWithEntityNumberNotFoundOrNotDefined
                    : alarmEventID > 0
                        ? display._displayAgent.SendLayerToVideowall(GridLayerEntity.CreateAlarmGridLayer(scenario, alarm, alarmEventID), installationID, alarmEventID)
                        : display.SendEntityToVideowall(installationID, alarmScenarioID);
                if (error != ErrorCode.OK)
                {
                    result = error;
                }
            }
            return result;
        }

        public static void MyDispose()
        {
            lock (Instances)
            {
                Instances.Clear();
            }
            DisplayAgentInterface.MyDispose();
        }

        public GridLayerEntity GetLayerFromVideowall()
        {
            return _displayAgent.GetLayerFromVideowall();
        }

        public ErrorCode SendLayerToVideowall(GridLayerEntity layerEntity)
        {
            return SendLayerToVideowall(layerEntity, Guid.Empty, -1);
        }

        /// <summary>The screen shows the layer, marked as showing the given alarm (no alarm: Guid.Empty, -1).</summary>
        public ErrorCode SendLayerToVideowall(GridLayerEntity layerEntity, Guid alarmInstallationID, long alarmID)
        {
            var result = _displayAgent.SendLayerToVideowall(layerEntity, alarmInstallationID, alarmID);
            if (result != ErrorCode.OK)
            {
                OnScreenModuleNotReachable?.Invoke(_screenModule);
            }
            return result;
        }

        /// <summary>The screen shows an empty layer.</summary>
        public ErrorCode ClearVideowall()
        {
            return SendLayerToVideowall(GridLayerDefinitions.CreateEmptyGridLayer());
        }

        public ErrorCode SendEntityToVideowall(Guid installationID, long entityID)
        {
            return SendEntityToVideowall(installationID, entityID, 0, string.Empty);
        }

        /// <summary>
        /// The entity goes into the tile with the given number (counted over all tiles of the screen's layer); a screen
        /// without a layer gets a layer of one tile.
        /// </summary>
        public ErrorCode SendEntityToVideowall(Guid installationID, long entityId, int tileNumber, string color)
        {
            var layer = GetLayerFromVideowall()?.CreateCopy();
            if (layer == null || layer.GridElements.Count == 0)
            {
                var entity = InstallationManager.GetInstance().GetInstallation(installationID)?.EntityAgent?.GetLightweightEntity(entityId);
                if (entity == null)
                {
                    Log.Info(nameof(SendEntityToVideowall), "Unknown entity " + entityId);
                    return ErrorCode.ObjectNotFound;
                }
                return SendLayerToVideowall(GridLayerEntity.Create1X1Layer(entity));
            }
            var tile = GridLayerEntity.FindGridElementForPosition(tileNumber, layer.GridElements) ?? layer.GridElements[0];
            tile.InstallationID = installationID;
            tile.ID = entityId;
            tile.BorderColor = color ?? string.Empty;
            return SendLayerToVideowall(layer);
        }

        /// <summary>
        /// The local tile index counts the tiles of the screen's own layer only.
        /// </summary>
        public ErrorCode SendEntityToVideowallLocalTile(Guid installationID, long entityID, int localTileIndex, string color)
        {
            return SendEntityToVideowall(installationID, entityID, localTileIndex, color);
        }
    }
}
