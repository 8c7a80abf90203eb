/*
 * Wraps one map-placed entity of an installation as a displayable object that carries its image,
 * name, availability, alarm state and layout settings. GetInstance builds it: it copies settings
 * from the LayoutElement, detects camera PTZ and zoom features, then calls Init. Init resolves the
 * lightweight entity, subscribes OnEntityChanged to the installation's event agent, and loads the
 * image and name. Later heavyweight events for the entity or its physical parent refresh image and
 * availability and raise StatusChangedEvent. UpdateEntity writes edited settings back into the
 * LayoutElement, and Dispose detaches the event handler so the event agent no longer holds and
 * calls this object.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ImageResources;
using Button = SolneDor.BusinessLogic.HeavyweightEntities.Button;

namespace SolneDor.Media
{
    public class MapObject : IDisposable
    {
        private static readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region private Member

        /// <summary>
        /// Guards Disposed so that concurrent Dispose calls remove the event handler only once.
        /// </summary>
        private object DisposeLock = new object();

        private bool AlarmMode;
        private bool Disposed;
        private Button Button;
        /// <summary>
        /// Set by LoadImage only when the entity's own image loaded and a corresponding entity was
        /// found; it supplies both the image and the name while status is positive.
        /// </summary>
        protected LightweightEntity CorrespondingEntity;
        private bool ShowLabelAlwaysProperty;
        /// <summary>
        /// Backing field of IsUnavailable; assigning it directly skips StatusChangedEvent.
        /// </summary>
        public bool IsUnavailableProperty;
        /// <summary>
        /// Called with this object whenever Visibility actually changes; Dispose sets it to null.
        /// </summary>
        public Action<MapObject> VisibilityChanged;
        private bool VisibilityProperty;
        private MapGridObject MapGridObject;
        /// <summary>
        /// Kept from Init so Dispose removes the handler from the same agent it was added to.
        /// </summary>
        private EventAgent EventAgent;
        #endregion

        #region public Members
        /// <summary>
        /// Filled by SetEntityName with either the entity's own name or the corresponding entity's
        /// name, depending on status and type.
        /// </summary>
        public string EntityName { get; private set; }
        #endregion

        /// <summary>
        /// This event is raised when the <see cref="AlarmMode"/> property changed.
        /// </summary>
        public event Action<bool> AlarmStateChangedEvent;

        /// <summary>
        /// This event is raised when the Status of the entity changed.
        /// </summary>
        public event Action StatusChangedEvent;

        #region public Properties

        /// <summary>
        /// True when a camera has both absolute pan and absolute tilt, or both continuous pan and
        /// continuous tilt; absolute pan with only continuous tilt gives false.
        /// </summary>
        public bool CanPTZ { get; private set; }
        /// <summary>
        /// Evaluated only when CanPTZ is false, so it stays false for PTZ cameras even if they can
        /// zoom.
        /// </summary>
        public bool CanZoom { get; private set; }
        public bool IsCamera { get; private set; }
        public bool SupportsPolygon { get; private set; }
        /// <summary>
        /// Polygon settings are copied from the LayoutElement in GetInstance and written back by
        /// UpdateEntity.
        /// </summary>
        public int PolygonTransparency { get; set; }
        public List<Point> PolygonPoints { get; set; }
        public Color PolygonColor { get; set; }


        public HeavyweightEntity Entity { get; protected set; }

        public LightweightEntity LightweightEntity { get; protected set; }

        public ImageSource EntityImage { get; set; }

        /// <summary>
        /// Non-button entities, and buttons whose Button reference was never set, count as
        /// licensed; a button is unlicensed when no license agent can be obtained or the agent
        /// rejects it.
        /// </summary>
        public bool IsLicensed
        {
            get
            {
                if (Entity.Type != EntityType.Button)
                {
                    return true;
                }

                if (Button == null)
                {
                    return true;
                }

                var licenseAgent = GetLicenseAgent();
                if (licenseAgent == null)
                {
                    return false;
                }

                return licenseAgent.IsButtonLicensed(Button);
            }
        }


        /// <summary>
        /// Returns null when the installation lookup throws; the exception is logged at Info level
        /// only.
        /// </summary>
        protected LicenseAgent GetLicenseAgent()
        {
            try
            {
                return InstallationManager.GetInstance().GetInstallation(Entity.InstallationID).LicenseAgent;
            }
            catch (Exception exp)
            {
                Log.Info("GetLicenseAgent", "Exception: " + exp);
            }
            return null;
        }

        public double Size { get; set; }

        public bool LabelVisibility { get; set; }

        public float RotationAngle { get; set; }

        /// <summary>
        /// FieldOfView starts at 90 in the constructor and is replaced by the layout value in
        /// GetInstance.
        /// </summary>
        public float CustomIconRotationAngle { get; set; }
        public float FieldOfView { get; set; }

        public bool Mirrored { get; set; }

        public bool ShowLabelAlways
        {
            get
            {
                return ShowLabelAlwaysProperty;
            }
            set
            {
                ShowLabelAlwaysProperty = value;
                // LabelVisibility follows this setting exactly, including when it is set by the
                // object initializer in GetInstance.
                if (ShowLabelAlwaysProperty)
                {
                    LabelVisibility = true;
                }
                else
                {                        
                    LabelVisibility = false;
                }
            }
        }               

        public bool IsConfigMode { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Every assignment raises StatusChangedEvent, even when the value is unchanged, so one
        /// ShowImageWithStatus pass can raise it more than once.
        /// </summary>
        public bool IsUnavailable
        {
            get
            {
                return IsUnavailableProperty;
            }

            set
            {
                IsUnavailableProperty = value;
                if (StatusChangedEvent != null)
                {
                    StatusChangedEvent();
                }
            }
        }

        #endregion


        #region constructor
        /// <summary>
        /// Sets defaults only; Entity and LightweightEntity stay null until Init, so members that
        /// read them cannot be used before GetInstance completes.
        /// </summary>
        public MapObject(MapGridObject mapGridObject, LayoutElement element)
        {
            FieldOfView = 90;
            LightweightEntity = null;
            Entity = null;
            EntityImage = null;
            LayoutElement = element;
            MapGridObject = mapGridObject;
            IsCamera = false;
            CanPTZ = false;
            IsUnavailable = false;
        }
        #endregion

        #region IDisposable 
        /// <summary>
        /// Idempotent: once Disposed is set, later calls return without touching the event agent.
        /// </summary>
        public void Dispose()
        {
            lock (DisposeLock)
            {
                if (Disposed)
                {
                    return;
                }
                EventAgent.HeavyweightEventReceived -= OnEntityChanged;                
                VisibilityChanged = null;
                Disposed = true;
            }
        }
        #endregion

        #region MapObject create by Heavyweight Entity

        /// <summary>
        /// Returns null for a null entity, a missing entity agent, a failed Init, or an entity type
        /// outside the listed kinds. The initializer needs a non-null layoutElement, and setting
        /// ShowLabelAlways there also sets LabelVisibility.
        /// </summary>
        public static MapObject GetInstance(MapGridObject mapGridObject, HeavyweightEntity ent, float rotationAngle, float customIconRotationAngle, bool mirrored, bool showLabelAlways, LayoutElement layoutElement)
        {
            if (ent == null)
            {
                Log.Error("GetInstance", "GetInstance called with ent = null");
                return null;
            }

            // The object initializer runs after the constructor, so layout values override the
            // constructor defaults, e.g. FieldOfView 90 becomes layoutElement.FieldOfView.
            var newInstance = new MapObject(mapGridObject, layoutElement)
            {
                RotationAngle = rotationAngle,
                CustomIconRotationAngle = customIconRotationAngle,
                Mirrored = mirrored,
                ShowLabelAlways = showLabelAlways,
                FieldOfView = layoutElement.FieldOfView,
                ShowFieldOfView = layoutElement.ShowFieldOfView,
                ShowCustomIcons = layoutElement.ShowCustomIcons,
                // Polygon
                SupportsPolygon = layoutElement.IsArea,
                PolygonPoints = layoutElement.PolygonPoints,
                PolygonTransparency = layoutElement.TransparencyLevel,
                PolygonColor = layoutElement.PolygonColor
            };

            var entityAgent = newInstance.GetEntityAgent(ent);
            if (entityAgent == null)
            {
                Log.Error("GetInstance", "EntityAgent = null");
                return null;
            }

            // Camera detection must precede Init, because LoadImage skips the entity image when
            // IsCamera is true and SetEntityName always uses the own name for cameras.
            if (entityAgent.IsEqualOrSubtypeOf(EntityType.VideoSource, ent.Type))
            {
                newInstance.IsCamera = true;
                var videoSourceEnt = ent as VideoSourceEntity;
                if (videoSourceEnt != null && videoSourceEnt.Features != null)
                {
                    var canPTZ = (videoSourceEnt.Features.CanAbsolutePan && videoSourceEnt.Features.CanAbsoluteTilt) ||
                        (videoSourceEnt.Features.CanContinuousPan && videoSourceEnt.Features.CanContinuousTilt);
                    newInstance.CanPTZ = canPTZ;
                    if(!canPTZ)
                    {
                        var canZoom = (videoSourceEnt.Features.CanAbsoluteZoom || videoSourceEnt.Features.CanContinuousZoom);
                        newInstance.CanZoom = canZoom;
                    }
                }
            }

            var error = newInstance.Init(ent);
            if (error != Error.OK)
            {
                Log.Info("GetInstance", "GetInstance(" + ent.Name + "): loaded with error " + error);
                return null;
            }

            // Each listed kind is accepted with a debug log; buttons also get the Button
            // reference, which IsLicensed needs, and any other type turns the result into null.
            if (entityAgent.IsEqualOrSubtypeOf(EntityType.VideoSource, ent.Type)
                 || EntityType.VideoInput == ent.Type
                 || EntityType.AlarmInput == ent.Type
                 || entityAgent.IsEqualOrSubtypeOf(EntityType.StorageDevice, ent.Type))
            {
                Log.Debug("GetInstance", "GetInstance(" + ent.Name + "): loaded");
            }
            else if (entityAgent.IsEqualOrSubtypeOf(EntityType.Door, ent.Type))
            {
                Log.Debug("GetInstance", "GetInstance(" + ent.Name + "): loaded");
            }
            else if (entityAgent.IsEqualOrSubtypeOf(EntityType.InputCollection, ent.Type))
            {
                Log.Debug("GetInstance", "GetInstance(" + ent.Name + "): loaded");
            }
            else if (ent.Type == EntityType.FirstSiPassInput || ent.Type == EntityType.FirstSiPassOutput || ent.Type == EntityType.FirstSiPassDoorAuthActivationInput
                || ent.Type == EntityType.SiPassDoorsetUsingDac2)
            {
                Log.Debug("GetInstance", "GetInstance(" + ent.Name + "): Input loaded");
            }
            else if (ent.Type == EntityType.Button)
            {
                newInstance.Button = newInstance.Entity as Button;
                // Buttons always support polygons, whatever layoutElement.IsArea said.
                newInstance.SupportsPolygon = true;
                Log.Debug("GetInstance", "GetInstance(" + ent.Name + "): Button loaded");
            }
            else
            {
                newInstance = null;
                error = new Error(ErrorCode.GeneralParameterInvalid);
                Log.Info("GetInstance", "GetInstance(" + ent.Name + "): " + error);
            }

            return newInstance;
        }

        /// <summary>
        /// Same pattern as GetLicenseAgent: an exception from the installation lookup yields null.
        /// </summary>
        protected IEntityAgent GetEntityAgent(HeavyweightEntity ent)
        {
            try
            {
                return InstallationManager.GetInstance().GetInstallation(ent.InstallationID).EntityAgent;
            }
            catch (Exception exp)
            {
                Log.Info("GetEntityAgent", "Exception: " + exp);
            }
            return null;
        }

        /// <summary>
        /// Returns null on lookup failure; Init treats that as an error.
        /// </summary>
        protected EventAgent GetEventAgent(HeavyweightEntity ent)
        {
            try
            {
                return InstallationManager.GetInstance().GetInstallation(ent.InstallationID).EventAgent;
            }
            catch (Exception exp)
            {
                Log.Info("GetEventAgent", "Exception: " + exp);
            }
            return null;
        }

        /// <summary>
        /// Order matters: Entity must be set before GetLightweightEntity reads its IDs,
        /// LightweightEntity must exist before LoadImage reads its inherited values, and LoadImage
        /// must run before SetEntityName because it sets CorrespondingEntity.
        /// </summary>
        protected virtual Error Init(HeavyweightEntity ent)
        {
            Entity = ent;
            if (Entity == null)
            {
                Log.Warn("MapObject.Init(HeavywightEntity)", "HeavyweightEntity is null");
                return Error.Unknown;
            }

            LightweightEntity = GetLightweightEntity();            
            if (LightweightEntity == null)
            {
                Log.Warn("MapObject.Init(HeavyweightEntity)", "LightweightEntity is null");
                return Error.Unknown;
            }

            // Visibility starts false, so this assignment raises VisibilityChanged.
            Visibility = true;

            var entityAgent = GetEntityAgent(Entity);
            EventAgent = GetEventAgent(Entity);

            if (EventAgent == null)
            {
                Log.Warn("MapObject.Init(HeavyweightEntity)", "EventAgent is null");
                return Error.Unknown;
            }

            EventAgent.HeavyweightEventReceived += OnEntityChanged;

            // ShowImageWithStatus inside LoadImage overwrites this with
            // LightweightEntity.InheritedEnabled.
            var isEnabled = entityAgent.IsEntityAndAllParentsEnabled(Entity.ID);
            IsEnabled = isEnabled;
            LoadImage();
            SetEntityName();

            return Error.OK;
        }

        protected LightweightEntity GetLightweightEntity()
        {
            LightweightEntity lwEnt = null;

            try
            {
                lwEnt = InstallationManager.GetLightweightEntity(Entity.InstallationID, Entity.ID);
            }
            catch (Exception exp)
            {
                Log.Info("GetLightweightEntity", "Exception: " + exp);
            }
            return lwEnt;
        }

        /// <summary>
        /// Cameras get no entity image here. A missing image falls back to the default picture, and
        /// in that case no corresponding entity is looked up.
        /// </summary>
        private void LoadImage()
        {
            if (!IsCamera && Entity != null)
            {
                EntityImage = GetImageSource(Entity);
                if (EntityImage == null)
                {
                    Log.Warn("LoadImage", string.Format("GetInstance({0}): Cannot load Background Image.", Entity.Name));
                    EntityImage = GetDefaultImageSource();
                }
                else
                {
                    long id;
                    if(EntityHelper.GetCorrespondingEntity(Entity.InstallationID, Entity.ID, out id) == Error.OK)
                    {
                        var tempLW = GetEntityAgent(Entity).GetLightweightEntity(id);
                        if(tempLW != null)
                        {
                            CorrespondingEntity = tempLW;
                        }
                    }
                }
            }

            // Runs for cameras too, so IsEnabled and IsUnavailable reflect the inherited status
            // from the start.
            ShowImageWithStatus(LightweightEntity.InheritedEnabled, LightweightEntity.InheritedStatus);
        }

        /// <summary>
        /// When DelegateUtils.CheckAccess reports false, the method re-runs itself through
        /// DelegateUtils.Invoke and returns that result, so the BitmapImage is built on the thread
        /// that passes the check.
        /// </summary>
        private ImageSource GetDefaultImageSource()
        {
            if (!DelegateUtils.CheckAccess())
            {
                return (ImageSource)DelegateUtils.Invoke(new Func<ImageSource>(GetDefaultImageSource));
            }

            var fileNotFoundImage = new System.Windows.Media.Imaging.BitmapImage();
            fileNotFoundImage.BeginInit();
            // Loads the fallback GIF through a WPF pack URI from the image resources assembly.
            fileNotFoundImage.UriSource = new Uri("pack://application:,,,/SolneDor.ImageResources;Component/Images/FileNotFound.gif");            
            fileNotFoundImage.EndInit();
            return fileNotFoundImage;
        }

        private ImageSource GetImageSource(Guid installationID, long mediaID)
        {
            return ImageCacheManager.GetUnscaledImageSource(installationID, mediaID, 64);
        }

        private ImageSource GetImageSource(HeavyweightEntity ent)
        {
            return GetImageSource(ent.InstallationID, ent.MediaID);
        }
        #endregion


        #region EventAgent Methodes

        /// <summary>
        /// Only events whose source is the entity itself or its physical parent pass this filter.
        /// </summary>
        protected bool IsInterestingEvent(HeavyweightEvent args)
        {
            if(args.SourceID == Entity.ID || args.SourceID == LightweightEntity.PhysicalParentID)
            {
                return true;
            }            
            return false;
        }

        /// <summary>
        /// Exceptions are caught and logged, so a failing refresh does not propagate back into the
        /// event agent's dispatch.
        /// </summary>
        protected void OnEntityChanged(HeavyweightEvent args)
        {
            try
            {
                if (args == null)
                {
                    return;
                }

                if (!IsInterestingEvent(args))
                {
                    return;
                }
                Log.Debug("OnEntityChanged", "***************************************************");
                Log.Debug("OnEntityChanged", "EntityChangedMapobject: " + args);
                Log.Debug("OnEntityChanged", string.Format("GetInstance({0}): Button reloaded", Entity.Name));
                Log.Debug("OnEntityChanged", "***************************************************");

                // Other event types pass the filter but cause no change.
                if (args is SolneDor.BusinessLogic.HeavyweightEvents.EntityChanged)
                {
                    HandleEntityChanged(args);
                }
                else if (args is SolneDor.BusinessLogic.HeavyweightEvents.EntityStatusChanged)
                {
                    HandleEntityStatusChanged(args);
                }
            }
            catch (Exception exp)
            {
                Log.Info("OnEntityChanged", "Exception: " + exp);
            }
        }

        /// <summary>
        /// The event's new status is stored on Entity and read by SetEntityName, while the image is
        /// redrawn from the lightweight entity's inherited status and enabled flag.
        /// </summary>
        private void HandleEntityStatusChanged(HeavyweightEvent args)
        {
            var entityStatusChanged = args as SolneDor.BusinessLogic.HeavyweightEvents.EntityStatusChanged;
            if (entityStatusChanged == null)
            {
                Log.Info("HandleEntityStatusChanged", "args is null");
                return;
            }

            Entity.Status = entityStatusChanged.NewStatus;
            

            ShowImageWithStatus(LightweightEntity.InheritedEnabled, LightweightEntity.InheritedStatus);
            SetEntityName();
            if (StatusChangedEvent != null)
            {
                StatusChangedEvent();
            }
        }

        /// <summary>
        /// Uses the entity's own name when status is zero or negative, or for input collections,
        /// doorsets and cameras. Otherwise it uses the corresponding entity's name, e.g. status 2
        /// with a corresponding entity named "Gate" gives "Gate". If that entity is missing,
        /// EntityName keeps its earlier value, which is null on the first call.
        /// </summary>
        protected void SetEntityName()
        {            
            if (Entity.Status <= 0 || Entity.Type == EntityType.InputCollection || Entity.Type == EntityType.SiPassDoorsetUsingDac2 || IsCamera)
            {            
                EntityName = Entity.Name;
            }
            else
            {
                if (CorrespondingEntity == null)
                {
                    Log.Info("OnEntityChanged", "CorrespondingEntity is null");
                    return;
                }

                EntityName = CorrespondingEntity.Name;
            }
        }

        /// <summary>
        /// Reloads the entity through the agent and stops with an error log if that fails; on
        /// success the display is refreshed from the lightweight entity's inherited values.
        /// </summary>
        private void HandleEntityChanged(HeavyweightEvent args)
        {
            var heavyWeightEntity = GetEntityAgent(Entity).GetHeavyweightEntityByID<HeavyweightEntity>(Entity.ID);
            if (heavyWeightEntity == null || heavyWeightEntity.Result != Error.OK)
            {
                Log.Error("OnEntityChanged", "Error getting the heavyweight Entity for: " + Entity.ID);
                return;
            }

            Log.Debug("OnEntityChanged", string.Format("GetInstance({0}): Button reloaded", Entity.Name));

            ShowImageWithStatus(LightweightEntity.InheritedEnabled, LightweightEntity.InheritedStatus);
            if (StatusChangedEvent != null)
            {
                StatusChangedEvent();
            }
        }

        /// <summary>
        /// A disabled entity only updates IsEnabled. When enabled, a negative status marks it
        /// unavailable, status 0 shows its own image, and a positive status shows the corresponding
        /// entity's image. Input collections keep their image and become available. Example: status
        /// 3 with no corresponding entity sets IsUnavailable true and leaves EntityImage unchanged.
        /// </summary>
        private void ShowImageWithStatus(bool enabled, int status)
        {
            if (CorrespondingEntity != null)
            {
                Log.Debug("ShowImageWithStatus", "Corresponding != null");
            }
            IsEnabled = enabled;
            if (enabled)
            {
                if (status < 0)
                {
                    if(Entity.Type == EntityType.SiPassDoorsetUsingDac2)
                    {
                        UpdateImageForSiPass();
                    }
                    IsUnavailable = true;
                }

                // Cameras with any non-negative status count as available, including positive
                // statuses that the branch below would otherwise judge.
                if (IsCamera && status >= 0)
                {
                    IsUnavailable = false;
                }

                if (status == 0)
                {
                    if (Entity.Type == EntityType.SiPassDoorsetUsingDac2)
                    {
                        UpdateImageForSiPass();
                    }
                    else
                    {
                        EntityImage = GetImageSource(Entity);
                    }
                    IsUnavailable = false;
                }
                else if (status > 0)
                {
                    if (Entity.Type != EntityType.InputCollection)
                    {
                        if (Entity.Type == EntityType.SiPassDoorsetUsingDac2)
                        {
                            UpdateImageForSiPass();
                        }
                        else if (CorrespondingEntity != null)
                        {
                            EntityImage = GetImageSource(CorrespondingEntity.InstallationID, CorrespondingEntity.MediaID);                            
                        }
                        else
                        {                            
                            IsUnavailable = true;
                            // Returning here keeps the IsUnavailable true set just above from
                            // being reset at the end of the branch.
                            return;
                        }
                    }                    
                    IsUnavailable = false;
                }
            }
        }

        /// <summary>
        /// Picks the image from the doorset's status-to-blob mapping that matches its current
        /// status. With no match and a negative status it uses a fixed failure media ID, and with
        /// no match otherwise it only logs. Whenever the image lookup returns null, EntityImage
        /// keeps its previous value.
        /// </summary>
        private void UpdateImageForSiPass()
        {
            var doorSet = Entity as SiPassDoorset;
            if (doorSet != null)
            {
                var doorState =
                    doorSet.GenericStatusBlobIdMappings.Find(
                        item => (int)item.Status == doorSet.Status);
                if (doorState != null)
                {
                    var blobImage = GetImageSource(Entity.InstallationID, doorState.BlobID);
                    if (blobImage != null)
                    {
                        EntityImage = blobImage;
                    }
                    else
                    {
                        Log.Warn("UpdateImageForSiPass", "No image available for blob-ID " + doorState.BlobID + " for entity with name " + Entity.Name + " and ID " + Entity.ID);
                    }
                }
                else if (doorSet.Status < 0)
                {
                    var failureImage = GetImageSource(Entity.InstallationID, 10060);
                    if (failureImage != null)
                    {                        
                        EntityImage = failureImage;
                    }
                    else
                    {
                        Log.Warn("UpdateImageForSiPass", "No image available for entity with name " + Entity.Name + " and ID " + Entity.ID);
                    }
                }
                else
                {
                    Log.Warn("UpdateImageForSiPass", "No doorState available for state: " + doorSet.Status + " for entity with name " + Entity.Name + " and ID " + Entity.ID);
                }
            }
        }

        #endregion        

        /// <summary>
        /// Only alarm IDs from the same installation that equal this entity's ID switch alarm mode
        /// on; duplicate IDs raise the event only once because SetAlarmMode ignores unchanged
        /// values.
        /// </summary>
        public virtual void SetAlarm(Guid installationID, IEnumerable<long> alarmCameraIDs)
        {
            if (Entity.InstallationID.Equals(installationID))
            {
                foreach (var currentAlarmCameraID in alarmCameraIDs)
                {
                    if (currentAlarmCameraID == Entity.ID)
                    {
                        SetAlarmMode(true);
                    }
                }
            }
        }

        /// <summary>
        /// Raises AlarmStateChangedEvent only if alarm mode was on.
        /// </summary>
        public virtual void EndAlarm()
        {
            SetAlarmMode(false);
        }

        /// <summary>
        /// Single place that changes AlarmMode, so subscribers see each transition exactly once.
        /// </summary>
        private void SetAlarmMode(bool newValue)
        {
            if (newValue != AlarmMode)
            {
                AlarmMode = newValue;
                if (AlarmStateChangedEvent != null)
                {
                    AlarmStateChangedEvent(AlarmMode);
                }
            }
        }

     
        private void RaiseVisibilityChanged()
        {
            if (VisibilityChanged != null)
            {
                VisibilityChanged(this);
            }
        }

        /// <summary>
        /// Raises VisibilityChanged only on a real change, so setting the same value twice notifies
        /// once.
        /// </summary>
        public bool Visibility
        {
            get
            {
                return VisibilityProperty;
            }
            set
            {
                if (VisibilityProperty != value)
                {
                    VisibilityProperty = value;
                    RaiseVisibilityChanged();
                }
            }
        }

        /// <summary>
        /// Copies the current settings into the LayoutElement; the label flag comes from
        /// LabelVisibility, and Size is narrowed from double to float.
        /// </summary>
        public void UpdateEntity()
        {
            LayoutElement.RotationAngle = RotationAngle;
            LayoutElement.CustomIconRotationAngle = CustomIconRotationAngle;
            LayoutElement.ShowLabelAlways = LabelVisibility;
            LayoutElement.Size = (float)Size;
            LayoutElement.FieldOfView = FieldOfView;
            LayoutElement.ShowFieldOfView = ShowFieldOfView;
            LayoutElement.ShowCustomIcons = ShowCustomIcons;
            LayoutElement.PolygonPoints = PolygonPoints;
            LayoutElement.TransparencyLevel = PolygonTransparency;
            LayoutElement.PolygonColor = PolygonColor;
        }

        /// <summary>
        /// Assigned once in the constructor; GetInstance reads its settings and UpdateEntity writes
        /// them back into the same object.
        /// </summary>
        public LayoutElement LayoutElement { get; private set; }

        public bool ShowFieldOfView { get; set; }
        public bool ShowCustomIcons { get; set; }
    }
}
