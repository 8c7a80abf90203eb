/*
 * Builds grid cell view models for entities, media agents and triggered alarms, with subclasses
 * supplying the concrete camera and empty view models through Create and
 * CreateEmptyGridObjectViewModel. The entity overloads look at the entity's type and at the
 * requested DetailedAlarmviewType to choose a stream mode and an initialization call, then attach
 * a matching view and the grid position. The alarm overload turns a layer position into an alarm
 * view type and delegates to the six-argument overload. A null entity or media agent gives an
 * empty view model at the requested position. Initialization errors are only logged, and the
 * partly initialized model is still returned.
 */
using System;
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Map;
using SolneDor.Media;

namespace SolneDor.Controls
{
    /// <summary>
    /// <see cref="IGridObjectViewModelFactory"/>
    /// </summary>
    public abstract class BaseGridObjectViewModelFactory : IGridObjectViewModelFactory
    {
        /// <summary>
        /// GetCurrentMethod runs inside this class's static initializer, so the logger is keyed to
        /// BaseGridObjectViewModelFactory, and all subclasses share it.
        /// </summary>
        private static readonly Logger LOG = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// <see cref="IGridObjectViewModelFactory.CreateEmptyGridObjectViewModel"/>
        /// </summary>
        /// <returns></returns>
        public abstract GridObjectViewModel CreateEmptyGridObjectViewModel();

        /// <summary>
        /// <see cref="IGridObjectViewModelFactory.Create"/>
        /// </summary>
        /// <param name="newCameraGridObject"></param>
        /// <returns></returns>
        protected abstract GridObjectViewModel Create(CameraGridObject newCameraGridObject);

        /// <summary>
        /// <see cref="IGridObjectViewModelFactory.CreateGridObjectViewModel(HeavyweightEntity,long,long,long)"/>
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="alarmEventID"></param>
        /// <param name="formNumber"></param>
        /// <param name="positionInLayer"></param>
        /// <returns></returns>
        public GridObjectViewModel CreateGridObjectViewModel(HeavyweightEntity entity, long alarmEventID, long formNumber, long positionInLayer)
        {
            LOG.Info("CreateGridObjectViewModel", "CreateGridObjectViewModel called");
            GridObjectViewModel newGridObjectViewModel = null;
            // The alarm is looked up in the entity's installation, and entity.InstallationID is
            // read before any null check, so this overload needs a non-null entity.
            TriggeredAlarm alarm = InstallationManager.GetInstance().AlarmManager.GetTriggeredAlarm(entity.InstallationID, alarmEventID);
            if (alarm != null)
            {
                // The alarm time as a long is passed to the measurement and mosaic views; the
                // single camera case passes -1 instead.
                long time = alarm.Time.DateTimeToLong();
                // Layer position picks the view: 0 gives MosaicWithoutAudio, 1 MosaicWithAudio, 2
                // SingleMeasurement and 3 SingleCamera. Any other value leaves the result null.
                // Every case passes a null grid object manager and configMode false.
                switch (positionInLayer)
                {
                    // SingleCamera falls into the final else branch of the six-argument overload,
                    // and because the manager is null, that branch builds a SubStream live camera
                    // that does not use the time argument.
                    case 3:
                        newGridObjectViewModel = this.CreateGridObjectViewModel(
                            entity,
                            null, /* Not past alarms to load */
                            false,
                            new GridPosition(
                                formNumber,
                                positionInLayer),
                            DetailedAlarmviewType.SingleCamera,
                            -1);
                        break;

                    case 2:
                        newGridObjectViewModel = this.CreateGridObjectViewModel(
                            entity,
                            null, /* Not past alarms to load */
                            false,
                            new GridPosition(
                                formNumber,
                                positionInLayer),
                            DetailedAlarmviewType.SingleMeasurement,
                            time);
                        break;

                    case 0:
                        newGridObjectViewModel = this.CreateGridObjectViewModel(
                            entity,
                            null, /* Not past alarms to load */
                            false,
                            new GridPosition(
                                formNumber,
                                positionInLayer),
                            DetailedAlarmviewType.MosaicWithoutAudio,
                            time);
                        break;

                    case 1:
                        newGridObjectViewModel = this.CreateGridObjectViewModel(
                            entity,
                            null, /* Not past alarms to load */
                            false,
                            new GridPosition(
                                formNumber,
                                positionInLayer),
                            DetailedAlarmviewType.MosaicWithAudio,
                            time);
                        break;

                    default: break;
                }
            }
            else
            {
                // When no alarm is found, the method logs and returns null instead of an empty
                // model.
                LOG.Error("CreateGridObjectViewModel", "Failed to get alarm with ID " + alarmEventID);
            }

            return newGridObjectViewModel;
        }

