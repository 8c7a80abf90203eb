namespace SolneDor.Media.GridObjects
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using SolneDor.Base;
  using SolneDor.BusinessLogic;
  using SolneDor.BusinessLogic.Archive;
  using SolneDor.BusinessLogic.HeavyweightEntities;
  using SolneDor.BusinessLogic.HeavyweightEvents;

  /// <summary>
  /// Map Object for all Entity types
  /// </summary>
  public class MapObject : IMapObject
  {
    /// <summary>
    /// Logging
    /// </summary>
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MapObject));

    /// <summary>
    /// Shared check that says whether a video source type may appear on the map only in archive
    /// mode.
    /// </summary>
    private readonly OnlyInArchiveModeCheck _onlyInArchive = new OnlyInArchiveModeCheck();
    /// <summary>
    /// Guards Dispose so that two threads cannot both unsubscribe and mark the object disposed.
    /// </summary>
    private readonly object _disposeLock = new object();
    private bool _disposed;
    private Button _button;

    /// <summary>
    /// The _label visibility.
    /// </summary>
    private bool _labelVisibility;

    /// <summary>
    /// Backing field for ShowLabelAlways. Init writes it directly, so loading a map element does
    /// not raise VisibilityChanged.
    /// </summary>
    private bool _showLabelAlways;
    private bool _visibility;

    /// <summary>
    ///     Initializes a new instance of the <see cref="MapObject" /> class.
    /// </summary>
    /// <param name="installationRepository"></param>
    protected MapObject(IInstallationRepository installationRepository)
    {
      this.InstallationRepository = installationRepository;
    }

    /// <summary>
    ///     Fires when the alarm state of this entity changed.
    ///     Contains the new alarm state.
    /// </summary>
    public event Action<bool> AlarmStateChanged;

    /// <summary>
    ///     The entity changed notification
    /// </summary>
    public event Action EntityChanged;

    /// <summary>
    ///     Gets a value indicating whether AlarmState is set
    /// </summary>
    public bool AlarmState { get; private set; }

    /// <summary>
    ///     Gets a value indicating whether IsCamera is set
    /// </summary>
    public bool IsCamera { get; private set; }

    /// <summary>
    ///     Gets a value indicating whether this entity is an alarm scenario
    /// </summary>
    public bool IsAlarmScenario { get; private set; }

    /// <summary>
    ///     Gets a value indicating whether this entity supports a polygon
    /// </summary>
    public bool SupportsPolygon { get; private set; }

    /// <summary>
    ///     Gets or sets the polygon transparency.
    /// </summary>
    public int PolygonTransparency { get; set; }

    /// <summary>
    /// Polygon corners are taken from the map element by reference in Init and written back in
    /// UpdateEntity.
    /// </summary>
    public List<Point> PolygonPoints { get; set; }

    public System.Windows.Media.Color PolygonColor { get; set; }

    /// <summary>
    ///     Gets the Entity
    /// </summary>
    public HeavyweightEntity Entity { get; protected set; }

    /// <summary>
    ///     Gets the Entity
    /// </summary>
    public LightweightEntity LightweightEntity { get; protected set; }

    /// <summary>
    ///     Gets the license status for the current entity
    /// </summary>
    public bool IsLicensed
    {
      // Only virtual buttons are checked against the licence. Every other entity type, and a
      // button entity that is not a Button instance, counts as licensed.
      get
      {
        if (this.Entity.Type != EntityType.VirtualButton)
        {
          return true;
        }

        if (this._button == null)
        {
          return true;
        }

        // If the licence agent cannot be reached, the button is treated as unlicensed, so
        // SetVisibilityButton hides it.
        var licenseAgent = this.GetLicenseAgent();
        if (licenseAgent == null)
        {
          return false;
        }

        return licenseAgent.IsButtonLicensed(this._button);
      }
    }

    /// <summary>
    ///     Gets the LicenseAgent of the current installation.
    /// </summary>
    /// <returns>The LicenseAgent or <c>null</c>.</returns>
    private ILicenseAgent GetLicenseAgent()
    {
      try
      {
        // Any failure while looking up the installation is logged and turned into null, so
        // IsLicensed never throws because of it.
        return BusinessLogic.InstallationManager.GetInstance().GetInstallation(this.Entity.InstallationID)
          .LicenseAgent;
      }
      catch (Exception e)
      {
        Log.Info(nameof(this.GetLicenseAgent), "Exception: " + e);
      }

      return null;
    }

    /// <summary>
    ///     Gets the size value of this layout element as a percentage value of the size of the image.
    /// </summary>
    public double Size { get; set; }

    /// <summary>
    ///     Gets or sets LabelVisibility
    /// </summary>
    public bool LabelVisibility
    {
      get { return this._labelVisibility; }
      set
      {
        if (this._labelVisibility != value)
        {
          this._labelVisibility = value;
          this.RaiseVisibilityChanged();
        }
      }
    }

    /// <summary>
    ///     Gets or sets the rotation angle.
    /// </summary>
    public float RotationAngle { get; set; }

    /// <summary>
    ///     Gets or sets the rotation angle of the map icon.
    /// </summary>
    public float IconRotationAngle { get; set; }

    /// <summary>
    ///     Gets or sets the field of view angle.
    /// </summary>
    public float FieldOfViewAngle { get; set; }

    /// <summary>
    /// Copied from the map element in Init and written back in UpdateEntity, the same as the other
    /// field-of-view values below.
    /// </summary>
    public int FieldOfViewTransparency { get; set; }

    public System.Windows.Media.Color FieldOfViewColor { get; set; }

    public float FieldOfViewInnerRadius { get; set; }

    public float FieldOfViewOuterRadius { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether ShowLabelAlways.
    /// </summary>
    public bool ShowLabelAlways
    {
      get { return this._showLabelAlways; }
      set
      {
        this._showLabelAlways = value;
        // Setting this also moves the current label visibility, which raises VisibilityChanged
        // whenever the value differs.
        this.LabelVisibility = this._showLabelAlways;
      }
    }

    /// <summary>
    ///     Gets or sets a value indicating whether IsConfigMode
    /// </summary>
    public bool IsConfigMode { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether IsEnabled
    /// </summary>
    public bool IsEnabled { get; set; }

    /// <summary>
    ///     Gets or sets a sample function to use for Visibility changes
    /// </summary>
    public Action<MapObject> VisibilityChanged { get; set; }

    /// <summary>
    ///     Method for raising the visibility changed method if it is not null
    /// </summary>
    private void RaiseVisibilityChanged()
    {
      // Callers are passed this instance so that one handler can serve many map objects.
      if (this.VisibilityChanged != null)
      {
        this.VisibilityChanged(this);
      }
    }

    /// <summary>
    ///     Gets or sets Visibility
    /// </summary>
    public bool Visibility
    {
      get { return this._visibility; }
      set
      {
        if (this._visibility != value)
        {
          this._visibility = value;
          this.RaiseVisibilityChanged();
        }
      }
    }

    /// <summary>
    ///   Gets the MapElement
    /// </summary>
    public MapElement MapElement { get; private set; }

    /// <summary>
    ///   Gets or sets the flag indicated whether the FOV should be shown
    /// </summary>
    public bool ShowFieldOfView { get; set; }

    /// <summary>
    ///     Gets the InstallationRepository
    /// </summary>
    private IInstallationRepository InstallationRepository { get; }

    /// <summary>
    ///     Gets or sets the installation facade of the current entity.
    /// </summary>
    private IEntityAgent EntityAgent { get; set; }

    /// <summary>
    ///     Gets or sets the event facade.
    /// </summary>
    private IEventAgent EventAgent { get; set; }

    /// <summary>
    ///     Gets the entity name
    /// </summary>
    public string EntityName { get; private set; }

    /// <summary>
    ///     Gets or sets rotation angle are locked
    /// </summary>
    public bool LockRotationAngles { get; set; } = true;

    /// <summary>
    ///     The entity that is corresponding to the Entity.
    /// </summary>
    protected LightweightEntity CorrespondingEntity { private get; set; }

    /// <summary>
    /// Init function
    /// </summary>
    /// <param name="mapElement">
    /// The map Element.
    /// </param>
    /// <param name="ent">
    /// The ent.
    /// </param>
    /// <returns>
    /// The Error
    /// </returns>
    protected Error Init(MapElement mapElement, HeavyweightEntity ent)
    {
      // Entity and MapElement are assigned before the null check. A failed Init therefore still
      // leaves them set, although GetInstance then discards the object.
      this.Entity = ent;
      this.MapElement = mapElement;
      if (this.Entity == null)
      {
        Log.Warn("Init", "HeavyweightEntity is null");
        return Error.Unknown;
      }

      // Without a facade there are no entity or event agents, and every later step needs one of
      // them.
      var installationFacade = this.InstallationRepository.GetInstallationFacade(this.Entity.InstallationID);
      if (installationFacade == null)
      {
        Log.Warn("Init", "installationFacade is null");
        return Error.Unknown;
      }

      this.EntityAgent = installationFacade.EntityAgent;
      this.EventAgent = installationFacade.EventAgent;
      this.LightweightEntity = this.EntityAgent.GetLightweightEntity(ent.ID);
      if (this.LightweightEntity == null)
      {
        Log.Warn("Init", "LightweightEntity is null");
        return Error.Unknown;
      }

      this.RotationAngle = mapElement.RotationAngle;
      this.IconRotationAngle = mapElement.IconRotationAngle;
      // The field is written directly, not through ShowLabelAlways, so LabelVisibility keeps its
      // default of false until SetVisibility runs.
      this._showLabelAlways = mapElement.ShowLabelAlways;
      // The cast to int truncates the stored angle. For example, 45.7 becomes 45.
      this.FieldOfViewAngle = (int)mapElement.FieldOfView;
      this.ShowFieldOfView = mapElement.ShowFieldOfView;
      this.SupportsPolygon = mapElement.IsArea;
      this.PolygonPoints = mapElement.PolygonPoints;
      this.PolygonTransparency = mapElement.TransparencyLevel;
      this.PolygonColor = mapElement.PolygonColor;
      this.FieldOfViewTransparency = mapElement.FieldOfViewTransparency;
      this.FieldOfViewColor = mapElement.FieldOfViewColor;
      this.FieldOfViewInnerRadius = mapElement.FieldOfViewInnerRadius;
      this.FieldOfViewOuterRadius = mapElement.FieldOfViewOuterRadius;
      this.LockRotationAngles = mapElement.LockRotationAngles;

      this.Size = mapElement.Size;

      // Only one branch applies. Subtypes of VideoSource are cameras, and they never count as
      // alarm scenarios or buttons.
      if (this.EntityAgent.IsEqualOrSubtypeOf(EntityType.VideoSource, ent.Type))
      {
        this.IsCamera = true;
      }
      else if (ent.Type == EntityType.AlarmScenario)
      {
        this.IsAlarmScenario = true;
        this.SupportsPolygon = true;
        // The starting alarm state comes from the alarms already running. Later changes arrive
        // through OnEntityChanged.
        this.AlarmState = installationFacade.AlarmRepository.GetRunningAlarms().Any(a => a.ID == this.Entity.ID);
      }
      else if (ent.Type == EntityType.VirtualButton)
      {
        this._button = this.Entity as Button;
        // For buttons, polygon support is forced on whatever the map element says.
        this.SupportsPolygon = true; // MS1.3 Hack to get the new icon
      }

      this.IsEnabled = this.EntityAgent.IsEntityAndAllParentsEnabled(this.Entity.ID);
      this.Visibility = true;
      // Must run before SetEntityName, which may take the name from the corresponding entity.
      this.LoadCorrespondingEntity();
      this.SetEntityName();

      // The subscription is made last, so events only reach an object that is fully initialised.
      // Dispose removes it again.
      this.EventAgent.HeavyweightEventReceived += this.OnEntityChanged;

      return Error.OK;
    }

    /// <summary>The dispose.</summary>
    public void Dispose()
    {
      lock (this._disposeLock)
      {
        // A second Dispose returns at once, so the handler is never removed twice.
        if (this._disposed)
        {
          return;
        }

        // EventAgent is only assigned once Init gets past the facade check. Dispose relies on Init
        // having reached that point.
        this.EventAgent.HeavyweightEventReceived -= this.OnEntityChanged;
        this.VisibilityChanged = null;

        this._disposed = true;
      }
    }

    /// <summary>The get instance.</summary>
    /// <param name="ent">The ent.</param>
    /// <param name="mapElement">The map element.</param>
    /// <param name="installationRepository">The installation repository.</param>
    /// <returns>The <see cref="MapObject" />.</returns>
    public static MapObject GetInstance(
      HeavyweightEntity ent,
      MapElement mapElement,
      IInstallationRepository installationRepository)
    {
      if (ent == null)
      {
        Log.Error(nameof(GetInstance), "GetInstance called with ent = null");
        return null;
      }

      var repository = installationRepository;
      if (installationRepository == null)
      {
        // With no repository passed in, the global installation manager is used.
        repository = BusinessLogic.InstallationManager.GetInstance();
      }

      var mapObj = new MapObject(repository);
      // Any Init failure gives null to the caller, never a half-initialised object.
      var result = mapObj.Init(mapElement, ent);
      if (result != Error.OK)
      {
        Log.Info(nameof(GetInstance), "GetInstance(" + ent.Name + "): loaded with error " + result);
        return null;
      }

      return mapObj;
    }

    /// <summary>
    ///     Checks if there is a corresponding entity and saves it in the CorrespondingEntity variable.
    ///     For example: If we have a camera on the map, there exists a corresponding videoInput which has
    ///     the same name. If we have a videoInput on the map, there exists a corresponding camera.
    /// ! No camera loads corresponding videoInput and videoInput loads corresponding camera.
    ///   That is done with the Entity "SourceLink".
    /// </summary>
    private void LoadCorrespondingEntity()
    {
      // Cameras always show their own name, so they need no corresponding entity.
      if (this.IsCamera)
      {
        return;
      }

      if (this.Entity == null)
      {
        return;
      }

      // A lookup failure leaves CorrespondingEntity unset. SetEntityName then only logs and keeps
      // the previous name.
      var error = EntityHelper.GetCorrespondingEntity(this.Entity.InstallationID, this.Entity.ID, out var id);
      if (error != Error.OK)
      {
        return;
      }

      var corrEntity = this.EntityAgent.GetLightweightEntity(id);
      if (corrEntity != null)
      {
        this.CorrespondingEntity = corrEntity;
      }
    }

    /// <summary>
    ///     Derermines if the event is interesting (refers to us or our hierarchy)
    /// </summary>
    /// <param name="args">The event</param>
    /// <returns>Is interesting?</returns>
    private bool IsInterestingEvent(HeavyweightEvent args)
    {
      // An event matters when it comes from this entity, its physical parent, or one of its
      // logical children.
      if (args.SourceID == this.Entity.ID || args.SourceID == this.LightweightEntity.PhysicalParentID ||
          this.LightweightEntity.LogicalChildrenIDs.Contains(args.SourceID))
      {
        return true;
      }

      // This walks the whole chain of logical ancestors, so a change to any ancestor also updates
      // this marker.
      for (var lp = this.LightweightEntity.GetLogicalParent();
        lp != null;
        lp = lp.GetLogicalParent())
      {
        if (args.SourceID == lp.ID)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    ///     Called when a Heavyweight Event was received.
    /// </summary>
    /// <param name="args">The Event</param>
    protected void OnEntityChanged(HeavyweightEvent args)
    {
      // The handler runs on the event agent's callback, so exceptions are logged here and go no
      // further.
      try
      {
        if (args == null || !this.IsInterestingEvent(args))
        {
          return;
        }

        if (args is EntityChanged)
        {
          this.HandleEntityChanged(args);
        } else if (args is EntityStatusChanged)
        {
          this.HandleEntityStatusChanged(args);
        }
        else if (args is AlarmTriggered)
        {
          this.SetAlarmState(true);
        }
        else if (args is AlarmStopped)
        {
          this.EndAlarm();
        }
      }
      catch (Exception e)
      {
        Log.Info(nameof(this.OnEntityChanged), "Exception: " + e);
      }
    }

    /// <summary>
    ///     Safely gets the EntityAgent for the current installation.
    /// </summary>
    /// <returns>The EntityAgent or <c>null</c>.</returns>
    private IEntityAgent GetEntityAgent()
    {
      try
      {
        // If the facade lookup fails, or the facade is null, the resulting exception is caught and
        // null is returned.
        return this.InstallationRepository.GetInstallationFacade(this.LightweightEntity.InstallationID).EntityAgent;
      }
      catch (Exception)
      {
        Log.Info(nameof(this.GetEntityAgent), "Can't get EntityAgent");
      }

      return null;
    }

    /// <summary>
    ///     Safely gets the EventAgent for the current installation.
    /// </summary>
    /// <returns>The EventAgent or <c>null</c>.</returns>
    private IEventAgent GetEventAgent()
    {
      try
      {
        return this.InstallationRepository.GetInstallationFacade(this.LightweightEntity.InstallationID).EventAgent;
      }
      catch (Exception)
      {
        Log.Info(nameof(this.GetEventAgent), "Can't get EventAgent");
      }

      return null;
    }

    /// <summary>
    /// Sets the visibility.
    /// </summary>
    public void SetVisibility()
    {
      // Both agents are fetched again through the repository on every call, not taken from the
      // ones stored in Init.
      var entityAgent = this.GetEntityAgent();
      var eventAgent = this.GetEventAgent();
      var lightEntity = entityAgent.GetLightweightEntity(this.Entity.ID);
      // An entity that is disabled through inheritance is hidden outside config mode, whatever the
      // user's rights.
      if (!lightEntity.InheritedEnabled && !this.IsConfigMode)
      {
        this.Visibility = false;
        this.LabelVisibility = false;
        return;
      }

      // The checks are tried in this order, and the first match decides. Any type not listed keeps
      // its current visibility.
      if (entityAgent.IsEqualOrSubtypeOf(EntityType.VideoSource, this.Entity.Type))
      {
        this.SetVisibilityVideoSource(lightEntity);
        return;
      }

      if (this.Entity.Type == EntityType.VirtualButton)
      {
        this.SetVisibilityButton(lightEntity);
        return;
      }

      if (this.Entity.Type == EntityType.WebpageTvWall)
      {
        this.SetVisibility(lightEntity.CurrentUserHasRight(RightType.RightWebPageTVWallAccess));
        return;
      }

      if (entityAgent.IsEqualOrSubtypeOf(EntityType.WebpageHistory, this.Entity.Type))
      {
        this.SetVisibility(lightEntity.CurrentUserHasRight(RightType.RightWebPageAccess));
        return;
      }

      if (this.Entity.Type == EntityType.Webpage)
      {
        this.SetVisibilityWebPage(lightEntity);
        return;
      }

      if (this.Entity.Type == EntityType.AlarmScenario)
      {
        // Alarm scenarios are shown only to users whose current profile is in the alarm's profile
        // list, or in config mode.
        this.SetVisibility(((Alarm)this.Entity).ProfileIDs.Contains(eventAgent.GetCurrentUserProfile().ID) || this.IsConfigMode);
        return;
      }

      // These type codes are compared as raw numbers and need IO module access.
      if ((long)this.Entity.Type == 2382 // VCA
          || (long)this.Entity.Type == 2383) // DAM
      {
        this.SetVisibility(lightEntity.CurrentUserHasRight(RightType.IOModuleAccess));
      }
    }

    /// <summary>
    /// A visible marker shows its label only when ShowLabelAlways is set. A hidden marker always
    /// hides its label.
    /// </summary>
    private void SetVisibility(bool isVisible)
    {
      if (isVisible)
      {
        this.Visibility = true;
        this.LabelVisibility = this.ShowLabelAlways;
      }
      else
      {
        this.Visibility = false;
        this.LabelVisibility = false;
      }
    }

    private void SetVisibilityWebPage(ILightweightEntity lightEntity)
    {
      // Web pages use the same live or archive right as video sources, but config mode does not
      // override it.
      var rightType = this.IsArchiveMode ? RightType.ArchiveAccess : RightType.LiveAccess;
      this.SetVisibility(lightEntity.CurrentUserHasRight(rightType));
    }

    private void SetVisibilityButton(ILightweightEntity lightEntity)
    {
      // With the operate right, or in config mode, the button's visibility then depends only on
      // its licence.
      if (lightEntity.CurrentUserHasRight(RightType.ButtonOperate) || this.IsConfigMode)
      {
        this.SetVisibility(this.IsLicensed);
        return;
      }

      this.Visibility = false;
      this.LabelVisibility = false;
    }

    private void SetVisibilityVideoSource(ILightweightEntity lightEntity)
    {
      // Archive-only video sources are hidden in live mode unless the map is being configured.
      if (this._onlyInArchive.IsOnlyArchiveModeVideoSource(this.Entity.Type) && !this.IsConfigMode && !this.IsArchiveMode)
      {
        this.Visibility = false;
        this.LabelVisibility = false;
        return;
      }

      var rightType = this.IsArchiveMode ? RightType.ArchiveAccess : RightType.LiveAccess;
      this.SetVisibility(lightEntity.CurrentUserHasRight(rightType) || this.IsConfigMode);
    }

    /// <summary>
    ///   Gets or sets if this map object is in archive mode or not.
    /// </summary>
    public bool IsArchiveMode { get; set; }

    /// <summary>
    ///     Handles the event if the Entity status was changed.
    /// </summary>
    /// <param name="args">The event args.</param>
    private void HandleEntityStatusChanged(HeavyweightEvent args)
    {
      var entityChanged = args as EntityStatusChanged;
      if (entityChanged == null)
      {
        Log.Info(nameof(this.HandleEntityStatusChanged), "args is null");
        return;
      }

      // The status in the cached entity is updated in place, so SetEntityName sees the new value.
      this.Entity.Status = entityChanged.NewStatus;

      this.SetEntityName();
      this.EntityChanged?.Invoke();
    }

    private void SetEntityName()
    {
      // Entities with status 0 or below, cameras, and the listed raw type codes use their own
      // name. Any other entity takes the corresponding entity's name.
      if (this.Entity.Status <= 0 || (long)this.Entity.Type == 9885 || this.IsCamera
          || (long)this.Entity.Type == 2382) // VCA
      {
        this.EntityName = this.Entity.Name;
      }
      else if (this.CorrespondingEntity == null)
      {
        Log.Info(nameof(this.OnEntityChanged), "CorrespondingEntity is null");
      }
      else
      {
        this.EntityName = this.CorrespondingEntity.Name;
      }
    }

    /// <summary>
    ///     Handles the event if the changed entity if the entity of this map object.
    /// </summary>
    /// <param name="args">The event.</param>
    private void HandleEntityChanged(HeavyweightEvent args)
    {
      // The whole entity is reloaded, so name, enabled state and visibility reflect the change.
      var result = this.EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(this.Entity.ID);
      if (result == null || result.Result != Error.OK)
      {
        Log.Error(nameof(this.HandleEntityChanged), "Error getting the heavyweight Entity for: " + this.Entity.ID);
        return;
      }

      Log.Debug(nameof(this.HandleEntityChanged), "GetInstance(" + this.Entity.Name + ")");
      this.Entity = result.ReturnValue;
      this.SetEntityName();

      var enabled = this.EntityAgent.IsEntityAndAllParentsEnabled(this.Entity.ID);
      this.IsEnabled = enabled;

      this.SetVisibility();
      this.EntityChanged?.Invoke();
    }

    /// <summary>Sets the alarm state if this entity is one of the alarm cameras.</summary>
    /// <param name="installationID"></param>
    /// <param name="alarmCameraIDs"></param>
    /// <param name="isAlarm"></param>
    public virtual void SetAlarm(Guid installationID, IEnumerable<long> alarmCameraIDs, bool isAlarm)
    {
      // Camera IDs are only unique within one installation, so alarms from other installations are
      // ignored.
      if (!this.Entity.InstallationID.Equals(installationID))
      {
        return;
      }

      // A duplicate ID simply sets the same state again. SetAlarmState ignores values that do not
      // change.
      foreach (var camID in alarmCameraIDs)
      {
        if (camID != this.Entity.ID)
        {
          continue;
        }

        this.SetAlarmState(isAlarm);
      }
    }

    /// <summary>Call this when an alarm stop event was received</summary>
    private void EndAlarm()
    {
      this.SetAlarmState(false);
    }

    /// <summary>Sets a new value to AlarmState and fires the AlarmStateChanged event</summary>
    /// <param name="newValue">The new value</param>
    private void SetAlarmState(bool newValue)
    {
      // The event fires only on a real change, so listeners never see the same state twice in a
      // row.
      if (newValue == this.AlarmState)
      {
        return;
      }

      this.AlarmState = newValue;
      this.AlarmStateChanged?.Invoke(this.AlarmState);
    }

    /// <summary>Calls the update entity in order to save information in the heavy weight entity.</summary>
    public void UpdateEntity()
    {
      this.MapElement.RotationAngle = this.RotationAngle;
      this.MapElement.IconRotationAngle = this.IconRotationAngle;
      // The value saved is the stored show-label-always setting, not the current label visibility.
      this.MapElement.ShowLabelAlways = this.ShowLabelAlways;
      // Size is held as a double here and narrowed to float for storage.
      this.MapElement.Size = (float)this.Size;
      this.MapElement.FieldOfView = this.FieldOfViewAngle;
      this.MapElement.ShowFieldOfView = this.ShowFieldOfView;
      this.MapElement.PolygonPoints = this.PolygonPoints;
      this.MapElement.TransparencyLevel = this.PolygonTransparency;
      this.MapElement.PolygonColor = this.PolygonColor;
      this.MapElement.FieldOfViewTransparency = this.FieldOfViewTransparency;
      this.MapElement.FieldOfViewColor = this.FieldOfViewColor;
      this.MapElement.FieldOfViewInnerRadius = this.FieldOfViewInnerRadius;
      this.MapElement.FieldOfViewOuterRadius = this.FieldOfViewOuterRadius;
      this.MapElement.LockRotationAngles = this.LockRotationAngles;
    }
  }
}
