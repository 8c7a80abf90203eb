/*
 * Binds a map view to a MapGridObject and keeps the two in step. Dependency properties hold the
 * map's name, image, sizes, display toggles and selection for WPF binding, and several accessors
 * marshal to the dispatcher when called off the UI thread. The constructor subscribes to the grid
 * object's add, clear and image events. Those handlers build or drop MapObjectViewModel entries in
 * MapObjectViewModels and put their controls into MapObjects, the collection the view renders. In
 * config mode, tree nodes dragged onto the map become layout elements; otherwise mouse down, move
 * and up draw a lasso whose enclosed video inputs open in a grid layer. UpdateEntity writes the
 * view state back, and Modified reports each change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.Media;
using SolneDor.ImageResources;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SolneDor.Controls
{
	/// <summary>
	/// Also serves as the DropTarget for tree nodes dragged onto the map; DragOver and Drop act
	/// only in config mode.
	/// </summary>
	public class MapViewModel : GridObjectViewModel, DropTarget
	{
		#region ITEMS
		/// <summary>
		/// Invoked through OnMapObjectViewModelModified when objects are added, deleted, toggled or
		/// repositioned. It is a plain delegate field, so assigning it with = replaces any earlier
		/// handler.
		/// </summary>
		public Action Modified;
        /// <summary>
        /// Set once in the constructor and exposed read-only through IsConfigMode. It enables
        /// drag/drop handling and disables the lasso mouse handlers.
        /// </summary>
        private bool IsConfigModeProperty;
        /// <summary>
        /// Raised by SetDigitalZoomMode with the value DigitalZoomEnabled is about to take, before
        /// the property flips.
        /// </summary>
        public event Action<bool> DigitalZoomModeSwitchedEvent;
		private readonly static Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


		public static readonly DependencyProperty DigitalZoomEnabledProperty = DependencyProperty.Register(
			"DigitalZoomEnabled",
			typeof(bool),
			typeof(MapViewModel),
			new UIPropertyMetadata(false));

		public static readonly DependencyProperty LassoModeEnabledProperty = DependencyProperty.Register(
			"LassoModeEnabled",
			typeof(bool),
			typeof(MapViewModel),
			new UIPropertyMetadata(true));

		public static readonly DependencyProperty LassoModeAvailableProperty = DependencyProperty.Register(
			"LassoModeAvailable",
			typeof(bool),
			typeof(MapViewModel),
			new UIPropertyMetadata(true));

		public static readonly DependencyProperty EyeOptionsAvailableProperty = DependencyProperty.Register(
			"EyeOptionsAvailable",
			typeof(bool),
			typeof(MapViewModel),
			new UIPropertyMetadata(true));

		public static readonly DependencyProperty DigitalZoomAvailableProperty = DependencyProperty.Register(
			"DigitalZoomAvailable",
			typeof(bool),
			typeof(MapViewModel),
			new UIPropertyMetadata(true));

		/// <summary>
		/// SelectedObject and ObjectWasSelected are set together by OnObjectGotFocus and cleared
		/// together by DeleteSelectedObject.
		/// </summary>
		public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
			"SelectedObject",
			typeof(MapObjectViewModel),
			typeof(MapViewModel),
			new UIPropertyMetadata(null));

		public static readonly DependencyProperty ObjectWasSelectedProperty = DependencyProperty.Register(
			"ObjectWasSelected",
			typeof(bool),
			typeof(MapViewModel),
			new UIPropertyMetadata(false));

		public static readonly DependencyProperty EntityImageProperty =
			DependencyProperty.Register("EntityImage",
										typeof(BitmapImage),
										typeof(MapViewModel),
										new UIPropertyMetadata(null));

		/// <summary>
		/// Width and Height are the map's size in image units. Drop, LoadNewBackgroundImage and
		/// OnWindowSizeChanged divide positions by them to work in percentages.
		/// </summary>
		public static readonly DependencyProperty WidthProperty =
				DependencyProperty.Register("Width",
											typeof(double),
											typeof(MapViewModel),
											new UIPropertyMetadata(null));

		public static readonly DependencyProperty HeightProperty =
				DependencyProperty.Register("Height",
											typeof(double),
											typeof(MapViewModel),
											new UIPropertyMetadata(null));

		/// <summary>
		/// Changes to WindowWidth and WindowHeight go through the shared static OnWindowSizeChanged
		/// callback, which ignores unchanged values.
		/// </summary>
		public static readonly DependencyProperty WindowWidthProperty =
				DependencyProperty.Register("WindowWidth",
											typeof(double),
											typeof(MapViewModel),
											new UIPropertyMetadata(new PropertyChangedCallback(OnWindowSizeChanged)));

		public static readonly DependencyProperty WindowHeightProperty =
				DependencyProperty.Register("WindowHeight",
											typeof(double),
											typeof(MapViewModel),
											new UIPropertyMetadata(new PropertyChangedCallback(OnWindowSizeChanged)));

		public static readonly DependencyProperty ZoomBorderWidthProperty = DependencyProperty.Register("ZoomBorderWidth", typeof(int), typeof(MapViewModel), new UIPropertyMetadata(0));
		public static readonly DependencyProperty ZoomBorderHeightProperty = DependencyProperty.Register("ZoomBorderHeight", typeof(int), typeof(MapViewModel), new UIPropertyMetadata(0));
		
		public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
			"MapNameText",
			typeof(string),
			typeof(MapViewModel),
			new UIPropertyMetadata("No Name Map"));

		public static readonly DependencyProperty ShowFieldOfViewProperty =
				DependencyProperty.Register("ShowFieldOfView",
											typeof(bool),
											typeof(MapViewModel),
											new UIPropertyMetadata(true,
																	new PropertyChangedCallback(OnShowFieldOfViewChanged)));

		/// <summary>
		/// Reads block on the dispatcher when called off the UI thread, while writes are queued
		/// with BeginInvoke. A read made right after an off-thread write can therefore still return
		/// the old value. The other marshalled properties follow the same pattern.
		/// </summary>
		public string Name
		{
			get
			{
				return this.CheckAccess() ? (string)GetValue(NameProperty) : Dispatcher.Invoke(() => Name);
				
			}
			set
			{
				if (this.CheckAccess())
				{
					SetValue(NameProperty, value);
				}
				else
				{					
					Dispatcher.BeginInvoke((Action)(() => { Name = value; }));
				}
			}
		}

		public int ZoomBorderHeight
		{
			get
			{
				return this.CheckAccess() ? (int)GetValue(ZoomBorderHeightProperty) : Dispatcher.Invoke(() => ZoomBorderHeight);
			}
			set
			{
				if (this.CheckAccess())
				{
					SetValue(ZoomBorderHeightProperty, value);
				}
				else
				{
					Dispatcher.BeginInvoke((Action)(() => { ZoomBorderHeight = value; }));
				}
			}
		}

		public int ZoomBorderWidth
		{
			get
			{
				return this.CheckAccess() ? (int)GetValue(ZoomBorderWidthProperty) : Dispatcher.Invoke(() => ZoomBorderWidth);
			}
			set
			{
				if (this.CheckAccess())
				{
					SetValue(ZoomBorderWidthProperty, value);
				}
				else
				{
					Dispatcher.BeginInvoke((Action)(() => { ZoomBorderWidth = value; }));
				}
			}
		}
		
		/// <summary>
		/// Calls the instance handler only when the value actually flips. The is-check rejects a
		/// non-bool new value before the casts.
		/// </summary>
		private static void OnShowFieldOfViewChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var d = source as MapViewModel;
			if (e.NewValue is bool && (bool) e.OldValue != (bool) e.NewValue && d != null)
			{
				d.OnShowFieldOfViewChange();
			}
		}

		/// <summary>
		/// Pushes the map-wide flag into both the icon view model and the stored map object of
		/// every entry, then raises Modified once for the whole batch.
		/// </summary>
		protected virtual void OnShowFieldOfViewChange()
		{
			foreach (MapObjectViewModel mapObject in MapObjectViewModels)
			{
				mapObject.IconVM.ShowFieldOfView = ShowFieldOfView;
				mapObject.MapObject.ShowFieldOfView = ShowFieldOfView;
			}

			OnMapObjectViewModelModified();
		}

		public bool ShowFieldOfView
		{
			get
			{
				return this.CheckAccess() ? (bool)GetValue(ShowFieldOfViewProperty) : Dispatcher.Invoke(() => ShowFieldOfView);
			}
			set
			{
				if (this.CheckAccess())
				{
					SetValue(ShowFieldOfViewProperty, value);
				}
				else
				{ 
					Dispatcher.BeginInvoke((Action)(() => { ShowFieldOfView = value; }));
				}
			}
		}

		public static readonly DependencyProperty ShowCustomIconsProperty =
				DependencyProperty.Register("ShowCustomIcons",
											typeof(bool),
											typeof(MapViewModel),
											new UIPropertyMetadata(false,
																	new PropertyChangedCallback(OnShowCustomIconsChanged)));

		public bool ShowCustomIcons
		{
			get
			{
				return this.CheckAccess() ? (bool)GetValue(ShowCustomIconsProperty) : Dispatcher.Invoke(() => ShowCustomIcons);
			}
			set
			{
				if (this.CheckAccess())
				{
					SetValue(ShowCustomIconsProperty, value);
				}
				else
				{
					Dispatcher.BeginInvoke((Action)(() => { ShowCustomIcons = value; }));
				}
			}
		}

		/// <summary>
		/// Same flip-only filter as the field-of-view callback.
		/// </summary>
		private static void OnShowCustomIconsChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var d = source as MapViewModel;
			if (e.NewValue is bool && (bool) e.NewValue != (bool) e.OldValue && d != null)
			{
				d.OnShowCustomIconsChanged();
			}
		}

		/// <summary>
		/// Besides the custom-icon flag, re-applies the field-of-view flag to each object. It then
		/// reloads each icon set so the icons chosen by the new flag are shown.
		/// </summary>
		protected virtual void OnShowCustomIconsChanged()
		{
			foreach (MapObjectViewModel mapObject in MapObjectViewModels)
			{
				mapObject.MapObject.ShowCustomIcons = ShowCustomIcons;
				mapObject.IconVM.ShowFieldOfView = ShowFieldOfView;
				mapObject.MapObject.ShowFieldOfView = ShowFieldOfView;
				mapObject.IconVM.LoadMapIcons();
			}

			OnMapObjectViewModelModified();
		}

		/// <summary>
		/// Icon size bounds used by Drop to derive a default icon size. The scaling factors cancel
		/// out, so only IconSizeMin, IconSizeMax and Width decide the result.
		/// </summary>
		public readonly double IconSizeMin = 22;
		public int SizeOfLabel = 24;
		public double IconSizeMax = 112;
		public double IconSizeRescaleFactor = 5;
		public int SpaceBetweenLabenAndIcon = 8;
		/// <summary>
		/// Parallel to MapObjects: each entry adds one or more controls to MapObjects through
		/// GetControls, and removal code must take it out of both.
		/// </summary>
		protected List<MapObjectViewModel> MapObjectViewModels = new List<MapObjectViewModel>();
		/// <summary>
		/// Everything the view renders: each object's controls, any context menus and, while a
		/// lasso is being drawn, SelectionPolyLine.
		/// </summary>
		public ObservableCollection<UIElement> MapObjects { get; private set; }
		private System.Windows.Point LastMousePosForPan = new System.Windows.Point(0, 0);
		public BitmapImage EntityImage {
			get
			{
				return (BitmapImage)GetValue(EntityImageProperty);
			}
			set
			{
				SetValue(EntityImageProperty, value);
			}
		}	

		public double Width
		{
			get { return (double)GetValue(WidthProperty); }
			set
			{
				SetValue(WidthProperty, value);
			}
		}

		public double Height
		{
			get { return (double)GetValue(HeightProperty); }
			set
			{
				SetValue(HeightProperty, value);
			}
		}

		public double WindowWidth
		{
			get { return (double)GetValue(WindowWidthProperty); }
			set
			{
				SetValue(WindowWidthProperty, value);
			}
		}

		public double WindowHeight
		{
			get { return (double)GetValue(WindowHeightProperty); }
			set
			{
				SetValue(WindowHeightProperty, value);
			}
		}

		/// <summary>
		/// Ratio of window width to map width; for example, a 1280-wide window over a 640-wide map
		/// gives 2. A zero ratio, from a window width of 0, falls back to 1.
		/// </summary>
		public virtual double ScreenScaleFactor
		{
			get
			{
				double screenScaleFactor = WindowWidth / Width;
				if (screenScaleFactor == 0)
				{
					screenScaleFactor = 1;
				}
				return screenScaleFactor;
			}
		}

		/// <summary>
		/// Same formula as ScreenScaleFactor, but virtual on its own, so an override can change one
		/// without the other.
		/// </summary>
		public virtual double ScreenScaleFactorForLabels
		{
			get
			{
				double screenScaleFactor = WindowWidth / Width;
				if (screenScaleFactor == 0)
				{
					screenScaleFactor = 1;
				}
				return screenScaleFactor;
			}
		}

		/// <summary>
		/// Backed by scaleX, which starts at 1. Drop and the lasso stroke thickness read it.
		/// </summary>
		public virtual double ScaleX
		{
			get
			{
				return scaleX;
			}
			set
			{
				scaleX = value;
			}
		}

		/// <summary>
		/// Shares the scaleX field with ScaleX, so setting either one changes both.
		/// </summary>
		public virtual double ScaleXForLabels
		{
			get
			{
				return scaleX;
			}
			set
			{
				scaleX = value;
			}
		}

		public virtual double ScaleY
		{
			get
			{
				return scaleY;
			}
			set
			{
				scaleY = value;
			}
		}

        public bool IsConfigMode
        {
            get
            {
                return IsConfigModeProperty;
            }
        }

		/// <summary>
		/// Lasso and drag/drop exclude each other: enabling the lasso turns drag/drop off, and
		/// disabling it turns drag/drop on.
		/// </summary>
		public bool LassoModeEnabled
		{
			get { return (bool)GetValue(LassoModeEnabledProperty); }
			set
			{
				SetValue(LassoModeEnabledProperty, value);
				if (value)
				{
					IsDragDropAllowed = false;
				}
				else
				{
					IsDragDropAllowed = true;
				}
			}
		}

		public bool LassoModeAvailable
		{
			get { return (bool)GetValue(LassoModeAvailableProperty); }
			set
			{
				SetValue(LassoModeAvailableProperty, value);
			}
		}
		
		public bool EyeOptionsAvailable
		{
			get { return (bool)GetValue(EyeOptionsAvailableProperty); }
			set
			{
				SetValue(EyeOptionsAvailableProperty, value);
			}
		}

		public bool DigitalZoomAvailable
		{
			get { return (bool)GetValue(DigitalZoomAvailableProperty); }
			set
			{
				SetValue(DigitalZoomAvailableProperty, value);
			}
		}

		public bool DigitalZoomEnabled
		{
			get { return (bool)GetValue(DigitalZoomEnabledProperty); }
			set
			{
				SetValue(DigitalZoomEnabledProperty, value);
			}
		}

		public ICommand OpenMapInNewTabCommand { get; private set; }
		public ICommand OpenMapInSideWindowTabCommand { get; private set; }
		public ICommand DeleteSelectedObjectCommand { get; set; }
		public ICommand SwitchLassoModeCommand { get; set; }
		public ICommand DigitalZoomModeCommand { get; private set; }
		
		/// <summary>
		/// Shared by WindowWidth and WindowHeight. Equal old and new values are ignored, and the
		/// instance method then checks that all sizes are positive before rescaling objects.
		/// </summary>
		private static void OnWindowSizeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var mapViewModel = source as MapViewModel;
			if (mapViewModel == null)
			{
				return;
			}
			double value = (double)e.NewValue;
			double oldValue = (double)e.OldValue;

			if (value.Equals(oldValue))
				return;

			mapViewModel.OnWindowSizeChanged();
		}
		#endregion

        protected double scaleX = 1;
        protected double scaleY = 1;

        /// <summary>
        /// True between a lasso mouse down and the matching mouse up. OnMouseMove records points
        /// only while it is set.
        /// </summary>
        private bool SelectionProcessRunning { get; set; }        
		/// <summary>
		/// The polyline is reused across selections. OnMouseDown binds its Points to
		/// SelectionPolylinePointCollection, so adding to the collection extends the drawn line.
		/// </summary>
		private Polyline SelectionPolyLine = new Polyline();
        private PointCollection SelectionPolylinePointCollection = new PointCollection();

		private Point LastMousePositionMove = new Point(0, 0);

		#region PUBLIC
		/// <summary>
		/// The grid object's events are attached before gridObject.Init is called, so any add,
		/// clear or image event raised during Init reaches this view model. ShowFieldOfView and
		/// ShowCustomIcons are read from the map entity last. Their callbacks fire only when the
		/// entity differs from the defaults, true and false.
		/// </summary>
		public MapViewModel(MapGridObject gridObject, bool isConfigMode) : base(gridObject)
		{
			DeleteSelectedObjectCommand = new RelayCommand(o => DeleteSelectedObject());
			SwitchLassoModeCommand = new RelayCommand(param => LassoModeEnabled = !LassoModeEnabled);
			DigitalZoomModeCommand = new RelayCommand(o => SetDigitalZoomMode());
			MapObjects = new ObservableCollection<UIElement>();
            IsConfigModeProperty = isConfigMode;
            IsDragDropAllowed = isConfigMode;
			MapGridObject = gridObject;
			MapGridObject.AddMapObjectEvent += OnAddMapObjects;
			MapGridObject.ClearMapObjectEvent += OnClearMapObjects;
			MapGridObject.UpdateEntityImageEvent += OnUpdateEntityImage;
			gridObject.Init(isConfigMode);
			SetMapObjectVisibility();
			LastMousePosForPan = new Point(0, 0);
			Name = this.MapGridObject.Entity.Name;
			SelectionProcessRunning = false;
			LassoModeEnabled = true;
			ShowFieldOfView = MapGridObject.MapEntity.ShowFieldOfView;
			ShowCustomIcons = MapGridObject.MapEntity.ShowCustomIcons;
		}

		/// <summary>
		/// Unsubscribes from the grid object first, so no add, clear or image event arrives while
		/// children are disposed. It then disposes each child and closes any preview windows held
		/// by the application view model.
		/// </summary>
		public override void Dispose()
		{
		
			if (MapGridObject != null)
			{
				MapGridObject.AddMapObjectEvent -= OnAddMapObjects;
				MapGridObject.ClearMapObjectEvent -= OnClearMapObjects;
				MapGridObject.UpdateEntityImageEvent -= OnUpdateEntityImage;
			}
			base.Dispose();
			foreach (MapObjectViewModel mapObject in MapObjectViewModels)
			{
				mapObject.Dispose();
			}

			if (ApplicationViewModel.ViewModel != null)
			{
				ApplicationViewModel.ViewModel.DisposeExistingPreviewWindows();
			}
		}
		#endregion

		#region SystemViewModel

		/// <summary>
		/// Lets each object apply its own icon visibility rule; it runs once in the constructor.
		/// </summary>
		private void SetMapObjectVisibility()
		{
			foreach (MapObjectViewModel o in MapObjectViewModels)
			{
				o.SetIconVisibility();
			}
		}

		/// <summary>
		/// Besides the base removal, hides the camera preview window.
		/// </summary>
		protected override void RemoveFromLayer(object param)
		{
			base.RemoveFromLayer(param);
			ApplicationViewModel.ViewModel.HidePreviewindow();
		}

		/// <summary>
		/// Fetches a CustomMediaInfo entity by a fixed ID through the installation's entity agent
		/// and copies its Images into a new list. It returns null when the call fails or yields no
		/// entity, so callers must check for null.
		/// </summary>
		public List<CustomMediaEntry> LoadCustomMediaIconList(Guid installationID)
		{
			List<CustomMediaEntry> CustomMediaEntries = null;

			MethodResult<CustomMediaInfo> customMediaEntryResult;
			customMediaEntryResult = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetHeavyweightEntityByID<CustomMediaInfo>(1067);

			if ((customMediaEntryResult.Result == Error.OK) && (customMediaEntryResult.ReturnValue != null))
			{
				CustomMediaEntries = new List<CustomMediaEntry>(customMediaEntryResult.ReturnValue.Images);
			}

			return CustomMediaEntries;
		}
		#endregion
		#region GridObjectViewModel

		/// <summary>
		/// Writes back in order: the image, the name, and the raw background bytes, the last only
		/// after LoadNewBackgroundImage succeeded. Then come both display flags and every map
		/// object, and finally the grid object updates its own entity.
		/// </summary>
		public void UpdateEntity()
		{
			MapGridObject.EntityImage = this.EntityImage;
			MapGridObject.Entity.Name = this.Name;
			if (BackgroundImageBuffer != null)
			{
				MapGridObject.MapEntity.ImageData = BackgroundImageBuffer.ToArray();
			}
			MapGridObject.MapEntity.ShowFieldOfView = ShowFieldOfView;
			MapGridObject.MapEntity.ShowCustomIcons = ShowCustomIcons;

			foreach (MapObjectViewModel mapObject in MapObjectViewModels)
			{
				mapObject.MapObject.ShowFieldOfView = ShowFieldOfView;
				mapObject.MapObject.ShowCustomIcons = ShowCustomIcons;
				mapObject.UpdateEntity();
			}

			MapGridObject.UpdateEntity();
		}
		#endregion

		#region MapViewModel
		/// <summary>
		/// Skips rescaling until both window and map sizes are positive, for example before the
		/// first image has set Width and Height.
		/// </summary>
		protected void OnWindowSizeChanged()
		{
			if (WindowWidth <= 0 || WindowHeight <= 0 || Height <= 0 || Width <= 0)
			{
				return;
			}
			foreach (MapObjectViewModel mapObject in MapObjectViewModels)
			{
				mapObject.OnMapSizeChanged();
			}
		}

		/// <summary>
		/// May be raised off the UI thread, in which case it re-enters itself synchronously on the
		/// dispatcher. Width and Height come from the image's pixel size. If either is 1 or less,
		/// both fall back to 640 by 480.
		/// </summary>
		protected void OnUpdateEntityImage()
		{
			if (this.CheckAccess() == false)
			{
				Dispatcher.Invoke(() => OnUpdateEntityImage());
				return;
			}

			EntityImage = MapGridObject.EntityImage;
			Width = MapGridObject.EntityImage.PixelWidth;
			Height = MapGridObject.EntityImage.PixelHeight;
			if (Width <= 1 || Height <= 1)
			{
				Width = 640;
				Height = 480;
			}
		}

		/// <summary>
		/// Assigning rather than adding to the child's Modified makes this map its only listener.
		/// Every control the child returns is added to MapObjects so it gets rendered.
		/// </summary>
		protected virtual void AddMapObjectViewModel(MapObjectViewModel newMapObjectVM)
		{
			MapObjectViewModels.Add(newMapObjectVM);
			newMapObjectVM.Modified = OnMapObjectViewModelModified;
			foreach (Control control in newMapObjectVM.GetControls())
			{
				MapObjects.Add(control);
			}

			OnMapObjectViewModelModified();
		}

		/// <summary>
		/// Runs on the UI thread, wraps the new map object, adds it, then runs the size pass so the
		/// new icon is scaled to the current window.
		/// </summary>
		protected virtual void OnAddMapObjects(MapObject newMapObject)
		{
			if (this.CheckAccess() == false)
			{
				Dispatcher.Invoke(new Action<MapObject>(OnAddMapObjects), newMapObject);
				return;
			}

            MapObjectViewModel mapObject = new MapObjectViewModel(this, newMapObject);
			AddMapObjectViewModel(mapObject);
			OnWindowSizeChanged();
		}

		

		/// <summary>
		/// Disposes every child before clearing both collections. Clearing MapObjects also removes
		/// the lasso polyline and any context menu it holds.
		/// </summary>
		protected virtual void OnClearMapObjects()
		{
			if (this.CheckAccess() == false)
			{
				Dispatcher.Invoke(() => OnClearMapObjects());
				return;
			}

			foreach(var mapObject in MapObjectViewModels)
			{
				mapObject.Dispose();
			}

			MapObjectViewModels.Clear();
			MapObjects.Clear();
			OnWindowSizeChanged();
		}
		#endregion

		#region INTERN

		/// <summary>
		/// Unhighlights every object, then highlights the focused one and lifts it above the
		/// current top; with ZIndex values 0, 3 and 5 it gets 6. Because the search starts from 0,
		/// all-negative ZIndex values still yield 1.
		/// </summary>
		public void OnObjectGotFocus(MapObjectViewModel mapObjectViewModel)
		{
			ObjectWasSelected = true;
			SelectedObject = mapObjectViewModel;
			double maxZOrder = 0;
			foreach (MapObjectViewModel mapObject in MapObjectViewModels)
			{
				mapObject.HighlightIcon(false);
				if (mapObject.ZIndex > maxZOrder)
				{
					maxZOrder = mapObject.ZIndex;
				}
			}
			mapObjectViewModel.HighlightIcon(true);
			mapObjectViewModel.ZIndex = maxZOrder + 1;
		}

		/// <summary>
		/// Leaving a camera icon hides the preview and resets CurrentCamID to its initial -1. The
		/// label hides unless it is pinned as always visible.
		/// </summary>
		public void OnMouseLeaveIcon(MapObjectViewModel mapObjectViewModel)
		{

			if (mapObjectViewModel.IconVM.IsCamera)
			{
				ApplicationViewModel.ViewModel.HidePreviewindow();
				CurrentCamID = -1;
			}

			if (!mapObjectViewModel.LabelAlwaysVisible)
			{
				mapObjectViewModel.LabelVM.Visible = false;
			}
		}

		/// <summary>
		/// Shows the hover label. Pinned labels are already visible, so nothing changes for them.
		/// </summary>
		public void OnMouseEnterIcon(MapObjectViewModel mapObjectViewModel, Point mousePos, UIElement xamlElement)
		{
			if (mapObjectViewModel.LabelAlwaysVisible)
			{
				return;
			}
			mapObjectViewModel.LabelVM.Visible = true;
		}

		public long CurrentCamID = -1;

		/// <summary>
		/// Same top-of-stack rule as OnObjectGotFocus, without touching highlight or selection.
		/// Calling it on the topmost object still raises it by one.
		/// </summary>
		public void SetIconZOrder(MapObjectViewModel mapObjectViewModel)
		{
			double maxZOrder = 0;
			foreach (MapObjectViewModel iconObject in MapObjectViewModels)
			{
				if (iconObject.ZIndex > maxZOrder)
				{
					maxZOrder = iconObject.ZIndex;
				}
			}
			mapObjectViewModel.ZIndex = maxZOrder + 1;
		}

		/// <summary>
		/// Sets the Move effect only in config mode, and only for tree nodes whose entity is one of
		/// the accepted types. Drop repeats the same type test in negated form, so the two lists
		/// must be changed together.
		/// </summary>
		public virtual void DragOver(DropInfo dropInfo)
		{
            if (!IsConfigMode)
            {
                return;
            }
			if (dropInfo.DragInfo == null)
			{
				return;
			}

			DragInfo dragInfo = dropInfo.DragInfo;

			if (!(dragInfo.SourceItem is MapTreeNodeViewModel))
			{
				return;
			} 
			
			MapTreeNodeViewModel handlerMediaEntryVM = (MapTreeNodeViewModel)dragInfo.SourceItem;

			LightweightEntity entry = GetEntityAgent().GetLightweightEntity(handlerMediaEntryVM.ID);

			if (entry.IsEqualOrSubtypeOf(EntityType.VideoInputUnit) || entry.Type == EntityType.Camera ||
					entry.IsEqualOrSubtypeOf(EntityType.CameraEncoder) || entry.Type == EntityType.Microphone ||
					entry.Type == (EntityType)9805 || entry.Type == (EntityType)9816 || entry.Type == EntityType.AudioInputUnit ||
					entry.Type == (EntityType)9802 || entry.Type == (EntityType)9885 || entry.Type == (EntityType)2361)
			{
				dropInfo.Effects = System.Windows.DragDropEffects.Move;
			}
			else
			{
				return;
			}
		}

		/// <summary>
		/// Turns the drop point into percentages of the map size and hands a new layout element to
		/// the grid object. For example, a drop at (320, 240) on a 640 by 480 map stores 50% and
		/// 50%.
		/// </summary>
		public virtual void Drop(DropInfo dropInfo)
		{
            if (!IsConfigMode)
            {
                return;
            }

			if (dropInfo.DragInfo == null)
			{
				return;
			}

			DragInfo dragInfo = dropInfo.DragInfo;

			if (!(dragInfo.SourceItem is MapTreeNodeViewModel))
			{
				return;
			}
			MapTreeNodeViewModel handlerMediaEntryVM = (MapTreeNodeViewModel)dragInfo.SourceItem;

			LightweightEntity entry = GetEntityAgent().GetLightweightEntity(handlerMediaEntryVM.ID);

			if (!entry.IsEqualOrSubtypeOf(EntityType.VideoInputUnit) && entry.Type != EntityType.Camera &&
					!entry.IsEqualOrSubtypeOf(EntityType.CameraEncoder) && entry.Type != EntityType.Microphone &&
					entry.Type != (EntityType)9805 && entry.Type != (EntityType)9816 && entry.Type != EntityType.AudioInputUnit &&
					entry.Type != (EntityType)9802 && entry.Type != (EntityType)9885 && entry.Type != (EntityType)2361)
			{
				return;
			}

			double posX = (float)dropInfo.DropPosition.X;
			double posY = (float)dropInfo.DropPosition.Y;

			// ScaleX, ScreenScaleFactor and IconSizeRescaleFactor cancel out of the min and max
			// values, leaving IconSizeMin*100/Width and IconSizeMax*100/Width. For a Width of 1000
			// these are 2.2 and 11.2.
			double iconSize = IconSizeRescaleFactor / ScaleX / ScreenScaleFactor;
			double iconSizeInPercent = Width * 5 / 100 * IconSizeRescaleFactor / ScaleX / ScreenScaleFactor;
			double minSizeInPercent = (IconSizeMin * iconSize) / Width * 100 / IconSizeRescaleFactor * ScaleX * ScreenScaleFactor;
			double maxSizeInPercent = (IconSizeMax * iconSize) / Width * 100 / IconSizeRescaleFactor * ScaleX * ScreenScaleFactor;

			// The clamp keeps sizes between 1% and 10%. With 2.2 and 10, the midpoint 6.1 rounds
			// to an icon size of 6%; with a Width of 640, 3.4375 and 10 give 6.72, which rounds to
			// 7.
			minSizeInPercent = Math.Max(minSizeInPercent, 1);
			maxSizeInPercent = Math.Min(maxSizeInPercent, 10);

			float iconsize = (float)Math.Round(minSizeInPercent + (maxSizeInPercent - minSizeInPercent) / 2, 0);

			// The entity's ID ties the element to the dropped item. The map's current display
			// flags are copied so the new object matches the others.
			var layoutObj = new SolneDor.BusinessLogic.HeavyweightEntities.LayoutElement(entry.ID,
				(float)((posX * 100) / Width),				// PosX in %
				(float)((posY * 100) / Height),				// PosY in %
				iconsize,									// Iconsize in %
				(float)0,									// align
				(float)0,									// init rot
				90,											// General FOW angle,
				ShowFieldOfView,
				ShowCustomIcons);

			// No view model is created here; the new object reaches this map only if the grid
			// object raises its add event.
			MapGridObject.AddLayoutObject(layoutObj);
		}

		#endregion
		#region EVENTS

		/// <summary>
		/// Copies the file into memory so the file can be closed and the bytes kept for
		/// UpdateEntity. OnLoad caching decodes the image during EndInit, and Freeze makes the
		/// bitmap usable across threads. On failure it logs and returns, leaving the image, the
		/// buffer and the sizes unchanged.
		/// </summary>
		public void LoadNewBackgroundImage(string filename)
		{
			var bufferStream = new MemoryStream();
			var bitmap = new BitmapImage();
			try
			{
				var fstream = File.OpenRead(filename);
				fstream.CopyTo(bufferStream);
				
				bufferStream.Seek(0, SeekOrigin.Begin);
				fstream.Close();

				bitmap.BeginInit();
				bitmap.CacheOption = BitmapCacheOption.OnLoad;
				bitmap.StreamSource = bufferStream;
				bitmap.EndInit();
				bitmap.Freeze();
			}
			catch (Exception loadBackgroundImageException)
			{
				Log.Error("LoadBackgroundImage", "Can't load file with name: " + filename + " Reason was: " + loadBackgroundImageException);
				return;
			}

			BackgroundImageBuffer = bufferStream;
			EntityImage = bitmap;

			//recalculate map icons
			foreach (MapObjectViewModel mapObject in MapObjectViewModels)
			{
				// Each icon keeps its relative place: its center is taken as a percentage of the
				// old map size and mapped onto the new image. For example, a 40-wide icon at X 300
				// on a 640-wide map has its center at 50%, and on a 1000-wide image it moves to X
				// 480.
				double posX = (float)((mapObject.IconVM.X + mapObject.IconVM.Width / 2) * 100 / Width);     //  in %
				double posY = (float)((mapObject.IconVM.Y + mapObject.IconVM.Height / 2) * 100 / Height);

				mapObject.IconVM.X = posX * EntityImage.Width / 100 - mapObject.IconVM.Width / 2;
				mapObject.IconVM.Y = posY * EntityImage.Height / 100 - mapObject.IconVM.Height / 2;
			}

			//Set new size of the map
			Width = EntityImage.Width;
			Height = EntityImage.Height;

			// Width and Height now match the new image, so the objects are rescaled and the change
			// is reported.
			OnWindowSizeChanged();
			OnMapObjectViewModelModified();
		}
		
		/// <summary>
		/// Null until a background file loads. Once set, UpdateEntity stores its bytes as the map's
		/// image data.
		/// </summary>
		private MemoryStream BackgroundImageBuffer = null;


		/// <summary>
		/// Image width over window width; for example, 1920 over 960 gives 2. It returns 1 when
		/// there is no image, the window width is 0, or a width is not below double.MaxValue, such
		/// as infinity or NaN.
		/// </summary>
		public double CalculateStrechToDesktopFaktor()
		{
			if (EntityImage != null && EntityImage.Width < double.MaxValue && WindowWidth < double.MaxValue && WindowWidth != 0)
			{
				return (EntityImage.Width / (WindowWidth));
			}

			return 1;
		}

		/// <summary>
		/// The lasso runs only outside config mode. The old polyline is removed before it is
		/// re-added, so MapObjects never holds it twice. Context menus are hidden on every
		/// non-config click, whether or not the lasso is on.
		/// </summary>
		public void OnMouseDown(Point position)
		{
            if (IsConfigMode)
            {
                return;
            }

			if (LassoModeEnabled)
			{
                LastMousePositionMove = position;

                MapObjects.Remove(SelectionPolyLine);

                SelectionProcessRunning = true;
                double scaleFactor = (ScaleX != 0) ? ScaleX:1;
                // Thickness is 6 corrected for image stretch and zoom; a stretch of 2 and ScaleX
                // of 4 give 3. A result below 1 falls back to 6: a stretch of 0.5 and ScaleX of 8
                // round 0.375 to 0, so the thickness becomes 6.
                int thickness = (int)Math.Round(6 * CalculateStrechToDesktopFaktor() / scaleFactor);
                if (thickness < 1) { thickness = 6; }

                SelectionPolyLine.Stroke = new System.Windows.Media.SolidColorBrush(SolneDorColors.Red);
                SelectionPolyLine.StrokeThickness = thickness;
                SelectionPolyLine.FillRule = System.Windows.Media.FillRule.EvenOdd;
                SelectionPolyLine.SnapsToDevicePixels = true;

                SelectionPolyLine.Points = SelectionPolylinePointCollection;

                MapObjects.Add(SelectionPolyLine);
			}
			HideAllContextMenus();

		}

		/// <summary>
		/// Finds context menus among the rendered elements by type and hides them through their
		/// view model. Elements whose DataContext is not a MapContextMenuViewModel are skipped. It
		/// also clears every icon highlight.
		/// </summary>
		public void HideAllContextMenus()
		{
			foreach (var iconEle in MapObjects)
			{
				if (iconEle is MapContextMenu)
				{
					MapContextMenuViewModel mapContextMenu = ((iconEle as FrameworkElement)?.DataContext) as MapContextMenuViewModel;
					if (mapContextMenu != null)
					{
						mapContextMenu.Visible = false;
					}
				}
			}
			foreach (var mappedObject in MapObjectViewModels)
			{
				mappedObject.IconVM.IsHighlighted = false;
			}
		}

		/// <summary>
		/// Returns true only when a lasso point was added. If lasso mode was switched off
		/// mid-stroke, the next move ends the selection through OnMouseUp.
		/// </summary>
		public bool OnMouseMove(Point position)
		{
            if (IsConfigMode)
            {
                return false;
            }

            if (!SelectionProcessRunning)
			{   
                return false;
			}

			if (LassoModeEnabled)
			{
                LastMousePositionMove = position;
                SelectionPolylinePointCollection.Add(position);
                return true;
            }
            else
            {
                OnMouseUp();
            }

            return false;
		}

		public void OnMouseUp()
		{
            if (IsConfigMode)
            {
                return;
            }

            if (LassoModeEnabled)
			{
				// Fewer than 3 points do not enclose an area, so the stroke is discarded and the
				// selection ends.
				if (SelectionPolylinePointCollection.Count < 3)
				{
					MapObjects.Remove(SelectionPolyLine);
					SelectionPolylinePointCollection.Clear();
					LastMousePositionMove = new Point(0, 0);
					SelectionProcessRunning = false;
					return;
				}

				// The first point is repeated to close the polygon. SelectionPolyLine.Points is
				// the same collection bound in OnMouseDown.
				MapObjects.Remove(SelectionPolyLine);

				Point firstPoint = SelectionPolyLine.Points[0];
				SelectionPolylinePointCollection.Add(firstPoint);

				// Tests the center of each visible icon against the polygon and collects only
				// entities whose type is VideoInputUnit or a subtype of it.
				LassoCheck lassoCheck = new LassoCheck(SelectionPolylinePointCollection);
				IEntityAgent entityAgent = SolneDor.BusinessLogic.InstallationManager.GetInstance().GetInstallation(this.MapGridObject.Entity.InstallationID).EntityAgent;
				var entries = new List<LightweightEntity>();


				foreach (MapObjectViewModel mapObject in MapObjectViewModels)
				{
					if (mapObject.IconVM.IconVisibility)
					{
						double posX = mapObject.IconVM.X + mapObject.IconVM.Width / 2;
						double posY = mapObject.IconVM.Y + mapObject.IconVM.Height / 2;
						if (lassoCheck.IsInsidePolygon(new Point(posX, posY)) && entityAgent.IsEqualOrSubtypeOf(EntityType.VideoInputUnit, mapObject.MapObject.Entity.Type))
						{
							entries.Add(entityAgent.GetLightweightEntity(mapObject.MapObject.Entity.ID));
						}
					}
				}
				// The points are cleared before the grid layer opens, and the list is passed on
				// even when empty. Outside lasso mode, mouse up only resets the selection state
				// below.
				SelectionPolylinePointCollection.Clear();
				ApplicationViewModel.ViewModel.ShowGridLayer(entries, ApplicationViewModel.ViewModel.CurrentDisplayMode, 0);
			}
			LastMousePositionMove = new Point(0, 0);
			SelectionProcessRunning = false;
		}


		/// <summary>
		/// Same per-object resize as OnWindowSizeChanged, but without its check for positive sizes.
		/// </summary>
		public void ScaleFactorChanged()
		{
			foreach (MapObjectViewModel mapObject in MapObjectViewModels)
			{
				mapObject.OnMapSizeChanged();
			}
		}

		/// <summary>
		/// Resolved anew on each call from the installation that owns the map entity.
		/// </summary>
		public IEntityAgent GetEntityAgent()
		{
			return SolneDor.BusinessLogic.InstallationManager.GetInstance().GetInstallation(this.MapGridObject.Entity.InstallationID).EntityAgent;
		}

		public MapObjectViewModel SelectedObject
		{
			get { return (MapObjectViewModel)GetValue(SelectedObjectProperty); }
			set
			{
				SetValue(SelectedObjectProperty, value);
			}
		}

		public bool ObjectWasSelected
		{
			get { return (bool)GetValue(ObjectWasSelectedProperty); }
			set
			{
				SetValue(ObjectWasSelectedProperty, value);
			}
		}

		/// <summary>
		/// Removes the selected object's controls, its view model and its map object in the grid
		/// object. It then clears the selection, so the delete command does nothing until another
		/// object gains focus.
		/// </summary>
		public void DeleteSelectedObject()
		{
			if (SelectedObject == null) { return; } 

			foreach (Control control in SelectedObject.GetControls())
			{
				MapObjects.Remove(control);
			}
			
			MapObjectViewModels.Remove(SelectedObject);
			MapGridObject.RemoveMapObject(SelectedObject.MapObject);
			ObjectWasSelected = false;
			SelectedObject = null;
			OnMapObjectViewModelModified();
		}


		protected MapGridObject MapGridObject;

		/// <summary>
		/// Losing focus ends any lasso stroke as if the button had been released. This includes
		/// opening the grid layer when three or more points were drawn.
		/// </summary>
		public void OnLostFocus()
		{
			OnMouseUp();
		}

		/// <summary>
		/// Listeners receive the new state before the property changes, so reading
		/// DigitalZoomEnabled inside a handler still returns the old value.
		/// </summary>
		public void SetDigitalZoomMode()
		{
			if (DigitalZoomModeSwitchedEvent != null)
			{
				DigitalZoomModeSwitchedEvent(!DigitalZoomEnabled);
			}

			DigitalZoomEnabled = !DigitalZoomEnabled;
		}

		public void SetLastMousePosForPan(Point lastPos, UIElement element)
		{
			LastMousePosForPan = lastPos;
		}
		/// <summary>
		/// Single funnel for change notifications from the map and from every child, which each
		/// have Modified assigned to this method.
		/// </summary>
		public void OnMapObjectViewModelModified()
		{
			if (Modified != null) Modified();
		}
		#endregion
	}
}
