/*
 * Backs an interactive map view: it overlays map object view models on a GIS map control and keeps
 * them in step with a grid object's map entity and with the map's position and scale. The
 * constructor wires the grid object's add, remove, change and entity events to handlers and
 * subscribes to the map's property changes. Changes to scale, X or Y reposition icons and toggle
 * fields of view; scale changes also schedule a delayed re-clustering. Re-clustering rebuilds the
 * displayed controls from clusters, unclustered points and polygons. Edits raise Modified unless
 * suppressed through SetIgnoreModified/ResetIgnoreModified.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using System.Collections.ObjectModel;
using System.Linq;
using SolneDor.AdvancedMapBase;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Helpers;
using SolneDor.Controls.ViewModels.Map.Advanced.ClusterStrategy;
using SolneDor.Media.GridObjects;
using SolneDor.Base;
using GalaSoft.MvvmLight;

namespace SolneDor.Controls.ViewModels.Map.Advanced
{
	public class AdvancedMapViewModel : GridObjectViewModel, IConfigAdvancedMapViewModel
	{
		private readonly IAdvancedMap _advancedMap;

		/// <summary>
		/// Map scale at or below which fields of view and polygon labels are shown. At scale 2500
		/// they are visible; at 3500 they are hidden.
		/// </summary>
		private const long MAX_SCALE_FOR_FIELD_OF_VIEW_DISPLAYING = 3000;

		private Control _advancedMapControl;

		internal readonly IDialogService DialogService;

		private IAdvancedMapGridObject _mapGridObject;

		/// <summary>
		/// Created with DelayedCheckClusterStateChanged and the arguments 500 and 5000. Each Scale
		/// change requests execution, it is shared with MapObjectHandler, and it is disposed in
		/// Dispose.
		/// </summary>
		private readonly IDelayedExecution _delayedExecution;

		private readonly ClusterStrategy.IClusterAlgorithm _clusterAlgorithm;

		internal readonly MouseHandler MouseHandler;

		private readonly ZoomHandler _zoomHandler;

		private readonly MapObjectHandler _mapObjectHandler;

		private readonly DragDrop _dragDrop;

		public Control GisMapControl
		{
			get { return _advancedMapControl; }
			set { Set(ref _advancedMapControl, value); }
		}

		public bool LassoModeAvailable { get; set; }

		public bool LassoModeEnabled { get; set; }

		private readonly ICloneSettings _cloneSettings = new CloneSettings();

		private double _windowWidth;
		private double _windowHeight;
		/// <summary>
		/// While true, OnAdvancedMapObjectViewModelModified does not raise Modified. It is toggled
		/// only through the SetIgnoreModified/ResetIgnoreModified pair.
		/// </summary>
		private bool _ignoreModified;

		public double ScreenScaleFactor { get; } = 1;

		private string _name = "No Name Map";
		private double _width;
		private double _height;

		private IMapObjectSelectionStrategy _selectionStrategy;
		private bool _isDrawingModeEnabled;
		private bool _eyeOptionsAvailable = true;
		private bool _showFieldOfView = true;

		public bool Show1x1LayerAllowed { get; set; } = true;

		public bool EyeOptionsAvailable
		{
			get { return _eyeOptionsAvailable; }
			set
			{
				if (value != _eyeOptionsAvailable)
				{
					Set(ref _eyeOptionsAvailable, value);
				}
			}
		}

		public double WindowWidth
		{
			get { return _windowWidth; }
			set
			{
				// Set returns true only on a real change, so repeated equal values do not relayout
				// icons. OnWindowSizeChanged reads the control's actual size, not this value.
				if (Set(ref _windowWidth, value))
				{
					OnWindowSizeChanged();
				}
			}
		}

		public double WindowHeight
		{
			get { return _windowHeight; }
			set
			{
				if (Set(ref _windowHeight, value))
				{
					OnWindowSizeChanged();
				}
			}
		}

		/// <summary>
		/// Refreshes every object's field-of-view visibility, then applies the scale rule on top,
		/// and finally reports the change as a modification.
		/// </summary>
		protected virtual void OnShowFieldOfViewChanged()
		{
			foreach (IMapObjectViewModel mapObjectViewModel in MapObjectViewModels)
			{
				mapObjectViewModel.UpdateIsFieldOfViewVisible();
				// Does nothing when ShowFieldOfView is false, so turning the option off relies
				// only on UpdateIsFieldOfViewVisible.
				CheckIfFieldOfViewShouldBeDisplayed(mapObjectViewModel);
			}

			OnAdvancedMapObjectViewModelModified();
		}

		public void OnAdvancedMapObjectViewModelModified()
		{
			if (!_ignoreModified)
			{
				Modified?.Invoke();
			}
		}

		/// <summary>
		/// Returns the previous flag so that nested suppressions restore correctly. If an outer
		/// caller has already set it to true, the inner ResetIgnoreModified puts back true rather
		/// than false.
		/// </summary>
		internal bool SetIgnoreModified()
		{
			bool storedValue = _ignoreModified;
			_ignoreModified = true;
			return storedValue;
		}

		internal void ResetIgnoreModified(bool storedValue)
		{
			_ignoreModified = storedValue;
		}

		public bool ShowFieldOfView
		{
			get { return _showFieldOfView; }
			set
			{
				if (value != _showFieldOfView)
				{
					// The field is stored before OnShowFieldOfViewChanged runs, because
					// CheckIfFieldOfViewShouldBeDisplayed reads the new value.
					Set(ref _showFieldOfView, value);
					OnShowFieldOfViewChanged();
				}
			}
		}

		public double Width
		{
			get { return _width; }
			set { Set(ref _width, value); }
		}

		public double Height
		{
			get { return _height; }
			set { Set(ref _height, value); }
		}

		public bool IsConfigMode { get; }

		public string Name
		{
			get { return _name; }
			set { Set(ref _name, value); }
		}

		public AdvancedMapViewModel(IDialogService dialogService,
			IAdvancedMapGridObject gridObject, IAdvancedMap advancedMap,
			ClusterStrategy.IClusterAlgorithm clusterAlgorithm, bool isConfigMode)
			: base(gridObject)
		{
			DeleteSelectedObjectCommand = new RelayCommand(param => DeleteSelectedObjects());
			MapObjects = new ObservableCollection<UIElement>();
			DialogService = dialogService;
			_mapGridObject = gridObject;
			_mapGridObject.Init(false);
			_mapGridObject.MapEntityChanged += OnMapEntityChanged;
			_advancedMap = advancedMap;
			_clusterAlgorithm = clusterAlgorithm;
			HandleNewGisMapControl();
			IsConfigMode = isConfigMode;
			IsDragDropAllowed = true;
			if (IsConfigMode)
			{
				// Config mode allows multiple selection, with a key check deciding how clicks
				// combine; otherwise clicking selects a single object.
				_selectionStrategy = new MultiMapObjectSelectionStrategy(new DefaultKeyCheck(), MapObjectViewModels, SelectedObjects);
			}
			else
			{
				_selectionStrategy = new SingleMapObjectSelectionStrategy(MapObjectViewModels, SelectedObjects);
			}
			((INotifyPropertyChanged)_advancedMap).PropertyChanged += OnAdvancedMapPropertyChanged;
			// Passing true forces SetLocation from the stored entity coordinates, even when the
			// map URL is unchanged.
			UpdateFromMapEntity(true);
			_delayedExecution = new DelayedExecutionWithTimer(DelayedCheckClusterStateChanged, 500, 5000);
			_dragDrop = new DragDrop(this);
			MouseHandler = new MouseHandler(this);
			_zoomHandler = new ZoomHandler(this, _advancedMap);
			_mapObjectHandler = new MapObjectHandler(this, _delayedExecution);

			// MapObjectHandler receives the grid object's object events and the shared delayed
			// execution; Dispose detaches these same handlers.
			_mapGridObject.MapObjectAdded += _mapObjectHandler.OnMapObjectAdded;
			_mapGridObject.MapObjectRemoved += _mapObjectHandler.OnMapObjectRemoved;
			_mapGridObject.MapObjectChanged += _mapObjectHandler.OnMapObjectChanged;
		}

		/// <summary>
		/// Copies the name and the field-of-view flag from the entity. The map URI is replaced only
		/// when it differs from the current OriginalString, and a new map always forces relocation.
		/// Example: an entity change with an unchanged URL and updateLocation false leaves the view
		/// where the user moved it.
		/// </summary>
		private void UpdateFromMapEntity(bool updateLocation)
		{
			AdvancedMapEntity mapEntity = _mapGridObject.MapEntity;
			Name = mapEntity.Name;
			ShowFieldOfView = _mapGridObject.MapEntity.ShowFieldOfView;
			if (!string.Equals(_advancedMap.MapUri?.OriginalString, mapEntity.MapUrl))
			{
				_advancedMap.MapUri = new Uri(mapEntity.MapUrl);
				updateLocation = true;
			}
			if (updateLocation)
			{
				_advancedMap.SetLocation(mapEntity.CoordinateX, mapEntity.CoordinateY, mapEntity.Scale);
			}
		}

		private void OnGisMapControlSizeChanged(object sender, SizeChangedEventArgs e)
		{
			OnWindowSizeChanged();
		}

		public override void Dispose()
		{
			// The callbacks are cleared first, so no Modified or SelectedObjectChanged fires
			// during teardown.
			SelectedObjectChanged = null;
			Modified = null;
			_delayedExecution.Dispose();
			if (GisMapControl != null)
			{
				((INotifyPropertyChanged)_advancedMap).PropertyChanged -= OnAdvancedMapPropertyChanged;
			}
			if (_mapGridObject != null)
			{
				// The handlers are detached before the grid object is disposed, so no late event
				// can reach MapObjectHandler.
				_mapGridObject.MapObjectAdded -= _mapObjectHandler.OnMapObjectAdded;
				_mapGridObject.MapObjectRemoved -= _mapObjectHandler.OnMapObjectRemoved;
				_mapGridObject.MapObjectChanged -= _mapObjectHandler.OnMapObjectChanged;
				_mapGridObject.Dispose();
			}
			_mapGridObject = null;

			base.Dispose();
			MapObjectViewModels.ForEach(vm => vm.Dispose());
			MapObjectViewModels.Clear();
			ApplicationViewModel.ViewModel.PreviewWindowHandling.DisposeExistingPreviewWindows();
		}

		private void OnMapEntityChanged()
		{
			// When CheckAccess fails, the method re-invokes itself through DelegateUtils.Invoke
			// and returns, so the update only runs where the check passes.
			if (!DelegateUtils.CheckAccess())
			{
				DelegateUtils.Invoke(OnMapEntityChanged);
				return;
			}
			UpdateFromMapEntity(false);
		}

		/// <summary>
		/// Takes the size from the control's actual layout. It stops before repositioning when
		/// either dimension is zero or negative, for example before the control has been laid out.
		/// </summary>
		internal void OnWindowSizeChanged()
		{
			Width = GisMapControl.ActualWidth;
			Height = GisMapControl.ActualHeight;
			if (Height <= 0 || Width <= 0)
			{
				return;
			}

			foreach (IMapObjectViewModel viewModel in MapObjectViewModels)
			{
				viewModel.UpdateIconPosition();
				viewModel.OnMapSizeChanged();
			}
		}

		public void OnObjectGotFocus(IMapObjectViewModel mapObjectViewModel)
		{
			// Switches to the first tab only when the new selection is of a different kind than
			// the current one.
			if (IsDifferentObjectSelected(FirstSelectedObject, mapObjectViewModel))
			{
				SelectedTabIndex = 0;
			}
			_selectionStrategy.OnObjectSelected(mapObjectViewModel);
			OnSelectedObjectChanged();
		}

		private void OnSelectedObjectChanged()
		{
			RaisePropertyChanged("FirstSelectedObject");
			RaisePropertyChanged("FirstSelectedObjectExists");
			RaisePropertyChanged("IsSingleSelection");
			RaisePropertyChanged("RelativeIconSizeOfSelectedObjects");
			SelectedObjectChanged?.Invoke();
			// Any selection other than exactly one object forces the first tab, including an empty
			// selection.
			if (!IsSingleSelection)
			{
				SelectedTabIndex = 0;
			}
		}

		public void OnMouseEnterIcon(IMapObjectViewModel mapObjectViewModel)
		{
			MouseHandler.OnMouseEnterIcon(mapObjectViewModel);
		}

		public void OnMouseLeaveIcon(IMapObjectViewModel mapObjectViewModel)
		{
			MouseHandler.OnMouseLeaveIcon(mapObjectViewModel);
		}

		/// <summary>
		/// Compares kinds, not identity. The result is true when either side is null, when polygon
		/// support differs, or when the camera flag differs; a missing IconViewModel yields null,
		/// which differs from true or false. Two cameras give false, so the tab is kept.
		/// </summary>
		private bool IsDifferentObjectSelected(IMapObjectViewModel currentSelectedObject, IMapObjectViewModel newSelectedObject)
		{
			if (currentSelectedObject == null || newSelectedObject == null)
			{
				return true;
			}

			if (currentSelectedObject.SupportsPolygon != newSelectedObject.SupportsPolygon)
			{
				return true;
			}

			bool? currentSelectedObjectIsCamera = currentSelectedObject.IconViewModel?.IsCamera;
			bool? newSelectedObjectIsCamera = newSelectedObject.IconViewModel?.IsCamera;
			if (currentSelectedObjectIsCamera != newSelectedObjectIsCamera)
			{
				return true;
			}
			
			return false;
		}

		public ICommand DeleteSelectedObjectCommand { get; }

		public IMapObjectViewModel FirstSelectedObject
		{
			get
			{
				if (SelectedObjects.Count > 0)
				{
					return SelectedObjects[0];
				}
				return null;
			}
		}

		public bool FirstSelectedObjectExists => FirstSelectedObject != null;

		public bool IsSingleSelection => SelectedObjects.Count == 1;

		public Action Modified { get; set; }

		public bool IsDrawingModeEnabled
		{
			get { return _isDrawingModeEnabled; }
			set
			{
				// An unchanged value returns early, so setting true twice does not clear the
				// polygon a second time.
				if (!Set(ref _isDrawingModeEnabled, value))
				{
					return;
				}
				if (value)
				{
					// Entering drawing mode discards the first selected object's existing polygon
					// points, so drawing starts from an empty polygon.
					FirstSelectedObject?.PolygonViewModel.Polygon.Points.Clear();
					FirstSelectedObject?.PolygonViewModel.EnableDrawingModeSettings();
				}
				else
				{
					FirstSelectedObject?.PolygonViewModel.DisableDrawingModeSettings();
				}
			}
		}

		public Action SelectedObjectChanged { get; set; }

		private int _selectedTabIndex;

		public int SelectedTabIndex
		{
			get { return _selectedTabIndex; }
			set { Set(ref _selectedTabIndex, value); }
		}

		/// <summary>
		/// The getter reports only the first selected object's size, or 0 with no selection. The
		/// setter applies to all selected objects; with three selected, setting 1.5 gives each 1.5.
		/// </summary>
		public double RelativeIconSizeOfSelectedObjects
		{
			get
			{
				if (!FirstSelectedObjectExists)
				{
					return 0;
				}

				return FirstSelectedObject.RelativeSize;
			}
			set
			{
				foreach (IMapObjectViewModel mapObjectViewModel in SelectedObjects)
				{
					mapObjectViewModel.RelativeSize = value;
				}
				RaisePropertyChanged("RelativeIconSizeOfSelectedObjects");
			}
		}

		/// <summary>
		/// Pushes the map-wide field-of-view flag into the map entity and every map object, lets
		/// each view model write its own state, and only then updates the grid object.
		/// </summary>
		public void UpdateEntity()
		{
			_mapGridObject.MapEntity.ShowFieldOfView = ShowFieldOfView;
			foreach (IMapObjectViewModel mapObjectViewModel in MapObjectViewModels)
			{
				mapObjectViewModel.MapObject.ShowFieldOfView = ShowFieldOfView;
				mapObjectViewModel.UpdateEntity();
			}

			_mapGridObject.UpdateEntity();
		}

		public void DeleteSelectedObjects()
		{
			// Removes the selected objects from the working list. DeleteObject then removes their
			// controls, tells the grid object and clears polygon points. Notifications and
			// Modified fire after the selection is cleared.
			SelectedObjects.ForEach(mapObjectViewModel => MapObjectViewModels.Remove(mapObjectViewModel));
			SelectedObjects.ForEach(DeleteObject);
			SelectedObjects.Clear();
			OnSelectedObjectChanged();
			OnAdvancedMapObjectViewModelModified();
		}

		private void DeleteObject(IMapObjectViewModel mapObjectViewModel)
		{
			// Removes the object's controls from MapObjects, so it disappears from the display as
			// well as from the model.
			mapObjectViewModel.GetControls().ForEach(control => MapObjects.Remove(control));
			MapObjectViewModels.Remove(mapObjectViewModel);
			_mapGridObject.RemoveMapObject(mapObjectViewModel.MapObject);
			if (mapObjectViewModel.HasPolygon)
			{
				mapObjectViewModel.PolygonViewModel.Polygon.Points.Clear();
			}
		}

		private void OnAdvancedMapPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A new MapControl is rewired. Any other property counts as a settings change, and the
			// size is refreshed in either case.
			if (e.PropertyName.Equals("MapControl"))
			{
				HandleNewGisMapControl();
			}
			else
			{
				MapSettingsChanged?.Invoke();
			}
			Width = _advancedMapControl.ActualWidth;
			Height = _advancedMapControl.ActualHeight;
			if (e.PropertyName.Equals("Scale") || e.PropertyName.Equals("X") || e.PropertyName.Equals("Y"))
			{
				// Panning and zooming only reposition existing objects, so Modified is suppressed
				// here and the previous suppression state is restored afterwards.
				bool ignoreModifiedValue = SetIgnoreModified();
				foreach (IMapObjectViewModel mapObjectViewModel in MapObjectViewModels)
				{
					CheckIfFieldOfViewShouldBeDisplayed(mapObjectViewModel);
					mapObjectViewModel.UpdateIconPosition();
				}
				ResetIgnoreModified(ignoreModifiedValue);
			}
			if (e.PropertyName.Equals("Scale"))
			{
				_delayedExecution.RequestExecution();
			}
		}

		/// <summary>
		/// Detaches SizeChanged from the old control before attaching to the new one, then reads
		/// the new control's size immediately.
		/// </summary>
		private void HandleNewGisMapControl()
		{
			if (GisMapControl != null)
			{
				GisMapControl.SizeChanged -= OnGisMapControlSizeChanged;
			}
			GisMapControl = _advancedMap.MapControl;
			GisMapControl.SizeChanged += OnGisMapControlSizeChanged;
			OnWindowSizeChanged();
		}

		/// <summary>
		/// Runs through the delayed execution. Filtering first removes old cluster view models and
		/// takes polygon objects out, so that only point objects, with the arguments 50 and 2,
		/// reach the clustering algorithm.
		/// </summary>
		private void DelayedCheckClusterStateChanged()
		{
			List<IMapObjectViewModel> polygonMapObjectViewModels = FilterMapObjectViewModelsBeforeClustering().ToList();
			ClusterResult result = _clusterAlgorithm.ComputeClusters(MapObjectViewModels.ToArray(), 50, 2);
			DisplayMapObjectViewModels(result, polygonMapObjectViewModels);
		}

		private IEnumerable<IMapObjectViewModel> FilterMapObjectViewModelsBeforeClustering()
		{
			if (!DelegateUtils.CheckAccess())
			{
				// When CheckAccess fails, the same method runs through a Func<object>, and the
				// boxed result is cast back.
				return (IEnumerable<IMapObjectViewModel>)DelegateUtils.Invoke(new Func<object>(FilterMapObjectViewModelsBeforeClustering));
			}
			// Previous cluster view models are dropped so that clusters are never clustered again
			// on the next run.
			MapObjectViewModels.RemoveAll(mapObjectViewModel => mapObjectViewModel is ClusterMapObjectViewModel);
			List<IMapObjectViewModel> polygonMapObjectViewModels = MapObjectViewModels.FindAll(mapObjectViewModel => mapObjectViewModel.HasPolygon).ToList();
			MapObjectViewModels.RemoveAll(mapObjectViewModel => mapObjectViewModel.HasPolygon);
			return polygonMapObjectViewModels;
		}

		/// <summary>
		/// Rebuilds MapObjects from scratch. Each cluster gets a new ClusterMapObjectViewModel in
		/// the working list. Unclustered points are shown individually, with their icon visibility
		/// restored from the map object. Polygons are shown with their icons hidden. Clustered
		/// members stay in MapObjectViewModels, but their controls are no longer displayed.
		/// </summary>
		private void DisplayMapObjectViewModels(ClusterResult result, List<IMapObjectViewModel> polygonMapObjectViewModels)
		{
			if (!DelegateUtils.CheckAccess())
			{
				DelegateUtils.Invoke(new Action<ClusterResult, List<IMapObjectViewModel>>(DisplayMapObjectViewModels), new object[] { result, polygonMapObjectViewModels });
				return;
			}
			MapObjects.Clear();
			if (result.Clusters.Count > 0)
			{
				foreach (KeyValuePair<int, DbScanPoint[]> cluster in result.Clusters)
				{
					ClusterMapObjectViewModel mapObjectViewModel = new ClusterMapObjectViewModel(cluster.Value.Select(v => v.Feature), this);
					MapObjectViewModels.Add(mapObjectViewModel);
					mapObjectViewModel.GetControls().ForEach(control => MapObjects.Add(control));
				}
			}
			foreach (DbScanPoint noisePoint in result.Noise)
			{
				noisePoint.Feature.IconViewModel.IconVisibility = noisePoint.Feature.MapObject.Visibility;
				noisePoint.Feature.GetControls().ForEach(control => MapObjects.Add(control));
			}
			foreach (IMapObjectViewModel polygonMapObjectViewModel in polygonMapObjectViewModels)
			{
				polygonMapObjectViewModel.IconViewModel.IconVisibility = false;
				polygonMapObjectViewModel.GetControls().ForEach(control => MapObjects.Add(control));
			}
			// Polygons return to the working list at the end, so the next filtering pass finds
			// them again.
			MapObjectViewModels.AddRange(polygonMapObjectViewModels);
		}

		/// <summary>
		/// Does nothing when ShowFieldOfView is off. Otherwise, fields of view and polygon labels
		/// are visible at scale 3000 or less and hidden at 3001 or more.
		/// </summary>
		internal void CheckIfFieldOfViewShouldBeDisplayed(IMapObjectViewModel mapObjectViewModel)
		{
			if (!ShowFieldOfView)
			{
				return;
			}
			if (_advancedMap.Scale <= MAX_SCALE_FOR_FIELD_OF_VIEW_DISPLAYING)
			{
				mapObjectViewModel.UpdateIsFieldOfViewVisibleDependingOnScale(true);
				mapObjectViewModel.UpdateIsPolygonLabelVisibleDependingOnScale(true);
			}
			else
			{
				mapObjectViewModel.UpdateIsFieldOfViewVisibleDependingOnScale(false);
				mapObjectViewModel.UpdateIsPolygonLabelVisibleDependingOnScale(false);
			}
		}

		public void SetMapSettings(SettingsViewModel settings)
		{
			_advancedMap.SetLocation(settings.CoordinateX, settings.CoordinateY, settings.Scale);
			// The location is always applied, but a blank MapUrl keeps the current map.
			if (!string.IsNullOrWhiteSpace(settings.MapUrl))
			{
				_advancedMap.MapUri = new Uri(settings.MapUrl);
			}
		}

		public SettingsViewModel GetMapSettings()
		{
			return new SettingsViewModel
			{
				CoordinateX = _advancedMap.X,
				CoordinateY = _advancedMap.Y,
				Scale = (int)_advancedMap.Scale,
				MapUrl = _advancedMap.MapUri?.OriginalString
			};
		}

		public Action MapSettingsChanged { get; set; }

		public ObservableCollection<IMapObjectViewModel> SelectedObjects { get; } = new ObservableCollection<IMapObjectViewModel>();

		public ObservableCollection<UIElement> MapObjects { get; }

		/// <summary>
		/// The working list of all object view models, including cluster view models after
		/// clustering. MapObjects holds only the controls actually displayed.
		/// </summary>
		internal List<IMapObjectViewModel> MapObjectViewModels = new List<IMapObjectViewModel>();

		public Point LocationToScreen(Point p)
		{
			return _advancedMap.LocationToScreen(p);
		}

		public Point ScreenToLocation(Point p)
		{
			return _advancedMap.ScreenToLocation(p);
		}

		public IEntityAgent GetEntityAgent()
		{
			return InstallationManager.GetInstance().GetInstallation(_mapGridObject.Entity.InstallationID).EntityAgent;
		}

		public virtual void DragOver(DropInfo dropInfo)
		{
			_dragDrop.DragOver(dropInfo);
		}

		public virtual void Drop(DropInfo dropInfo)
		{
			_dragDrop.Drop(dropInfo);
		}

		internal bool IsAdvancedMapLicenseExceeded(int mapObjectViewModelsCount)
		{
			int maxLicensedCameras = InstallationManager.GetInstance()
				.GetInstallation(_mapGridObject.Entity.InstallationID)
				.LicenseAgent.CurrentLicense.AdvancedMapItemCount;

			// Reaching the licensed count is allowed: with a limit of 10, a count of 10 passes and
			// 11 is exceeded.
			return mapObjectViewModelsCount > maxLicensedCameras;
		}

		public virtual void Drop(long entityId, double posX, double posY)
		{
			_dragDrop.Drop(entityId, posX, posY);
		}

		internal void RemoveMapObject(long entityId)
		{
			DeleteObject(MapObjectViewModels.Find(mapObjectViewModel => mapObjectViewModel.MapObject.LightweightEntity.ID == entityId));
		}

		internal void AddMapElement(long entityId, double posX, double posY)
		{
			// Converts the drop position from screen to map location. The (int) cast drops the
			// fraction before conversion to float, so 12.7 becomes 12.
			Point canvasPoint = ScreenToLocation(new Point(posX, posY));
			MapElement item = new MapElement(entityId, (float)(int)canvasPoint.X, (float)(int)canvasPoint.Y, 
				5f, 0f, 0f, 
				90f, ShowFieldOfView, MapElement.DEFAULT_FIELDOFVIEW_COLOR, 0f, 
				10f, true, true, 50);
			AddMapElement(item);
		}

		internal void AddMapElement(MapElement mapElement)
		{
			// In config mode with a selection, the selected object's pending edits are flushed
			// first, so the new element copies its current settings.
			if (IsConfigMode && FirstSelectedObject != null)
			{
				FirstSelectedObject.UpdateEntity();
				FirstSelectedObject.MapObject?.UpdateEntity();
				CheckIfFieldOfViewShouldBeDisplayed(FirstSelectedObject);
				_cloneSettings.CopySettingsFromSelectedObject(FirstSelectedObject.MapObject?.MapElement, mapElement);
			}

			_mapGridObject.AddMapElement(mapElement);
		}

		internal MapElement GetMapElementById(long entityId)
		{
			return _mapGridObject.GetMapElementById(entityId);
		}

		public Error SaveMapElements()
		{
			// When the license limit is exceeded, an error is returned and the grid object is not
			// asked to save.
			if (IsAdvancedMapLicenseExceeded(MapObjectViewModels.Count))
			{
				return new Error(ErrorCode.CouldNotCreateAdvancedMapCamerasLimitationsNotValid);
			}

			return _mapGridObject.SaveMapElements();
		}

		public void ZoomOnIcon(double x, double y, ZoomMode zoomMode)
		{
			// Delegates to ZoomHandler, which was given this view model and the map in the
			// constructor.
			_zoomHandler.ZoomOnIcon(x, y, zoomMode);
		}

		public void MoveMap(int deltaX, int deltaY)
		{
			_advancedMap.MoveMap(deltaX, deltaY);
		}
	}
}
