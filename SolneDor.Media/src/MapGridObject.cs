/*
 * Shows a layout ("map") entity as a grid object. It loads a background image from the entity's
 * ImageData and builds one MapObject child per LayoutElement. It keeps each child's visibility in
 * step with the current user's rights, licences, enabled state and archive/config mode. The
 * constructor resolves the layout entity and subscribes to
 * InstallationManager.AuthorizationChanged. Init loads the image, then calls AddAllLayoutObjects,
 * inline in config mode or on a Task otherwise. That call rebuilds MapObjects, removes elements
 * that failed to load from the entity, reapplies any stored alarm and runs CheckAuthData.
 * AddMapObjectEvent and ClearMapObjectEvent let a view mirror the child list, and Dispose
 * unsubscribes and disposes the children under a lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.Media
{
    public class MapGridObject : GridObjectImpl
    {
        protected static readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Decides whether DigitalBorder children are shown, and is copied into each child's
        /// IsConfigMode. Init's isConfigMode argument only picks synchronous or background loading
        /// and does not change this field.
        /// </summary>
        private bool ConfigMode;

        public LayoutEntity MapEntity
        {
            get;
            set;
        }

        /// <summary>
        /// Stays null when the entity is not a LayoutEntity or no entity agent is available.
        /// </summary>
        private LightweightEntity LightMapEntity;

        public List<MapObject> MapObjects
        {
            get;
            set;
        }

        private List<LayoutElement> LayoutObjects = new List<LayoutElement>();

        /// <summary>
        /// AddMapObjectEvent fires once per successfully added child. ClearMapObjectEvent fires
        /// before a rebuild. When Init runs outside config mode, both fire on a thread-pool thread.
        /// </summary>
        public event Action<MapObject> AddMapObjectEvent;
        public event Action ClearMapObjectEvent;

        public event Action UpdateEntityImageEvent;

        protected BitmapImage EntityImageProperty;

        /// <summary>
        /// UpdateEntityImageEvent is raised only when a different reference is assigned. Assigning
        /// the same image again does nothing.
        /// </summary>
        public BitmapImage EntityImage
        {
            get
            {
                return EntityImageProperty;
            }
            set
            {
                if (EntityImageProperty != value)
                {
                    EntityImageProperty = value;
                    if (UpdateEntityImageEvent != null)
                    {
                        UpdateEntityImageEvent();
                    }
                }
            }
        }

        /// <summary>
        /// MapObjects is created before the early returns, so it is never null. When an early
        /// return happens, LightMapEntity stays null and no AuthorizationChanged subscription is
        /// made.
        /// </summary>
        public MapGridObject(HeavyweightEntity entity)
            : base(entity)
        {
            this.MapObjects = new List<MapObject>();

            this.MapEntity = EntityProperty as LayoutEntity;

            if (this.MapEntity == null)
            {
                Log.Info("MapGridObject", "MapEntity == null");
                return;
            }

            var entityAgent = GetEntityAgent();

            if (entityAgent == null)
            {
                Log.Info("MapGridObject", "EntityAgent == null");
                return;
            }

            this.LightMapEntity = entityAgent.GetLightweightEntity(this.MapEntity.ID);

            // The Action<Guid> type selects the one-argument private OnAuthDataChanged. Dispose
            // removes it with an equal new delegate, which works because delegate equality
            // compares target and method.
            InstallationManager.GetInstance().AuthorizationChanged += new Action<Guid>(OnAuthDataChanged);
        }

        public override Error Init()
        {
            return this.Init(false);
        }

        public Error Init(bool isConfigMode)
        {
            // A failure from base.Init is returned unchanged, before the image or children are
            // touched.
            var result = base.Init();

            if (result != Error.OK)
            {
                return result;
            }

            var layoutEnt = (LayoutEntity)this.EntityProperty;

            try
            {
                var stream = new MemoryStream(layoutEnt.ImageData);

                // OnLoad caches the pixels at EndInit so the stream can be disposed, and Freeze
                // lets the image be used from other threads. Any exception, such as null
                // ImageData, is logged, and Init carries on without an image.
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();

                this.EntityImage = image;

                stream.Dispose();
            }
            catch (Exception e)
            {
                Log.Warn("Init", "Exception loading map image: " + e.Message);
            }

            // In config mode the children are built before Init returns. Otherwise Init returns
            // Error.OK and sets IsEnabled while the Task may still be adding children.
            if (isConfigMode)
            {
                this.AddAllLayoutObjects(layoutEnt);
            }
            else
            {
                var task = new Task(() =>
                {                    
                    this.AddAllLayoutObjects(layoutEnt);
                });
                task.Start();
            }

            this.IsEnabled = true;

            return Error.OK;
        }

        /// <summary>
        /// Disposal is checked at the start and again at the end. When this runs on a Task, Dispose
        /// can happen in between, and children built after it would otherwise never be disposed.
        /// </summary>
        private void AddAllLayoutObjects(LayoutEntity layoutEnt)
        {
            if (IsDisposed)
                return;

            // Failing elements are collected and removed after the loop, because removing from
            // LayoutElements during the foreach would throw.
            var objectsToRemove = new List<LayoutElement>();

            if (ClearMapObjectEvent != null)
            {
                ClearMapObjectEvent();
            }

            foreach (var object1 in MapObjects)
            {
                object1.Dispose();
            }

            MapObjects.Clear();

            #region add all layout objects

            foreach (var layoutElement in layoutEnt.LayoutElements)
            {
                var result = this.AddLayoutObject(layoutElement);

                if (result != Error.OK)
                {
                    // AlarmCameraNotFound is logged at Info and every other error at Warn. Either
                    // way the element is removed.
                    if (result.Code == ErrorCode.AlarmCameraNotFound)
                    {
                        Log.Info("Init", "Remove LayoutElement LayoutElement: " + layoutElement.ID);
                    }
                    else
                    {
                        Log.Warn("Init", "Remove LayoutElement " + layoutElement.ID + ": " + result);
                    }

                    objectsToRemove.Add(layoutElement);
                }
            }

            // SetAlarm only reaches children that already exist. The stored alarm is reapplied
            // here so that freshly built children show it. This also calls base.SetAlarm again.
            if (this.ActiveAlarmCameraIDs != null)
            {
                this.SetAlarm(ActiveAlarmInstallationID, ActiveAlarmCameraIDs);
            }

            foreach (var objectToRemove in objectsToRemove)
            {
                // This changes the entity itself: removed elements drop out of later IsAffected
                // checks and out of what UpdateEntity writes back.
                layoutEnt.LayoutElements.Remove(objectToRemove);
            }

            #endregion

            this.CheckAuthData();

            if (IsDisposed)
            {
                foreach (var object1 in MapObjects)
                {
                    object1.Dispose();
                }

                MapObjects.Clear();
            }
        }

        /// <summary>
        /// Taken by Dispose so that concurrent Dispose calls run one after another.
        /// </summary>
        private object DisposeLock = new object();

        public override void Dispose()
        {
            lock (DisposeLock)
            {
                InstallationManager.GetInstance().AuthorizationChanged -= new Action<Guid>(OnAuthDataChanged);

                foreach (MapObject mov in MapObjects)
                {
                    mov.Dispose();
                }

                base.Dispose();
            }
        }

        public byte[] ImageToByte(BitmapImage imageSource)
        {
            // Reads Length bytes starting from the stream's current position, and returns null
            // when there is no stream or it is empty. Disposing the BinaryReader also closes
            // StreamSource.
            var stream = imageSource.StreamSource;
            Byte[] buffer = null;

            if (stream != null && stream.Length > 0)
            {
                using (BinaryReader br = new BinaryReader(stream))
                {
                    buffer = br.ReadBytes((Int32)stream.Length);
                }
            }

            return buffer;
        }

        #region alarm-handling

        /// <summary>
        /// Remembers the last alarm so AddAllLayoutObjects can reapply it. A null
        /// ActiveAlarmCameraIDs means no alarm is active.
        /// </summary>
        private Guid ActiveAlarmInstallationID;
        private IEnumerable<long> ActiveAlarmCameraIDs;

        public override void SetAlarm(Guid installationID, IEnumerable<long> alarmCameraIDs)
        {
            Log.Debug("SetAlarm", "Set Alarm on Map");

            base.SetAlarm(installationID, alarmCameraIDs);

            this.ActiveAlarmInstallationID = installationID;
            this.ActiveAlarmCameraIDs = alarmCameraIDs;

            foreach (MapObject mov in MapObjects)
            {
                mov.SetAlarm(installationID, alarmCameraIDs);
            }
        }

        public override void EndAlarm()
        {
            Log.Info("EndAlarm", "End Alarm on Map");

            base.EndAlarm();

            this.ActiveAlarmInstallationID = Guid.Empty;
            this.ActiveAlarmCameraIDs = null;

            foreach (MapObject mov in MapObjects)
            {
                mov.EndAlarm();
            }
        }

        #endregion

        /// <summary>
        /// After the base handling, every child's visibility is re-evaluated.
        /// </summary>
        protected override void OnAuthDataChanged(System.Guid guid, long id)
        {
            base.OnAuthDataChanged(guid, id);

            this.CheckAuthData();
        }

        /// <summary>
        /// Handles InstallationManager.AuthorizationChanged, and re-checks only when the changed
        /// installation is this map's own.
        /// </summary>
        private void OnAuthDataChanged(Guid guid)
        {
            if (this.LightEntity.InstallationID.Equals(guid))
            {
                this.CheckAuthData();
            }
        }

        /// <summary>
        /// For each child, picks the right needed for its type and sets Visibility. A visible child
        /// shows its label only if ShowLabelAlways is set, and a hidden child also hides its label.
        /// Branches are tested in order, so a type that passes the HardwareDevice subtype test
        /// never reaches the Camera branch below. Children matching no branch keep their current
        /// visibility.
        /// </summary>
        private void CheckAuthData()
        {
            var entityAgent = GetEntityAgent();

            if (this.MapObjects != null)
            {
                //auth for all childs
                foreach (MapObject entity in MapObjects)
                {
                    var lightEntity = GetEntityAgent().GetLightweightEntity(entity.Entity.ID);

                    if (entityAgent.IsEqualOrSubtypeOf(EntityType.HardwareDevice, entity.Entity.Type))
                    {
                        // A disabled device, including one disabled through inheritance, is hidden
                        // whatever the user's rights.
                        if (!lightEntity.InheritedEnabled)
                        {
                            entity.Visibility = false;
                            entity.LabelVisibility = false;
                        }
                        else if (entity.Entity.Type == EntityType.DigitalBorder && !this.ConfigMode && !IsArchiveMode)
                        {
                            entity.Visibility = false;
                            entity.LabelVisibility = false;
                        }
                        else
                        {
                            RightType type;

                            // Live mode requires ViewLive, and archive mode requires ViewArchive.
                            if (!IsArchiveMode)
                            {
                                type = RightType.ViewLive;
                            }
                            else
                            {
                                type = RightType.ViewArchive;
                            }

                            if (lightEntity.CurrentUserHasRight(type))
                            {
                                entity.Visibility = true;

                                if (entity.ShowLabelAlways)
                                {
                                    entity.LabelVisibility = true;
                                }
                                else
                                {
                                    entity.LabelVisibility = false;
                                }
                            }
                            else
                            {
                                entity.Visibility = false;
                                entity.LabelVisibility = false;
                            }
                        }
                    }
                    else if (entity.Entity.Type == EntityType.LocalSite)
                    {
                        // A LocalSite needs both the AccessConfigurationTree right and a licence.
                        if (lightEntity.CurrentUserHasRight(RightType.AccessConfigurationTree))
                        {
                            if (entity.IsLicensed)
                            {
                                entity.Visibility = true;

                                if (entity.ShowLabelAlways)
                                {
                                    entity.LabelVisibility = true;
                                }
                                else
                                {
                                    entity.LabelVisibility = false;
                                }
                            }
                            else
                            {
                                entity.Visibility = false;
                                entity.LabelVisibility = false;
                            }
                        }
                        else
                        {
                            entity.Visibility = false;
                            entity.LabelVisibility = false;
                        }
                    }
                    else if (entity.Entity.Type == EntityType.HTML)
                    {
                        if (lightEntity.CurrentUserHasRight(RightType.ViewActionButtons))
                        {
                            entity.Visibility = true;

                            if (entity.ShowLabelAlways)
                            {
                                entity.LabelVisibility = true;
                            }
                            else
                            {
                                entity.LabelVisibility = false;
                            }
                        }
                        else
                        {
                            entity.Visibility = false;
                            entity.LabelVisibility = false;
                        }
                    }
                    else if (entityAgent.IsEqualOrSubtypeOf(EntityType.BoundFolder, entity.Entity.Type))
                    {
                        if (lightEntity.CurrentUserHasRight(RightType.AccessForwardTree))
                        {
                            entity.Visibility = true;

                            if (entity.ShowLabelAlways)
                            {
                                entity.LabelVisibility = true;
                            }
                            else
                            {
                                entity.LabelVisibility = false;
                            }
                        }
                        else
                        {
                            entity.Visibility = false;
                            entity.LabelVisibility = false;
                        }
                    }
                    else if (entity.Entity.Type == EntityType.Camera)
                    {
                        RightType type;

                        if (!IsArchiveMode)
                        {
                            type = RightType.ViewLive;
                        }
                        else
                        {
                            type = RightType.ViewArchive;
                        }

                        if (lightEntity.CurrentUserHasRight(type))
                        {
                            entity.Visibility = true;

                            if (entity.ShowLabelAlways)
                            {
                                entity.LabelVisibility = true;
                            }
                            else
                            {
                                entity.LabelVisibility = false;
                            }
                        }
                        else
                        {
                            entity.Visibility = false;
                            entity.LabelVisibility = false;
                        }
                    }
                    else if (entity.Entity.Type == EntityType.CrossSwitchOutput)
                    {
                        if (lightEntity.CurrentUserHasRight(RightType.AccessCrossSwitch))
                        {
                            entity.Visibility = true;

                            if (entity.ShowLabelAlways)
                            {
                                entity.LabelVisibility = true;
                            }
                            else
                            {
                                entity.LabelVisibility = false;
                            }
                        }
                        else
                        {
                            entity.Visibility = false;
                            entity.LabelVisibility = false;
                        }
                    }
                }
            }

            #region Check Licenses

            // If the map itself is unlicensed, it is hidden. This method never sets Visibility
            // back to true.
            if (InstallationManager.GetInstance().GetInstallation(this.EntityProperty.InstallationID).LicenseAgent.IsLicensed(LightEntity) == false)
            {
                Visibility = false;
            }

            #endregion
        }

        /// <summary>
        /// Besides the base checks, a ReloadMap or BorderStatusChanged event counts when its
        /// SourceID matches one of the layout's element IDs. For example, SourceID 42 matches only
        /// if some LayoutElement has ID 42.
        /// </summary>
        public override bool IsAffected(HeavyweightEvent vmsEvent)
        {
            if (base.IsAffected(vmsEvent))
            {
                return true;
            }

            if (vmsEvent.Type == EventType.ReloadMap || vmsEvent.Type == EventType.BorderStatusChanged)
            {
                foreach (var layout in ((LayoutEntity)this.EntityProperty).LayoutElements)
                {
                    if (vmsEvent.SourceID == layout.ID)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the child from the list and disposes it. No event is raised, and the entity's
        /// LayoutElements list changes only when UpdateEntity rebuilds it.
        /// </summary>
        public void RemoveMapObject(MapObject objectToRemove)
        {
            this.MapObjects.Remove(objectToRemove);
            objectToRemove.Dispose();
        }

        /// <summary>
        /// An element ID of 0 means there is no backing entity, so entity1 stays null. A failed
        /// lookup returns that error, which makes AddAllLayoutObjects drop the element. A null from
        /// MapObject.GetInstance is reported as RequiredLicenseMissing.
        /// </summary>
        public virtual Error AddLayoutObject(LayoutElement layoutElement)
        {
            IEntityAgent entityAgent = this.GetEntityAgent();

            HeavyweightEntity entity1;
            if (layoutElement.ID != 0)
            {
                var entResult = entityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(layoutElement.ID, VmsTimeout.Default);

                if (entResult.Result != Error.OK)
                {
                    entity1 = null;

                    Log.Info("AddLayoutObject", this.EntityProperty.Name + ": LayoutElement with ID: " + layoutElement.ID + " not found!");
                    return entResult.Result;
                }
                else
                {
                    entity1 = entResult.ReturnValue;
                }
            }
            else
            {
                entity1 = null;
            }

            var object1 = MapObject.GetInstance(this, entity1, layoutElement.RotationAngle, layoutElement.CustomIconRotationAngle, false, layoutElement.ShowLabelAlways, layoutElement);

            if (object1 == null)
            {
                return new Error(ErrorCode.RequiredLicenseMissing/*License Missing*/);
            }
            object1.IsConfigMode = ConfigMode;

            // The child joins MapObjects before the licence checks. An unlicensed child therefore
            // stays in the list, but disabled and hidden.
            MapObjects.Add(object1);

            var isLicensed = object1.IsLicensed;

            // In archive mode, site, wall, layout and timeline children are treated as unlicensed.
            if (IsArchiveMode)
            {
                switch (entity1.Type)
                {
                    case EntityType.LocalSite:
                    case EntityType.ElinkWall:
                    case EntityType.Elink:
                    case EntityType.Layout:
                    case EntityType.Timeline:
                        isLicensed = false;
                        break;
                }
            }

            // DigitalBorder children are shown only in config or archive mode, which matches the
            // rule in CheckAuthData.
            if (this.ConfigMode == false && this.IsArchiveMode == false && entity1.Type == EntityType.DigitalBorder)
            {
                isLicensed = false;
            }

            if (!isLicensed)
            {
                object1.IsEnabled = false;
                object1.Visibility = false;
            }

            // AddMapObjectEvent fires only after every property, including Size, has been set.
            object1.Size = layoutElement.Size;

            if (AddMapObjectEvent != null)
            {
                AddMapObjectEvent(object1);
            }

            return Error.OK;
        }

        /// <summary>
        /// First each child writes its state into its own LayoutElement. Then the entity's list is
        /// rebuilt from the children in MapObjects order, so children removed with RemoveMapObject
        /// drop out here.
        /// </summary>
        public void UpdateEntity()
        {
            foreach(var object1 in MapObjects)
            {
                object1.UpdateEntity();
            }

            MapEntity.LayoutElements.Clear();

            foreach (var object1 in MapObjects)
            {
                MapEntity.LayoutElements.Add(object1.LayoutElement);
            }
        }
    }    
}