        /// <summary>
        /// <see cref="IGridObjectViewModelFactory.CreateGridObjectViewModel(MediaAgent,GridObjectManager,SolneDor.Base.GridPosition)"/>
        /// </summary>
        /// <param name="mediaAgent"></param>
        /// <param name="gridObjectManager"></param>
        /// <param name="mediaSourcePosition"></param>
        /// <returns></returns>
        public GridObjectViewModel CreateGridObjectViewModel(MediaAgent mediaAgent, GridObjectManager gridObjectManager, GridPosition mediaSourcePosition)
        {
            // With no media agent, an empty model at the requested position is returned and no
            // camera object is created.
            if(mediaAgent == null)
            { 
                return CreateEmptyGridObjectViewModel(mediaSourcePosition); 
            }

            LOG.Debug("CreateGridObjectViewModel", "CreateGridObjectViewModel(" + mediaAgent.CamName + "): OfflineCamera loaded");


            // The view model is created from the camera object before Init runs, which matches the
            // order used in every camera branch below.
            CameraGridObject newCameraGridObject = new CameraGridObjectImpl(mediaAgent); 
            GridObjectViewModel newGridObjectViewModel = this.Create(newCameraGridObject);

            // A failed Init is only logged; wiring and return still happen.
            Error error = newCameraGridObject.Init();
            if (error != Error.OK)
            {
                LOG.Error("CreateGridObjectViewModel", "BaseGridObjectViewModelFactory.CreateGridObjectViewModel(" + mediaAgent.CamName + "): " + error);
            }

            CameraGridObjectView cameraGridObjectView = new CameraGridObjectView();

            newGridObjectViewModel.GridObjectManager = gridObjectManager;
            newGridObjectViewModel.ContentWindow = cameraGridObjectView;
            // This overload always marks its result as ExportPreview, whatever the caller shows it
            // in.
            newGridObjectViewModel.TypeOfDetailedAlarmview = DetailedAlarmviewType.ExportPreview;
            newGridObjectViewModel.GridPositionProperty = mediaSourcePosition;

            return newGridObjectViewModel;
        }

        /// <summary>
        /// Creates a new empty <see cref="GridObjectViewModel"/> object.
        /// </summary>
        /// <param name="mediaSourcePosition">The layer position of the new object.</param>
        /// <returns>The new view model object</returns>
        private GridObjectViewModel CreateEmptyGridObjectViewModel(GridPosition mediaSourcePosition)
        {
            // The subclass builds the empty model; this helper only adds the position.
            GridObjectViewModel newGridObjectViewModel = this.CreateEmptyGridObjectViewModel();
            newGridObjectViewModel.GridPositionProperty = mediaSourcePosition;
            LOG.Debug("CreateGridObjectViewModel", "CreateGridObjectViewModel( Entity was null, Empty Camera loaded");
            return newGridObjectViewModel;
        }

