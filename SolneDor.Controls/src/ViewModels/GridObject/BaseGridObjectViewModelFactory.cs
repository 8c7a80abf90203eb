/*
 * Builds the view model for one grid tile from a heavyweight entity. Devices (camera or audio) get
 * a camera grid object from the injected ICameraGridObjectFactory. The subclass wraps that object
 * through Create, and it is then initialised for live, archive, playback or detailed-alarm
 * viewing. Other entity types go to the first of the fixed creators whose SupportedEntityType
 * matches, and a null entity yields the subclass's empty view model. The alarm entry points look
 * up a triggered alarm and map a tile corner to a DetailedAlarmviewType before calling the general
 * builder. The builders end by setting the tile's GridPosition when a view model exists.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Archive;
using SolneDor.Controls.GridObjects;
using SolneDor.Media;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.ViewModels.GridObject
{
    /// <summary>
    /// Abstract class for things common to all UI implementations of GridObjectViewModelFactorys
    /// </summary>
    public abstract class BaseGridObjectViewModelFactory : IGridObjectViewModelFactory
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ICameraGridObjectFactory _cameraGridObjectFactory;
        /// <summary>
        /// Fixed list of creators for non-device entities. The search runs in array order and the
        /// first matching type wins; each of the five handles a different EntityType.
        /// </summary>
        private readonly IEnumerable<IGridObjectViewModelCreator> _creators;

        public BaseGridObjectViewModelFactory(ICameraGridObjectFactory cameraGridObjectFactory)
        {
            // Null is rejected here so every device path can call the factory without further
            // checks.
            _cameraGridObjectFactory = cameraGridObjectFactory ??
                                       throw new ArgumentNullException(nameof(cameraGridObjectFactory));
            _creators = new IGridObjectViewModelCreator[]
            {
                new GridObjectViewModelCreatorMap(),
                new GridObjectViewModelCreatorAdvancedMap(),
                new GridObjectViewModelCreatorVideowallLayout(),
                new GridObjectViewModelCreatorWebPage(),
                new GridObjectViewModelCreatorPatrol()
            };
        }

        /// <summary>
        /// Subclass hook for a placeholder tile, used whenever the entity is null.
        /// </summary>
        public abstract GridObjectViewModel CreateEmptyGridObjectViewModel();
        /// <summary>
        /// Subclass hook that wraps a camera grid object in a view model; it is always called
        /// before that object's Init runs.
        /// </summary>
        protected abstract GridObjectViewModel Create(ICameraGridObject newCameraGridObject);

        /// <summary>
        /// Alarm entry point: resolves the alarm event ID to its trigger time, then delegates to
        /// CreateDetailedAlarmGridObjectViewModel. When the installation has no triggered alarm
        /// with that ID, it logs an error and returns null.
        /// </summary>
        public GridObjectViewModel CreateGridObjectViewModel(
            HeavyweightEntity entity,
            long alarmEventID,
            long formNumber,
            long positionInLayer)
        {
            Log.Info(nameof(CreateGridObjectViewModel), "CreateGridObjectViewModel called");
            GridObjectViewModel newGridObjectViewModel = null;
            var triggeredalarm = InstallationManager.GetInstance().AlarmManager.GetTriggeredAlarm(entity.InstallationID, alarmEventID);

            if (triggeredalarm != null)
            {
                // The trigger time is passed on as a long, the form the camera grid object's Init
                // takes.
                var alarmEventTime = TimeConversion.DateTimeToLong(triggeredalarm.Time);
                newGridObjectViewModel = CreateDetailedAlarmGridObjectViewModel(entity, alarmEventTime, formNumber, positionInLayer);
            }
            else
            {
                Log.Error(nameof(CreateGridObjectViewModel), "Failed to get alarm with ID " + alarmEventID);
            }
            return newGridObjectViewModel;
        }

        /// <summary>
        /// Maps a corner of the detailed-alarm layout to a view type: UpperRight is the previous
        /// alarm, BottomRight the trigger alarm, UpperLeft live and BottomLeft the next alarm. Any
        /// other position matches no case and returns null. All four corners pass no grid object
        /// manager and configMode false.
        /// </summary>
        public GridObjectViewModel CreateDetailedAlarmGridObjectViewModel(
            HeavyweightEntity entity,
            long alarmEventTime,
            long formNumber,
            long positionInLayer)
        {
            Log.Info(nameof(CreateGridObjectViewModel), "CreateGridObjectViewModel called");
            GridObjectViewModel newGridObjectViewModel = null;

            switch (positionInLayer)
            {
                // The previous alarm receives -1 as its time, while the other three corners pass
                // the trigger time. Previousalarm is not among the types IsDetailAlarmType
                // accepts, so with no manager and archive false this tile takes the live-stream
                // branch of the general builder.
                case (long)MediaSourcePosition.UpperRight:
                    {
                        // previous alarm
                        newGridObjectViewModel = CreateGridObjectViewModel(
                            entity,
                            null,
                            false,
                            new GridPosition(formNumber, positionInLayer),
                            DetailedAlarmviewType.Previousalarm,
                            -1);
                    }
                    break;
                case (long)MediaSourcePosition.BottomRight:
                    {
                        // trigger alarm
                        newGridObjectViewModel = CreateGridObjectViewModel(
                            entity,
                            null,
                            false,
                            new GridPosition(formNumber, positionInLayer),
                            DetailedAlarmviewType.Triggeralarm,
                            alarmEventTime);
                    }
                    break;
                case (long)MediaSourcePosition.UpperLeft:
                    {
                        // live
                        newGridObjectViewModel = CreateGridObjectViewModel(
                            entity,
                            null,
                            false,
                            new GridPosition(formNumber, positionInLayer),
                            DetailedAlarmviewType.Live,
                            alarmEventTime);
                    }
                    break;
                case (long)MediaSourcePosition.BottomLeft:
                    {
                        // next alarm
                        newGridObjectViewModel = CreateGridObjectViewModel(
                            entity,
                            null,
                            false,
                            new GridPosition(formNumber, positionInLayer),
                            DetailedAlarmviewType.Nextalarm,
                            alarmEventTime);
                    }
                    break;
            }
            return newGridObjectViewModel;
        }

        /// <summary>
        /// Placeholder tile placed at the requested position.
        /// </summary>
        private GridObjectViewModel CreateEmptyGridObjectViewModel(GridPosition mediaSourcePosition)
        {
            var newGridObjectViewModel = CreateEmptyGridObjectViewModel();
            newGridObjectViewModel.GridPosition = mediaSourcePosition;
            Log.Debug(nameof(CreateGridObjectViewModel),
                nameof(CreateGridObjectViewModel) + "( Entity was null, Empty Camera loaded");
            return newGridObjectViewModel;
        }

        /// <summary>
        /// General builder. Devices take one of three routes. Next, live and trigger alarm types
        /// open an archive stream and Init with the alarm time. Otherwise a non-null manager or
        /// archive true opens an archive stream, and anything else a live one, both with a plain
        /// Init. Non-device entities go to the creators.
        /// </summary>
        public GridObjectViewModel CreateGridObjectViewModel(
            HeavyweightEntity entity,
            IGridObjectManager gridObjectManager,
            bool configMode,
            GridPosition mediaSourcePosition,
            DetailedAlarmviewType detailedAlarmviewElementType,
            long alarmTime,
            bool archive = false)
        {
            if (entity == null)
                return CreateEmptyGridObjectViewModel(mediaSourcePosition);

            GridObjectViewModel newGridObjectViewModel;
            // The installation decides whether the entity's type is Device or a subtype of it;
            // only those get camera grid objects.
            if (InstallationManager.GetInstance().GetInstallation(entity.InstallationID).IsEqualOrSubtypeOf(EntityType.Device, entity.Type))
            {
                // Camera or Audio
                Log.Debug(nameof(CreateGridObjectViewModel), "Entity " + entity.Name + "[ID: " + entity.ID + "]  is Camera or Audio");
                SolneDor.Base.Error err;
                if (IsDetailAlarmType(detailedAlarmviewElementType))
                {
                    // Here the view model is created straight from the factory output, so
                    // IsConfigMode is not set and the streaming and zoom checks are not run,
                    // unlike the branch below.
                    var newCameraGridObject = _cameraGridObjectFactory.CreateCameraGridObject(entity, StreamMode.Archive, null);
                    newGridObjectViewModel = Create(newCameraGridObject);
                    // Init runs after Create, so the view model already wraps the object when
                    // initialisation starts.
                    err = newCameraGridObject.Init(alarmTime, detailedAlarmviewElementType);
                }
                else
                {
                    // On the archive branch the manager is also forwarded to the view model, but
                    // it is assigned again further down for both branches.
                    if (gridObjectManager != null || archive) // archive
                        err = GetNewCameraGridObject(entity, StreamMode.Archive, "ArchiveCamera loaded", out newGridObjectViewModel, configMode, gridObjectManager).Init();
                    else // live
                        err = GetNewCameraGridObject(entity, StreamMode.Live, "LiveCamera loaded", out newGridObjectViewModel, configMode).Init();

                    // Runs only for the live and archive branch; a view model that is not a camera
                    // view model just logs at info level.
                    CheckStreamingAndOpticalZoom(newGridObjectViewModel);
                }

                // A failed Init is only logged; the view model is still configured and returned.
                if (err != SolneDor.Base.Error.OK)
                    Log.Error(nameof(CreateGridObjectViewModel), "CreateGridObjectViewModel(" + entity.Name + "): " + err);

                // Every device tile gets its own new CameraGridObjectView as content.
                // GridObjectManager is overwritten with the argument, so a null manager clears any
                // value set earlier.
                if (newGridObjectViewModel != null)
                {
                    var userCam = new CameraGridObjectView();
                    newGridObjectViewModel.GridObjectManager = gridObjectManager;
                    newGridObjectViewModel.ContentWindow = userCam;
                    newGridObjectViewModel.TypeOfDetailedAlarmview = detailedAlarmviewElementType;
                }
            }
            else
            {
                // Null when no creator supports the type; SetGridObjectPosition logs that case.
                newGridObjectViewModel = GetGridObjectFromCreator(entity, gridObjectManager, configMode);
            }

            newGridObjectViewModel = SetGridObjectPosition(entity, mediaSourcePosition, newGridObjectViewModel);
            return newGridObjectViewModel;
        }

        /// <summary>
        /// Sets the position if a view model exists, otherwise logs which entity failed. It returns
        /// its input unchanged so callers can assign the result directly.
        /// </summary>
        private static GridObjectViewModel SetGridObjectPosition(HeavyweightEntity entity, GridPosition mediaSourcePosition, GridObjectViewModel newGridObjectViewModel)
        {
            if (newGridObjectViewModel != null)
            {
                newGridObjectViewModel.GridPosition = mediaSourcePosition;
            }
            else
            {
                Log.Error(nameof(SetGridObjectPosition), $"Could not create {nameof(GridObjectViewModel)} for {entity.Name} of type {entity.Type}");
            }

            return newGridObjectViewModel;
        }

        private GridObjectViewModel GetGridObjectFromCreator(HeavyweightEntity entity, IGridObjectManager gridObjectManager, bool configMode)
        {
            GridObjectViewModel newGridObjectViewModel = null;
            // Linear search in array order; the break keeps the first match.
            foreach (var creator in _creators)
            {
                if (entity.Type == creator.SupportedEntityType)
                {
                    newGridObjectViewModel = creator.Create(entity, gridObjectManager, configMode);
                    break;
                }
            }
            return newGridObjectViewModel;
        }

        /// <summary>
        /// Only camera view models have a streaming mode and optical zoom to check. The subclass
        /// may return an empty view model instead, which lands in the else branch.
        /// </summary>
        private static void CheckStreamingAndOpticalZoom(GridObjectViewModel newGridObjectViewModel)
        {
            CameraGridObjectViewModel camGridObjectViewModel = newGridObjectViewModel as CameraGridObjectViewModel;

            if (camGridObjectViewModel != null)
            {
                camGridObjectViewModel.CheckStreamingMode();
                camGridObjectViewModel.CheckOpticalZoom();
            }
            else
            {
                Log.Info(nameof(CheckStreamingAndOpticalZoom), nameof(newGridObjectViewModel) + " is not a " + nameof(CameraGridObjectViewModel));
            }
        }

        /// <summary>
        /// True for Nextalarm, Live and Triggeralarm; Previousalarm, Default and any other value
        /// give false.
        /// </summary>
        private static bool IsDetailAlarmType(DetailedAlarmviewType detailedAlarmviewElementType)
        {
            return detailedAlarmviewElementType == DetailedAlarmviewType.Nextalarm
                   || detailedAlarmviewElementType == DetailedAlarmviewType.Live
                   || detailedAlarmviewElementType == DetailedAlarmviewType.Triggeralarm;
        }

        /// <summary>
        /// Interface-typed wrapper over the general builder, with archive left at false.
        /// </summary>
        public IGridObjectViewModel CreateIGridObjectViewModel(
            HeavyweightEntity entity,
            IGridObjectManager gridObjectManager,
            bool configMode,
            GridPosition mediaSourcePosition,
            DetailedAlarmviewType detailedAlarmviewElementType,
            long alarmTime)
        {
            return CreateGridObjectViewModel(entity, gridObjectManager, configMode, mediaSourcePosition, detailedAlarmviewElementType, alarmTime);
        }

        /// <summary>
        /// Playback builder. A non-null manager opens an archive stream initialised with the start
        /// time and playback speed; otherwise a live stream gets a plain Init. Config mode is
        /// always false and the view type is Default. Non-device entities are not built: a
        /// NotImplemented error is logged and null is returned.
        /// </summary>
        public GridObjectViewModel CreateGridObjectViewModel(
            HeavyweightEntity entity,
            IGridObjectManager gridObjectManager,
            GridPosition mediaSourcePosition,
            long time,
            float playbackspeed)
        {
            GridObjectViewModel newGridObjectViewModel = null;
            // Same placeholder handling as CreateEmptyGridObjectViewModel(GridPosition).
            if (entity == null)
            {
                newGridObjectViewModel = CreateEmptyGridObjectViewModel();
                newGridObjectViewModel.GridPosition = mediaSourcePosition;
                Log.Debug(nameof(CreateGridObjectViewModel),
                    nameof(CreateGridObjectViewModel) + "( Entity was null, Empty Camera loaded");
                return newGridObjectViewModel;
            }

            if (InstallationManager.GetInstance().GetInstallation(entity.InstallationID).IsEqualOrSubtypeOf(EntityType.Device, entity.Type))
            {
                // Camera or Audio
                Log.Debug(nameof(CreateGridObjectViewModel), "Entity " + entity.Name + "[ID: " + entity.ID + "]  is Camera or Audio");
                SolneDor.Base.Error err;

                // The manager is not passed to GetNewCameraGridObject here; it is assigned after
                // Init below.
                if (gridObjectManager != null)
                    err = GetNewCameraGridObject(entity, StreamMode.Archive, "ArchiveCamera loaded", out newGridObjectViewModel, false).Init(time, playbackspeed);
                else // live
                    err = GetNewCameraGridObject(entity, StreamMode.Live, "LiveCamera loaded", out newGridObjectViewModel, false).Init();

                CheckStreamingAndOpticalZoom(newGridObjectViewModel);

                if (err != SolneDor.Base.Error.OK)
                    Log.Error(nameof(CreateGridObjectViewModel), "CreateGridObjectViewModel(" + entity.Name + "): " + err);

                newGridObjectViewModel.GridObjectManager = gridObjectManager;
                var userCam = new CameraGridObjectView();
                newGridObjectViewModel.ContentWindow = userCam;
                newGridObjectViewModel.TypeOfDetailedAlarmview = DetailedAlarmviewType.Default;
            }
            else
            {
                // The error object is built only for its text in the log.
                var err = new SolneDor.Base.Error(ErrorCode.NotImplemented);
                Log.Error(nameof(CreateGridObjectViewModel), "CreateGridObjectViewModel(" + entity.Name + "): " + err);
            }
            if (newGridObjectViewModel != null)
            {
                newGridObjectViewModel.GridPosition = mediaSourcePosition;
            }
            
            return newGridObjectViewModel;
        }

        /// <summary>
        /// Creates the camera grid object for the given stream mode, wraps it via Create and
        /// returns the object itself so the caller can pick the Init overload. The cast requires
        /// the factory to return a CameraGridObjectImpl; any other ICameraGridObject throws
        /// InvalidCastException. The manager is copied only when both it and the view model are
        /// non-null.
        /// </summary>
        private ICameraGridObject GetNewCameraGridObject(HeavyweightEntity entity, StreamMode streamMode, string loadedMode, out GridObjectViewModel newGridObjectViewModel, bool configMode, IGridObjectManager gridObjectManager = null)
        {
            Log.Debug(nameof(GetNewCameraGridObject), "(" + entity.Name + "): " + loadedMode);
            var newCameraGridObject = _cameraGridObjectFactory.CreateCameraGridObject(entity, streamMode, null);
            newGridObjectViewModel = Create(newCameraGridObject);
            ((CameraGridObjectImpl)newCameraGridObject).IsConfigMode = configMode;

            if (gridObjectManager != null && newGridObjectViewModel != null)
                newGridObjectViewModel.GridObjectManager = gridObjectManager;
            return newCameraGridObject;
        }
    }

}
