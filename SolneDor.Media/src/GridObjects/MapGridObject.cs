namespace SolneDor.Media.GridObjects
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using SolneDor.Base;
  using SolneDor.BusinessLogic;
  using SolneDor.BusinessLogic.Archive;
  using SolneDor.BusinessLogic.HeavyweightEntities;
  using System.Windows.Media.Imaging;
  using System.IO;
  using System.Threading.Tasks;

  /// <summary>The map grid object.</summary>
  public class MapGridObject : GridObjectImpl, IMapGridObject
  {
    /// <summary>
    /// Logging
    /// </summary>
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MapGridObject));
    /// <summary>
    /// The same archive-only check as in MapObject, used to mark archive-only video sources
    /// unlicensed in live mode.
    /// </summary>
    private readonly OnlyInArchiveModeCheck _onlyInArchive = new OnlyInArchiveModeCheck();
    private readonly object _disposeLock = new object();

    /// <summary>
    ///     Flag indicated whether the config mode is enabled or not.
    /// </summary>
    private bool _configMode;

    /// <summary>
    /// The last alarm is kept so that markers rebuilt later by AddAllLayoutObjects pick it up.
    /// </summary>
    private Guid _activeAlarmInstallationId;

    private IEnumerable<long> _activeAlarmCameraIds;

    /// <summary>
    ///     Initializes a new instance of the <see cref="MapGridObject" /> class.
    /// </summary>
    /// <param name="entity">The entity.</param>
    public MapGridObject(HeavyweightEntity entity)
      : base(entity)
    {
      this.MapObjects = new List<IMapObject>();
      this.MapEntity = this.EntityProperty as MapEntity;
      if (this.MapEntity == null)
      {
        Log.Info(nameof(MapGridObject), "MapEntity == null");
        return;
      }

      var entityAgent = this.GetEntityAgent();
      if (entityAgent == null)
      {
        Log.Info(nameof(MapGridObject), "EntityAgent == null");
        return;
      }

      // lightEntity is fetched here but not used by the constructor.
      var lightEntity = entityAgent.GetLightweightEntity(this.MapEntity.ID);

      // These subscriptions to the global manager are kept until Dispose removes them.
      InstallationManager.GetInstance().AuthorizationChanged += this.OnAuthDataChanged;
      InstallationManager.GetInstance().HeavyweightEventReceived += this.OnHeavyweightEvent;
    }

    /// <summary>
    ///   Fires if a new MapObject has been added to the grid.
    /// </summary>
    public event Action<IMapObject> AddMapObjectEvent;

    /// <summary>
    ///   Fires if all objects of the map should be removed from the grid.
    /// </summary>
    public event Action ClearMapObjectEvent;

    /// <summary>
    ///   Fires if the background image of the map was updated.
    /// </summary>
    public event Action UpdateBackgroundImageEvent;

    /// <summary>
    ///     Gets or sets the map Entity.
    /// </summary>
    public MapEntity MapEntity { get; set; }

    /// <summary>
    ///     Gets or sets the list of map objects which are at this time on the map.
    /// </summary>
    public List<IMapObject> MapObjects { get; set; }

    /// <summary>
    ///   Gets or sets the entity image.
    /// </summary>
    public BitmapSource EntityImage { get; set; }

    /// <summary>
    ///   Gets or sets the bytes of the PDF background.
    /// </summary>
    public byte[] PdfBytes { get; set; }

    /// <summary>The initialize the map grid object</summary>
    /// <returns>The error of the Initialization</returns>
    public override Error Init()
    {
      return this.Init(false);
    }

    /// <summary>The initialize the map grid object</summary>
    /// <param name="isConfigMode"></param>
    /// <returns>The error of the Initialization</returns>
    public Error Init(bool isConfigMode)
    {
      var result = base.Init();
      if (result != Error.OK)
      {
        return result;
      }

      // MapEntity was already set in the constructor. This cast throws if EntityProperty is not a
      // MapEntity.
      var mapEnt = (MapEntity)this.EntityProperty;
      this._configMode = isConfigMode;

      try
      {
        byte[] imageBytes;

        if (this.MapEntity.BackgroundImageBlobId > 0)
        {
          // If the stored blob cannot be read, the default background image is used. The first
          // data element holds the image.
          var backgroundImageBlobResult = InstallationManager.GetInstance().GetInstallationFacade(this.MapEntity.InstallationID).EntityAgent.GetBlob(this.MapEntity.BackgroundImageBlobId);
          imageBytes = backgroundImageBlobResult.Result != Error.OK ?
            new SingleImageBlob().GetBytesOfDefaultBackgroundImage() :
            backgroundImageBlobResult.ReturnValue.Data[0];
        }
        else
        {
          imageBytes = this.MapEntity.ImageData;
        }

        if (this.MapEntity.IsPdfBackground)
        {
          this.PdfBytes = imageBytes;
          this.UpdateBackgroundImageEvent?.Invoke();
        }
        else
        {
          using (var stream = new MemoryStream(imageBytes))
          {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad reads the whole stream during EndInit, so the bitmap still works after the
            // using block closes the stream.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = stream;
            bitmap.EndInit();
            // Freezing lets the bitmap be used from threads other than the one that made it.
            bitmap.Freeze();
            this.EntityImage = bitmap;
          }
          this.UpdateBackgroundImageEvent?.Invoke();
        }

      }
      catch (Exception e)
      {
        // An image that fails to load is only logged. The layout objects are still added.
        Log.Warn(nameof(this.Init), "Exception loading map image: " + e.Message);
      }

      if (isConfigMode)
      {
        // Add Layout Objects synchroneously
        this.AddAllLayoutObjects(mapEnt);
      }
      else
      {
        // In live mode, markers are added on a worker thread, so listeners get AddMapObjectEvent
        // off the UI thread.
        new Task(
          () =>
            {
              // Add Layout Objects in a new task
              this.AddAllLayoutObjects(mapEnt);
            }).Start();
      }

      this.IsEnabled = true;

      return Error.OK;
    }

    /// <summary>
    ///   Adds all map objects to the map.
    /// </summary>
    /// <param name="mapEnt"></param>
    private void AddAllLayoutObjects(MapEntity mapEnt)
    {
      // The background task may start after Dispose, so there is nothing to build.
      if (this.IsDisposed)
      {
        return;
      }

      var removeLayoutElements = new List<MapElement>();

      // Listeners clear their markers first, and only then are the old objects disposed and
      // replaced.
      this.ClearMapObjectEvent?.Invoke();

      foreach (var mapObject in this.MapObjects)
      {
        mapObject.Dispose();
      }

      this.MapObjects.Clear();

      foreach (MapElement layoutElement in mapEnt.LayoutElements)
      {
        // Elements that fail to load are dropped from the map entity after the loop. Removing them
        // inside the loop would change the collection being enumerated.
        var result = this.AddLayoutObject(layoutElement);

        if (result != Error.OK)
        {
          if (result.Code == ErrorCode.EntryCouldNotFound)
          {
            Log.Info(nameof(this.AddAllLayoutObjects), $"Remove LayoutElement LayoutElement: {layoutElement.ID}");
          }
          else
          {
            Log.Warn(nameof(this.AddAllLayoutObjects), $"Remove LayoutElement {layoutElement.ID}: {result}");
          }

          removeLayoutElements.Add(layoutElement);
        }
      }

      // Update alarm state
      if (this._activeAlarmCameraIds != null)
      {
        this.SetAlarm(this._activeAlarmInstallationId, this._activeAlarmCameraIds);
      }

      foreach (var layoutElement in removeLayoutElements)
      {
        mapEnt.LayoutElements.Remove(layoutElement);
      }

      this.SetVisibilities();

      // Dispose may run while this method is still working on the task. Objects added meanwhile
      // are released here.
      if (this.IsDisposed)
      {
        foreach (var mapObject in this.MapObjects)
        {
          mapObject.Dispose();
        }
        this.MapObjects.Clear();
      }
    }

    /// <summary>Disposes the map grid object</summary>
    public override void Dispose()
    {
      lock (this._disposeLock)
      {
        InstallationManager.GetInstance().AuthorizationChanged -= this.OnAuthDataChanged;
        InstallationManager.GetInstance().HeavyweightEventReceived -= this.OnHeavyweightEvent;

        // Disposes the markers while holding the lock, but a background AddAllLayoutObjects may
        // still be adding to the same list.
        this.MapObjects.ForEach(mo => mo.Dispose());
        this.MapObjects.Clear();

        base.Dispose();
      }
    }

    /// <summary>Sets an alarm on this grid object and on the camera grid objects</summary>
    /// <param name="installationID"></param>
    /// <param name="alarmCameraIDs"></param>
    public override void SetAlarm(Guid installationID, IEnumerable<long> alarmCameraIDs)
    {
      Log.Debug(nameof(this.SetAlarm), "Set Alarm on Map");

      // The IDs are copied into a list once, so they can be enumerated many times and kept for
      // markers added later.
      var ids = alarmCameraIDs.ToList();
      base.SetAlarm(installationID, ids);

      this._activeAlarmInstallationId = installationID;
      this._activeAlarmCameraIds = ids;

      foreach (var mapObj in this.MapObjects)
      {
        mapObj.SetAlarm(installationID, ids, true);
      }
    }

    /// <summary>Ends an alarm on this grid object and on the camera grid objects</summary>
    public override void EndAlarm()
    {
      Log.Info(nameof(this.EndAlarm), "End Alarm on Map");

      base.EndAlarm();
      foreach (var mapObj in this.MapObjects)
      {
        // Ends the alarm only for the cameras saved from the last SetAlarm. This depends on
        // SetAlarm having run first.
        mapObj.SetAlarm(this._activeAlarmInstallationId, this._activeAlarmCameraIds, false);
      }

      this._activeAlarmInstallationId = Guid.Empty;
      this._activeAlarmCameraIds = null;
    }

    /// <summary>Handles "auth data changed"</summary>
    /// <param name="installationId">The installation ID</param>
    /// <param name="id">The sub entity ID</param>
    protected override void OnAuthDataChanged(Guid installationId, long id)
    {
      base.OnAuthDataChanged(installationId, id);
      this.SetVisibilities();
    }

    /// <summary>Handles auth data changed</summary>
    /// <param name="guid">The changed installation</param>
    private void OnAuthDataChanged(Guid guid)
    {
      // Authorisation changes in other installations do not affect this map.
      if (this.LightEntity.InstallationID.Equals(guid))
      {
        this.SetVisibilities();
      }
    }

    /// <summary>Called when a Heavyweight Event was received.</summary>
    /// <param name="heavyweightEvent">The Event</param>
    private void OnHeavyweightEvent(HeavyweightEvent heavyweightEvent)
    {
      if (heavyweightEvent.Type == EventType.MapObjectRemoved)
      {
        // Matching is by lightweight entity ID, so every marker for the removed entity goes, not
        // just the first.
        var objects = this.MapObjects.FindAll(mo => mo.LightweightEntity.ID == heavyweightEvent.SourceID).ToList();
        objects.ForEach(this.RemoveMapObject);

        if (objects.Any())
        {
          // Listeners cannot remove a single marker, so the whole set is sent again.
          this.ClearMapObjectEvent?.Invoke();
          this.MapObjects.ForEach(m => this.AddMapObjectEvent?.Invoke(m));
        }
      }
    }

    /// <summary>Sets the visibilities of all MapObjects</summary>
    private void SetVisibilities()
    {
      if (this.MapObjects != null)
      {
        foreach (var layoutObject in this.MapObjects)
        {
          layoutObject.SetVisibility();
        }
      }

      // Hides the map itself when the licence does not cover it. Visibility is never set back to
      // true here.
      if (!InstallationManager.GetInstance().GetInstallation(this.EntityProperty.InstallationID).LicenseAgent.IsLicensed(this.LightEntity))
      {
        // if this map should not be visible
        this.Visibility = false;
      }
    }

    /// <summary>Gets a value indicating whether the entity is affected by a certain heavyweight event.</summary>
    /// <param name="vmsEvent">The heavyweight event to check.</param>
    /// <returns>True if the event affects this entity, otherwise false</returns>
    public override bool IsAffected(HeavyweightEvent vmsEvent)
    {
      if (base.IsAffected(vmsEvent))
      {
        return true;
      }

      if (vmsEvent.Type == EventType.EntityPropertyChanged)
      {
        // A property change on any entity placed on this map also counts as affecting the map.
        foreach (MapElement mapElement in ((MapEntity)this.EntityProperty).LayoutElements)
        {
          if (vmsEvent.SourceID == mapElement.ID)
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    ///   Remove the map object from the list and the grid.
    /// </summary>
    /// <param name="objectToRemove">The map object that should be removed.</param>
    public void RemoveMapObject(IMapObject objectToRemove)
    {
      this.MapObjects.Remove(objectToRemove);
      objectToRemove.Dispose();
    }
    
    /// <summary>Adds a MapObject with the entity defined in the MapElement layout element into the grid.</summary>
    /// <param name="mapElement">The layout element</param>
    public Error AddLayoutObject(MapElement mapElement)
    {
      var entityAgent = this.GetEntityAgent();

      HeavyweightEntity heavyEnt;
      // An element with ID 0 gets a null entity, so GetInstance returns null and the element is
      // reported as WrongParameter.
      if (mapElement.ID != 0)
      {
        var entResult = entityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(mapElement.ID, VmsTimeout.Default);
        if (entResult.Result != Error.OK)
        {
          Log.Info(
            nameof(this.AddLayoutObject),
            $"{this.EntityProperty.Name}: LayoutElement with ID: {mapElement.ID} not found!");
          return entResult.Result;
        }

        heavyEnt = entResult.ReturnValue;
      }
      else
      {
        heavyEnt = null;
      }

      var mapObject = MapObject.GetInstance(
        heavyEnt,
        mapElement,
        InstallationManager.GetInstance());

      if (mapObject == null)
      {
        return new Error(ErrorCode.WrongParameter);
      }

      mapObject.IsConfigMode = this._configMode;
      // These modes must be set before SetVisibility, which reads both of them.
      mapObject.IsArchiveMode = this.IsArchiveMode;
      mapObject.SetVisibility();

      this.MapObjects.Add(mapObject);

      var licensed = mapObject.IsLicensed;
      // In live mode, archive-only video sources are disabled and hidden as if unlicensed.
      if (!this._configMode && !this.IsArchiveMode)
      {
        if (heavyEnt == null)
        {
          Log.Info(nameof(this.AddLayoutObject), "Entity is null.");
        } else if (this._onlyInArchive.IsOnlyArchiveModeVideoSource(heavyEnt.Type))
        { 
          licensed = false;
        }
      }

      if (!licensed)
      {
        mapObject.IsEnabled = false;
        mapObject.Visibility = false;
      }

      // Setting Size here again overrides anything Init or SetVisibility may have changed.
      mapObject.Size = mapElement.Size;

      this.AddMapObjectEvent?.Invoke(mapObject);

      return Error.OK;
    }

    /// <summary>The update entity.</summary>
    public void UpdateEntity()
    {
      // Markers write their settings back first. The layout list is then rebuilt in marker order,
      // which drops elements whose markers were removed.
      foreach (var mapObject in this.MapObjects)
      {
        mapObject.UpdateEntity();
      }

      this.MapEntity.LayoutElements.Clear();
      foreach (var mapObject in this.MapObjects)
      {
        this.MapEntity.LayoutElements.Add(mapObject.MapElement);
      }
    }
  }
}