        /// <summary>
        /// <see cref="IGridObjectViewModelFactory.CreateGridObjectViewModel(HeavyweightEntity,GridObjectManager,bool,SolneDor.Base.GridPosition,DetailedAlarmviewType,long)"/>
        /// </summary>
        /// <param name="entity">entity Parameter</param>
        /// <param name="gridObjectManager">gridObjectManager Parameter</param>
        /// <param name="configMode"> Parameter</param>
        /// <param name="mediaSourcePosition">mediaSourcePosition Parameter</param>
        /// <param name="detailedAlarmviewElementType">detailedAlarmviewElementType Parameter</param>
        /// <param name="alarmTime">alarmTime Parameter</param>
        /// <returns>returns GridObjectViewModel</returns>
        public GridObjectViewModel CreateGridObjectViewModel(HeavyweightEntity entity, GridObjectManager gridObjectManager, bool configMode, GridPosition mediaSourcePosition, DetailedAlarmviewType detailedAlarmviewElementType, long alarmTime)
        {
            GridObjectViewModel newGridObjectViewModel = null;

            // A null entity short-circuits to an empty model, so the type checks below can
            // dereference entity.
            if (entity == null)
            {
                return CreateEmptyGridObjectViewModel(mediaSourcePosition);
            }

            // The entity's own installation decides whether its type equals or derives from
            // CameraCapability. This check runs before the exact type comparisons for maps, video
            // wall layouts and web pages.
            if (InstallationManager.GetInstance().GetInstallation(entity.InstallationID).IsEqualOrSubtypeOf(EntityType.CameraCapability, entity.Type))
            {
                LOG.Debug("CreateGridObjectViewModel", "Entity " + entity.Name + "[ID: " + entity.ID + "]  is Camera or Audio");

                CameraGridObjectImpl cameraGridObject;
                Error error;
                // Both mosaic types use the Main stream and InitAlarmLoop from the alarm time.
                // Config mode, streaming mode and optical zoom are only handled in the final else
                // branch.
                if (detailedAlarmviewElementType == DetailedAlarmviewType.MosaicWithAudio || detailedAlarmviewElementType == DetailedAlarmviewType.MosaicWithoutAudio)
                {
                    // Creates a LiveCamera
                    cameraGridObject = new CameraGridObjectImpl(entity, StreamMode.Main);
                    newGridObjectViewModel = this.Create(cameraGridObject);

                    error = cameraGridObject.InitAlarmLoop(alarmTime, detailedAlarmviewElementType);
                }
                else if (detailedAlarmviewElementType == DetailedAlarmviewType.SingleMeasurement)
                {
                    // Creates a measurement camera
                    cameraGridObject = new CameraGridObjectImpl(entity, StreamMode.Main);
                    newGridObjectViewModel = this.Create(cameraGridObject);

                    // The measurement camera is initialised at the alarm time, with the fixed
                    // value 40 as the second argument.
                    error = cameraGridObject.Init(alarmTime, 40);
                }
                else
                {

                    // A non-null manager selects an archive camera on the Main stream. A null
                    // manager selects a live camera on the SubStream; for example, alarm layer
                    // position 3 passes null and ends up here.
                    if (gridObjectManager != null)
                    {
                        LOG.Debug("CreateGridObjectViewModel", "CreateGridObjectViewModel(" + entity.Name + "): ArchiveCamera loaded");

                        cameraGridObject = new CameraGridObjectImpl(entity, StreamMode.Main);
                        newGridObjectViewModel = this.Create(cameraGridObject);

                        if (newGridObjectViewModel != null)
                        {
                            // This assignment is repeated for all camera models below, so the
                            // archive case only sets the same manager twice.
                            newGridObjectViewModel.GridObjectManager = gridObjectManager;
                        }

                    }
                    else
                    {
                        LOG.Debug("CreateGridObjectViewModel", "CreateGridObjectViewModel(" + entity.Name + "): LiveCamera loaded");

                        cameraGridObject = new CameraGridObjectImpl(entity, StreamMode.SubStream);
                        newGridObjectViewModel = this.Create(cameraGridObject);


                    }

                    // Config mode is applied only in this branch, and it is set before Init runs.
                    cameraGridObject.IsConfigMode = configMode;

                    // Init is called through the GridObjectImpl type, not the camera type, and
                    // takes no time argument.
                    error = ((GridObjectImpl)cameraGridObject).Init();
                                 

                    // Streaming mode and optical zoom checks need the camera view model type.
                    // Other subclass results are logged and skip them.
                    CameraGridObjectViewModel temp = newGridObjectViewModel as CameraGridObjectViewModel;
                    if(temp != null)
                    { 
                        temp.CheckStreamingMode();
                        temp.CheckOpticalZoom();
                    }
                    else
                    {
                        LOG.Info("CreateGridObjectViewModel", "newGridObjectViewModel is not a CameraGridObjectViewModel");
                    }

                }

                // The error from whichever of the three init paths ran is logged here, and
                // processing continues.
                if (error != Error.OK)
                {
                    LOG.Error("CreateGridObjectViewModel", "CreateGridObjectViewModel(" + entity.Name + "): " + error );
                }

                // Every non-null camera model gets a new CameraGridObjectView, the caller's
                // manager and the requested alarm view type.
                if (newGridObjectViewModel != null)
                {
                    // Set up the class relationsships...
                    CameraGridObjectView cameraGridObjectView = new CameraGridObjectView();

                    newGridObjectViewModel.GridObjectManager = gridObjectManager;
                    newGridObjectViewModel.ContentWindow = cameraGridObjectView;
                    newGridObjectViewModel.TypeOfDetailedAlarmview = detailedAlarmviewElementType;
                }
            }
            else if (entity.Type == EntityType.GraphModuleServer)
            {
                // Map models are built directly, not through the subclass Create, and they receive
                // configMode.
                MapGridObject mapGridObj = new MapGridObject(entity);
                newGridObjectViewModel = new MapViewModel(mapGridObj, configMode);

                newGridObjectViewModel.GridObjectManager = gridObjectManager;
                MapView mapView = new MapView();

                // Set up the class relationsships...
                newGridObjectViewModel.ContentWindow = mapView;

                LOG.Debug("CreateGridObjectViewModel", "CreateGridObjectViewModel(" + entity.Name + "): Layout loaded");
            }
            else if (entity.Type == EntityType.VideowallScreenLayout)
            {
                // Video wall screen layouts also use MapView as their content window.
                VideowallScreenLayoutGridObject grid = new VideowallScreenLayoutGridObject(entity);
                newGridObjectViewModel = new VideowallScreenLayoutGridObjectViewModel(grid, configMode);
                newGridObjectViewModel.GridObjectManager = gridObjectManager;
                MapView mapView = new MapView();

                newGridObjectViewModel.ContentWindow = mapView;
                LOG.Debug("CreateGridObjectViewModel", "CreateGridObjectViewModel", "CreateGridObjectViewModel(" + entity.Name + "): VideowallScreenLayout loaded");
            }
            else if (entity.Type == EntityType.WebPage)
            {
                WebPageGridObject webPageGridObject = new WebPageGridObject(entity);
                // The web page model takes no configMode and gets its own web page view.
                newGridObjectViewModel = new WebPageGridObjectViewModel(webPageGridObject);

                newGridObjectViewModel.GridObjectManager = gridObjectManager;

                LOG.Debug("CreateGridObjectViewModel", "CreateGridObjectViewModel(" + entity.Name + "): WebPage loaded");

                WebPageGridObjectView webPageGridObjectView = new WebPageGridObjectView();
                // Set up the class relationsships...
                newGridObjectViewModel.ContentWindow = webPageGridObjectView;
            }
            else
            {
                // Type conversion is not possible... to less compatibility...
                Error error = new Error(ErrorCode.CameraViewNotSupportedEntityType);

                // For an unsupported type, the error object exists only for this log line, and
                // null is returned.
                LOG.Error("CreateGridObjectViewModel", "CreateGridObjectViewModel(" + entity.Name + "): " + error);
            }

            // Set up the class relationsships...
            if (newGridObjectViewModel != null)
            {
                // Position is set last, on whatever non-null model any branch produced.
                newGridObjectViewModel.GridPositionProperty = mediaSourcePosition;
            }

            return newGridObjectViewModel;
        }

