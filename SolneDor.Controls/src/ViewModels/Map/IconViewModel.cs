/*
 * Holds the view state of one entity icon on a map and relays user interaction with it. It wraps
 * either a MapObjectViewModel or an AdvancedMapObjectViewModel, depending on the constructor used,
 * and reads the entity, the polygon flag and the relative position from whichever one is set.
 * Changes to position, size and rotation invoke the Modified callback. When LockRotationAngles is
 * on, rotation of the icon and of its optional field-of-view model are kept in step in both
 * directions. Dragging moves the wrapped map object within bounds set by OnMapSizeChanged. Drops
 * and clicks on icons whose entity is a videowall screen module go to
 * VideowallDispatcherViewModel; other clicks and wheel moves are raised as events.
 */
namespace SolneDor.Controls.ViewModels.Map
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Printing;
    using System.Reflection;
    using System.Windows;

    using GalaSoft.MvvmLight;

    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.Controls.Map;
    using SolneDor.Controls.ViewModels.Layers;
    using SolneDor.Controls.ViewModels.Map.Advanced;
    using SolneDor.Controls.ViewModels.Map.SpecificMapObject;
    using SolneDor.Controls.ViewModels.TreeViews;
    using SolneDor.Media.GridObjects;
    using SolneDor.TextResources;

    using EntityType = SolneDor.Base.EntityType;
    using SolneDorRightType = SolneDor.Base.RightType;
    using Point = System.Windows.Point;
    using Rectangle = System.Drawing.Rectangle;

    /// <summary>
    /// One instance acts as drag source, drop target and mouse-wheel receiver for its icon, so it
    /// both supplies drag payloads and accepts drops.
    /// </summary>
    public class IconViewModel : ObservableObject, IMapObjectItem, DropTarget, IDisposable, DragSource, IMouseWheelEventReceiver
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool _isAnimated;

        private bool _lockRotationAngles;

        private bool _isSpcRule;

        private bool _isEnabled;

        private SpcRuleStatus _spcRuleStatus;

        private bool _alarmActive;

        private float _rotationAngle;

        private bool _isHighlighted;

        private bool _isCamera;

        private bool _isUnavailable;

        private double _zIndex;

        private bool _highlight;

        private double _x;

        private double _y;

        private double _width;

        private double _height;

        private double _relativeSize;

        /// <summary>
        /// Upper bounds for the relative position used by OnDragDelta. Both stay 0 until
        /// OnMapSizeChanged is called, so any earlier drag clamps the point to the origin.
        /// </summary>
        private double _maxX;

        private double _maxY;

        /// <summary>
        /// Set by the two map-object constructors, left null by the parameterless one, and cleared
        /// by Dispose.
        /// </summary>
        public EntityImageSourceWrapper EntityImage { get; private set; }

        public bool IsAnimated
        {
            get => this._isAnimated;
            set => Set(ref this._isAnimated, value, nameof(IsAnimated));
        }

        public bool LockRotationAngles
        {
            get => this._lockRotationAngles;
            set
            {
                // Only a real change of the lock notifies Modified, because Set returns false when
                // the value is unchanged.
                if (Set(ref this._lockRotationAngles, value, nameof(LockRotationAngles)))
                {
                    Modified?.Invoke();
                }
            }
        }

        public bool IsSpcRule
        {
            get => this._isSpcRule;
            set => Set(ref this._isSpcRule, value, nameof(IsSpcRule));
        }

        public bool IsEnabled
        {
            get => this._isEnabled;
            set => Set(ref this._isEnabled, value, nameof(IsEnabled));
        }

        public SpcRuleStatus SpcRuleStatus
        {
            get => this._spcRuleStatus;
            set => Set(ref this._spcRuleStatus, value, nameof(SpcRuleStatus));
        }

        public bool AlarmActive
        {
            get => this._alarmActive;
            set
            { 
                // The field of view copies the alarm state only on an actual change, and only when
                // one was created.
                if (Set(ref this._alarmActive, value, nameof(AlarmActive)) && HasFieldOfView)
                {
                    this.FieldOfViewViewModel.AlarmActive = value;
                }
            }
        }

        public bool IsHighlighted
        {
            get => this._isHighlighted;
            set => Set(ref this._isHighlighted, value, nameof(IsHighlighted));
        }

        public bool IsCamera
        {
            get => this._isCamera;
            set => Set(ref this._isCamera, value, nameof(IsCamera));
        }

        public bool IsUnavailable
        {
            get => this._isUnavailable;
            set => Set(ref this._isUnavailable, value, nameof(IsUnavailable));
        }

        public bool IconVisibility
        {
            get => this._iconVisibility;
            set => Set(ref this._iconVisibility, value, nameof(IconVisibility));
        }

        /// <summary>
        /// Prefers the plain map object model and falls back to the advanced one, matching
        /// whichever constructor was used.
        /// </summary>
        public bool HasPolygon => MapObjectViewModel?.HasPolygon ?? AdvancedMapObjectViewModel.HasPolygon;

        public event Action MouseDownOnIcon;

        public event Action MouseDownClickIcon;

        public event Action MouseDownUpIcon;

        public event Action MouseWheelUpOnIcon;

        public event Action MouseWheelDownOnIcon;

        public event Action UpdatePositionEvent;
        /// <summary>
        /// Invoked after changes to the rotation lock, rotation, position and size. It is a public
        /// field rather than an event, so assigning it replaces any earlier handler.
        /// </summary>
        public Action Modified;

        public MapObjectViewModel MapObjectViewModel { get; set; }

        public AdvancedMapObjectViewModel AdvancedMapObjectViewModel { get; set; }

        public string AutomationID { get; set; }

        /// <summary>
        /// The parameterless constructor leaves both map object models and the field of view unset.
        /// It sets defaults the other constructors do not set: enabled, camera, no alarm and angle
        /// 0.
        /// </summary>
        public IconViewModel()
        {
            this.IsEnabled = true;
            this.IsCamera = true;
            this.AlarmActive = false;
            this.RotationAngle = 0;
        }

        public FieldOfViewViewModel FieldOfViewViewModel { get; private set; }

        /// <summary>
        /// The view whose data context is FieldOfViewViewModel. Both exist only when requested at
        /// construction.
        /// </summary>
        public FieldOfView FieldOfView { get; }

        public bool HasFieldOfView => this.FieldOfViewViewModel != null;

        /// <summary>
        /// Binds the icon to a plain map object. The entity name becomes the automation ID, and the
        /// image wrapper gets the entity agent of the entity's own installation. A field-of-view
        /// model and view are created only on request, and their angle callback is routed back into
        /// this instance.
        /// </summary>
        public IconViewModel(MapObjectViewModel mapObjectViewModel, IInstallationRepository installationRepository, bool hasFieldOfView)
        {
            this.MapObjectViewModel = mapObjectViewModel;
            AutomationID = this.MapObjectViewModel.MapObject.Entity.Name;
            EntityImage = new EntityImageSourceWrapper(this.MapObjectViewModel.MapObject.Entity, installationRepository.GetInstallationFacade(this.MapObjectViewModel.MapObject.Entity.InstallationID).EntityAgent);
            if (hasFieldOfView)
            {
                this.FieldOfViewViewModel = new FieldOfViewViewModel();
                this.FieldOfViewViewModel.AngleChangedAction = OnFieldOfViewAngleChanged;
                this.FieldOfView = new FieldOfView { DataContext = this.FieldOfViewViewModel };
            }

            // This subscription lets HasPolygon changes on the wrapped model reach bindings of
            // this icon; Dispose removes it.
            this.MapObjectViewModel.PropertyChanged += MapObjectViewModelOnPropertyChanged;
        }

        /// <summary>
        /// Same setup as the plain constructor, but bound to an advanced map object.
        /// </summary>
        public IconViewModel(AdvancedMapObjectViewModel advancedMapObjectViewModel, IInstallationRepository installationRepository, bool hasFieldOfView)
        {
            this.AdvancedMapObjectViewModel = advancedMapObjectViewModel;
            AutomationID = this.AdvancedMapObjectViewModel.MapObject.Entity.Name;
            EntityImage = new EntityImageSourceWrapper(this.AdvancedMapObjectViewModel.MapObject.Entity, installationRepository.GetInstallationFacade(this.AdvancedMapObjectViewModel.MapObject.Entity.InstallationID).EntityAgent);
            if (hasFieldOfView)
            {
                this.FieldOfViewViewModel = new FieldOfViewViewModel();
                this.FieldOfViewViewModel.AngleChangedAction = OnFieldOfViewAngleChanged;
                this.FieldOfView = new FieldOfView { DataContext = this.FieldOfViewViewModel };
            }

            this.AdvancedMapObjectViewModel.PropertyChanged += MapObjectViewModelOnPropertyChanged;
        }

        /// <summary>
        /// The image wrapper is created in the constructor, but its Init is deferred until this
        /// call.
        /// </summary>
        public void LoadIconImage()
        {
            EntityImage.Init();
        }

        /// <summary>
        /// Removes the subscriptions made by the constructors and clears the field-of-view
        /// callback, so that model no longer calls into this instance.
        /// </summary>
        public virtual void Dispose()
        {
            if (MapObjectViewModel != null)
            {
                this.MapObjectViewModel.PropertyChanged -= MapObjectViewModelOnPropertyChanged;
            }

            if (AdvancedMapObjectViewModel != null)
            {
                this.AdvancedMapObjectViewModel.PropertyChanged -= MapObjectViewModelOnPropertyChanged;
            }

            this.MapObjectViewModel = null;
            if (this.FieldOfViewViewModel != null)
            {
                this.FieldOfViewViewModel.AngleChangedAction = null;
            }
            this.EntityImage = null;
        }

        /// <summary>
        /// Forwards only HasPolygon notifications; changes to other properties of the wrapped model
        /// are ignored.
        /// </summary>
        private void MapObjectViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals("HasPolygon", e.PropertyName) || string.Equals("HasPolygon", e.PropertyName))
            {
                RaisePropertyChanged("HasPolygon");
            }
        }

        public float RotationAngle
        {
            get => this._rotationAngle;
            set
            {
                // The step is taken before Set overwrites the old value: going from 10 to 40 gives
                // a diff of -30.
                float diff = RotationAngle - value;
                if (Set(ref this._rotationAngle, value, nameof(RotationAngle)))
                {
                    Modified?.Invoke();

                    // With the lock on, the field of view turns by the same step. For example,
                    // with its angle at 100, the change from 10 to 40 moves it to 130.
                    if (LockRotationAngles)
                    {
                        float newAngle = this.FieldOfViewViewModel.RotationAngle - diff;
                        this.FieldOfViewViewModel.RotationAngle = NormalizeAngle(newAngle);
                    }
                }
            }
        }

        public void OnMapSizeChanged(double mapWidth, double mapHeight)
        {
            this._maxX = mapWidth;
            this._maxY = mapHeight;
        }

        /// <summary>
        /// Called by the field-of-view model when its angle changes. The backing field is written
        /// directly, so the setter's step is not sent back to the field of view and Modified is not
        /// raised. The icon turns by half the reported step: for example, 50 with a step of 20
        /// becomes 40.
        /// </summary>
        private void OnFieldOfViewAngleChanged(float diffRotationAngle)
        {
            if (LockRotationAngles)
            {
                this._rotationAngle = NormalizeAngle(this._rotationAngle - (diffRotationAngle / 2));
                RaisePropertyChanged(nameof(RotationAngle));
            }
        }

        /// <summary>
        /// Shifts the angle by a single turn: -30 becomes 330 and 370 becomes 10, while values from
        /// 0 to 359 are returned unchanged.
        /// </summary>
        private float NormalizeAngle(float angle)
        {
            if (angle < 0)
            {
                return angle + 360;
            }

            if (angle > 359)
            {
                return angle - 360;
            }

            return angle;
        }

        /// <summary>
        /// Adds the drag step to the relative point of whichever map object model is set and clamps
        /// each axis to the range from 0 to the map bound. For example, x at 90 with a step of 30
        /// and a bound of 100 ends at 100.
        /// </summary>
        public void OnDragDelta(double xdiff, double ydiff)
        {
            if (MapObjectViewModel != null)
            {

                double x = MapObjectViewModel.RelativeMapObjectPoint.X;
                double y = MapObjectViewModel.RelativeMapObjectPoint.Y;

                x += xdiff;
                y += ydiff;

                if (x < 0)
                {
                    x = 0;
                }

                if (x > this._maxX)
                {
                    x = this._maxX;
                }

                if (y < 0)
                {
                    y = 0;
                }

                if (y > this._maxY)
                {
                    y = this._maxY;
                }

                this.MapObjectViewModel.RelativeMapObjectPoint = new Point(x, y);
            }
            else
            {
                // Without a plain model, the advanced model is used. After its point is set,
                // UpdateEntity is called on it, a step the plain branch does not take.
                double x = AdvancedMapObjectViewModel.RelativeMapObjectPoint.X;
                double y = AdvancedMapObjectViewModel.RelativeMapObjectPoint.Y;

                x += xdiff;
                y += ydiff;

                if (x < 0)
                {
                    x = 0;
                }

                if (x > this._maxX)
                {
                    x = this._maxX;
                }

                if (y < 0)
                {
                    y = 0;
                }

                if (y > this._maxY)
                {
                    y = this._maxY;
                }

                AdvancedMapObjectViewModel.RelativeMapObjectPoint = new Point(x, y);
                AdvancedMapObjectViewModel.UpdateEntity();
            }
        }

        /// <summary>
        /// Sets the drop effect shown while something is dragged over this icon. Drags of screen
        /// modules and keyboard accounts are always refused. Anything else may be moved onto the
        /// icon only when the icon's entity is a videowall screen module or a subtype of one.
        /// </summary>
        public void DragOver(DropInfo dropInfo)
        {
            if (dropInfo.Data is DragDropObject dragDropObject)
            {
                if (dragDropObject.EntityType == EntityType.VideowallScreenModule || dragDropObject.EntityType == EntityType.KeyboardUserAccount || dragDropObject.EntityType == EntityType.KeyboardGroupAccount || dragDropObject.EntityType == EntityType.KeyboardDispatcherAccount)
                {
                    dropInfo.Effects = DragDropEffects.None;
                    return;
                }
            }

            HeavyweightEntity mapObject = GetMapObject()?.Entity;
            if (mapObject != null && IsEqualOrSubtypeOf(EntityType.VideowallScreenModule, mapObject))
            {
                dropInfo.Effects = DragDropEffects.Move;
                return;
            }

            dropInfo.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// The plain model wins when it has a map object; otherwise the advanced model's object is
        /// returned, or null when neither is set.
        /// </summary>
        private IMapObject GetMapObject()
        {
            if (this.MapObjectViewModel?.MapObject != null)
            {
                return this.MapObjectViewModel.MapObject;
            }

            return AdvancedMapObjectViewModel?.MapObject;
        }

        /// <summary>
        /// Packs the entity's identity and the map object itself into the payload, so a drop on
        /// another icon can read DraggedObject. Nothing is dragged when no map object exists.
        /// </summary>
        public void StartDrag(DragInfo dragInfo)
        {
            IMapObject mapObject = GetMapObject();
            if (mapObject == null)
            {
                return;
            }

            DragDropObject dragDropObject = new DragDropObject
                                                {
                                                    EntityID = mapObject.Entity.ID,
                                                    InstallationID = mapObject.Entity.InstallationID,
                                                    EntityName = mapObject.Entity.Name,
                                                    EntityType = mapObject.Entity.Type,
                                                    DraggedObject = mapObject
                                                };
            dragInfo.Data = dragDropObject;
            dragInfo.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// Acts only when this icon wraps a plain map object whose entity is a screen module, and
        /// the payload type decides what is sent to that module. Unknown payloads, lightweight
        /// entities that cannot be found and dragged objects that are not MapObject are ignored.
        /// </summary>
        public void Drop(DropInfo dropInfo)
        {
            if (this.MapObjectViewModel?.MapObject.Entity != null && IsEqualOrSubtypeOf(EntityType.VideowallScreenModule, this.MapObjectViewModel.MapObject.Entity))
            {
                switch (dropInfo.Data)
                {
                    case UserLiveTreeNodeViewModel node:
                        VideowallDispatcherViewModel.SendLightweightEntityToVideowall((VideowallScreenModuleEntity)this.MapObjectViewModel.MapObject.Entity, node.EntityModel);
                        break;
                    case GridLayerViewModel gridLayerViewModel:
                        VideowallDispatcherViewModel.SendHeavyweightEntityToVideowall((VideowallScreenModuleEntity)this.MapObjectViewModel.MapObject.Entity, gridLayerViewModel.GetGridLayerEntityWithCameraPositions());
                        break;
                    case GridObjectViewModel gridObjectViewModel:
                        {
                            // Grid objects carry only IDs, so the lightweight entity is looked up
                            // first and may be absent.
                            LightweightEntity lightweightEntity = InstallationManager.GetLightweightEntity(gridObjectViewModel.InstallationID, gridObjectViewModel.EntityID);
                            if (lightweightEntity != null)
                            {
                                VideowallDispatcherViewModel.SendLightweightEntityToVideowall((VideowallScreenModuleEntity)this.MapObjectViewModel.MapObject.Entity, lightweightEntity);
                            }

                            break;
                        }

                    case DragDropObject dragDropObject:
                        {
                            if (dragDropObject.DraggedObject is MapObject mapObject)
                            {
                                VideowallDispatcherViewModel.SendHeavyweightEntityToVideowall((VideowallScreenModuleEntity)this.MapObjectViewModel.MapObject.Entity, mapObject.Entity);
                            }

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Clicks on screen modules go to the videowall dispatcher instead of raising
        /// MouseDownClickIcon. Any exception is logged at info level and not rethrown.
        /// </summary>
        public void OnMouseClick()
        {
            try
            {
                if (this.MapObjectViewModel?.MapObject.Entity != null && IsEqualOrSubtypeOf(EntityType.VideowallScreenModule, this.MapObjectViewModel.MapObject.Entity))
                {
                    VideowallDispatcherViewModel.VideowallScreenModuleClicked((VideowallScreenModuleEntity)this.MapObjectViewModel.MapObject.Entity);
                }
                else
                {
                    this.MouseDownClickIcon?.Invoke();
                }
            }
            catch (Exception ex)
            {
                Log.Info(nameof(OnMouseClick), "Exception: " + ex);
            }
        }

        public void OnMouseDown()
        {
            this.MouseDownOnIcon?.Invoke();
        }

        public void OnMouseUp()
        {
            this.MouseDownUpIcon?.Invoke();
        }

        public void MouseWheelUp()
        {
            this.MouseWheelUpOnIcon?.Invoke();
        }

        public void MouseWheelDown()
        {
            this.MouseWheelDownOnIcon?.Invoke();
        }

        /// <summary>
        /// The rectangle truncates position and size to integers, so an X of 10.7 is shown as 10.
        /// </summary>
        public override string ToString()
        {
            return $"{GetType().Name} for {this.MapObjectViewModel?.MapObject?.LightweightEntity?.Name}, full rect {new Rectangle((int)X, (int)Y, (int)Width, (int)Height)}";
        }

        /// <summary>
        /// Virtual, so the type check, which asks the installation holding the entity, can be
        /// replaced in a subclass.
        /// </summary>
        protected virtual bool IsEqualOrSubtypeOf(EntityType superType, HeavyweightEntity entityToCheck)
        {
            return InstallationManager.GetInstance().GetInstallation(entityToCheck.InstallationID).IsEqualOrSubtypeOf(superType, entityToCheck.Type);
        }

        public double ZIndex
        {
            get => this._zIndex;
            set => Set(ref this._zIndex, value, nameof(ZIndex));
        }

        public bool Highlight
        {
            get => this._highlight;
            set => Set(ref this._highlight, value, nameof(Highlight));
        }

        public double X
        {
            get => this._x;
            set
            {
                // A real change notifies position listeners first and then Modified.
                if (Set(ref this._x, value, nameof(X)))
                {
                    this.UpdatePositionEvent?.Invoke();
                    this.Modified?.Invoke();
                    RaisePropertyChanged(nameof(X));
                }
            }
        }

        public double Y
        {
            get => this._y;
            set
            {
                if (Set(ref this._y, value, nameof(Y)))
                {
                    this.UpdatePositionEvent?.Invoke();
                    this.Modified?.Invoke();
                    RaisePropertyChanged(nameof(Y));
                }
            }
        }

        public double Width
        {
            get => this._width;
            set
            {
                // Width and Height changes notify only Modified; position listeners are not
                // called.
                if (Set(ref this._width, value, nameof(Width)))
                {
                    OnSizeChanged();
                }
            }
        }

        public double Height
        {
            get => this._height;
            set
            {
                if (Set(ref this._height, value, nameof(Height)))
                {
                    OnSizeChanged();
                }
            }
        }

        private void OnSizeChanged()
        {
            Modified?.Invoke();
        }

        public double RelativeSize
        {
            get => this._relativeSize;
            set => Set(ref this._relativeSize, value, nameof(RelativeSize));
        }

        /// <summary>
        /// Icons start visible.
        /// </summary>
        private bool _iconVisibility = true;
    }
}