        /// <summary>
        /// Creates a camera view model for playback at a given time and speed. Non-camera entities
        /// are logged and give null. After either branch, the result is cast directly to
        /// CameraGridObjectViewModel, so the subclass Create must return that type here, unlike the
        /// six-argument overload, which tests with as.
        /// </summary>
        public GridObjectViewModel CreateGridObjectViewModel(HeavyweightEntity entity, GridObjectManager gridObjectManager, GridPosition mediaSourcePosition, long time, float playbackspeed)
        {
            GridObjectViewModel newGridObjectViewModel = null;

            if (entity == null)
            {
                // Same as the private empty helper: the subclass model plus the position.
                newGridObjectViewModel = CreateEmptyGridObjectViewModel();
                newGridObjectViewModel.GridPositionProperty = mediaSourcePosition;
                LOG.Debug("CreateGridObjectViewModel", "CreateGridObjectViewModel( Entity was null, Empty Camera loaded");
                return newGridObjectViewModel;
            }

            if (InstallationManager.GetInstance().GetInstallation(entity.InstallationID).IsEqualOrSubtypeOf(EntityType.CameraCapability, entity.Type))
            {
                LOG.Debug("CreateGridObjectViewModel", "Entity " + entity.Name + "[ID: " + entity.ID + "]  is Camera or Audio");

                CameraGridObject cameraGridObject;
                Error error;
                // An archive camera on the Main stream starts at time with playbackspeed. A live
                // camera on the SubStream ignores both values. Config mode is forced off either
                // way.
                if (gridObjectManager != null)
                {
                    LOG.Debug("CreateGridObjectViewModel", "CreateGridObjectViewModel(" + entity.Name + "): ArchiveCamera loaded");

                    cameraGridObject = new CameraGridObjectImpl(entity, StreamMode.Main);
                    newGridObjectViewModel = this.Create(cameraGridObject);
                    ((CameraGridObjectImpl)cameraGridObject).IsConfigMode = false;
                    error = cameraGridObject.Init(time, playbackspeed);


                }
                else
                {
                    LOG.Debug("CreateGridObjectViewModel", "CreateGridObjectViewModel(" + entity.Name + "): LiveCamera loaded");

                    cameraGridObject = new CameraGridObjectImpl(entity, StreamMode.SubStream);
                    newGridObjectViewModel = this.Create(cameraGridObject);
                    ((CameraGridObjectImpl)cameraGridObject).IsConfigMode = false;
                    error = cameraGridObject.Init();

                }

                ((CameraGridObjectViewModel)newGridObjectViewModel).CheckStreamingMode();
                ((CameraGridObjectViewModel)newGridObjectViewModel).CheckOpticalZoom();

                // Streaming and zoom checks have already run at this point, even if Init failed.
                if (error != Error.OK)
                {
                    LOG.Error("CreateGridObjectViewModel", "CreateGridObjectViewModel(" + entity.Name + "): " + error);
                }

                // Set up the class relationsships...
                newGridObjectViewModel.GridObjectManager = gridObjectManager;
                CameraGridObjectView cameraGridObjectView = new CameraGridObjectView();
                newGridObjectViewModel.ContentWindow = cameraGridObjectView;
                // Every camera model from this overload is marked ExportPreview.
                newGridObjectViewModel.TypeOfDetailedAlarmview = DetailedAlarmviewType.ExportPreview;
            }
            else
            {
                // Type conversion is not possible... to less compatibility...
                Error error = new Error(ErrorCode.CameraViewNotSupportedEntityType);

                LOG.Error("CreateGridObjectViewModel", "CreateGridObjectViewModel(" + entity.Name + "): " + error);
            }

            // Set up the class relationsships...
            if (newGridObjectViewModel != null)
            {
                newGridObjectViewModel.GridPositionProperty = mediaSourcePosition;
            }

            return newGridObjectViewModel;
        }
    }
}
