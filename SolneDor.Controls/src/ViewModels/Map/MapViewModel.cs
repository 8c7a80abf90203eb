using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Helpers;
using SolneDor.Controls.Map;
using SolneDor.Media.Adapter;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.ViewModels.Map
{
  /// <summary>
  /// Shows the map. Handles the selection of map objects. Manages (creates, removes) the map objects.
  /// </summary>
  /// DevExpress specific: To show the map in DevExpress the map must overwrite the base class GridObject.
  //        DevExpress uses the GridObject for its generic grid functionality. For example all Grid Objects are
  //        managed by DevExpress ( add remove events are fired by Devexpress). The advantage is that maps
  //        can easily be dragged and dropped on the UI.
  //        The Entity and the GridObject (MapObject) are two different things.
  //        Handling the MapObject in Devexpress
  //        inside the MapView: MapView.MapViewModel.MapGridObject.MapGridEntity.MapElementResource
  //        Actually Entities are used only for saving the map to the database.
  public class MapViewModel : GridObjectViewModel, DropTarget, IConfigMapViewModel, IMapViewModel
  {
    #region Attributes

    internal List<IMapObjectViewModel> MapObjectViewModels = new List<IMapObjectViewModel>();

    private readonly ICloneSettings _cloneSettings = new CloneSettings();
    private string _name = "No Name Map";

    public ObservableCollection<IMapObjectViewModel> SelectedObjects { get; } = new ObservableCollection<IMapObjectViewModel>();

    private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private Matrix _mapScaleZoomMatrix;

    private bool _isDrawingModeEnabled;

    private bool _showFieldOfView = true;
    private MemoryStream _entityImageStream;
    private BitmapSource _entityImage;
    private double _oldImageWidth;
    private double _oldImageHeight;
    private double _width;
    private double _height;
    private double _windowWidth;
    private double _windowHeight;
    private bool _lassoModeEnabled = true;
    private bool _lassoModeAvailable = true;
    private bool _eyeOptionsAvailable = true;
    private bool _digitalZoomAvailable = true;
    private bool _isDigitalZoomEnabled;
    private Polyline _selectionPolyLine = new Polyline();
    private PointCollection _selectionPolylinePointCollection = new PointCollection();
    private double _scaleX = 1;
    private IMapObjectSelectionStrategy _selectionStrategy;
    private readonly IViewFactory _viewFactory;

    /// <summary>
    /// The actual map data. Responsible for reading and writing to the database.
    /// </summary>
    protected IMapGridObject MapGridObject;

    #endregion Attributes

    #region Constructor
    public MapViewModel(IMapGridObject gridObject, bool isConfigMode, IViewFactory viewFactory = null) : base(gridObject)
    {
      DeleteSelectedObjectCommand = new RelayCommand(param => DeleteSelectedObjects());
      SwitchLassoModeCommand = new RelayCommand(param => LassoModeEnabled = !LassoModeEnabled);
      DigitalZoomModeCommand = new RelayCommand(param => SetDigitalZoomMode());
      MapObjects = new ObservableCollection<UIElement>();

      IsConfigMode = isConfigMode;
      IsDragDropAllowed = isConfigMode;
      _viewFactory = viewFactory ?? new ViewFactoryCircleSegment();

      if (IsConfigMode)
      {
        _selectionStrategy = new MultiMapObjectSelectionStrategy(new DefaultKeyCheck(), MapObjectViewModels, SelectedObjects);
      }
      else
      {
        _selectionStrategy = new SingleMapObjectSelectionStrategy(MapObjectViewModels, SelectedObjects);
      }

      MapGridObject = gridObject;
      MapGridObject.AddMapObjectEvent += OnAddMapObjects;
      MapGridObject.ClearMapObjectEvent += OnClearMapObjects;
      MapGridObject.UpdateBackgroundImageEvent += OnUpdateEntityImage;

      gridObject.Init(isConfigMode);

      this.Name = MapGridObject.Entity.Name;

      LassoModeEnabled = true;

      //V6: Update map using its entity attributes.
      this.ShowFieldOfView = MapGridObject.MapEntity.ShowFieldOfView;
    }



    #endregion Constructor

    #region Public methods

    /// <summary>
    /// Puts a new entity (camera, door icon ...) onto the map
    /// </summary>
    /// <param name="entityID"></param>
    /// <param name="posX">x position on the map</param>
    /// <param name="posY">y position on the map</param>
    public virtual void Drop(long entityID, double posX, double posY)
    {
      //Default values (Default icon, no alarm ... etc).
      MapElement myElement =
        new MapElement(entityID,
                        (float)(posX * 100 / Width),
                        (float)(posY * 100 / Height),
                        5,
                        //SizeX
                        0,
                        //SizeY
                        0,
                        //FieldOfViewAngle
                        90,
                        ShowFieldOfView,
                        MapElement.DEFAULT_FIELDOFVIEW_COLOR,
                        //FieldOfViewSize
                        0,
                        //Skew
                        10,
                        //isVerticalMirrored
                        true,
                        //isHorizontalMirrored
                        true,
                        //Transparency
                        50
                        );

      // Nothing is added to MapObjectViewModels here. The view model is created when the grid
      // object raises AddMapObjectEvent, which reaches OnAddMapObjects.
      MapGridObject.AddLayoutObject(myElement);
    }

    /// <summary>
    /// Loads a new background image from a file.
    /// </summary>
    /// <param name="filename"></param>
    public void LoadNewBackgroundImage(string filename)
    {
      try
      {
        using (MemoryStream memoryStream = new MemoryStream())
        {
          // The file is copied into memory so the handle can be closed at once. The bitmap then
          // decodes from memory, and UpdateEntity can later read the bytes back with ToArray.
          Stream fileStream = File.OpenRead(filename);
          fileStream.CopyTo(memoryStream);
          memoryStream.Seek(0, SeekOrigin.Begin);
          fileStream.Close();
          // Any exception from opening, reading or decoding ends up in the catch below. It is only
          // logged, and the old image and size stay as they were.
          LoadNewBackgroundImage(memoryStream);
        }
      }
      catch (Exception ex)
      {
        Log.Error("LoadBackgroundImage", "Can't load file with name: " + filename + " Reason was: " + ex);
      }
    }

    /// <summary>
    /// Loads the background image from a memory stream.
    /// </summary>
    /// <param name="memoryStream"></param>
    public void LoadNewBackgroundImage(MemoryStream memoryStream)
    {
      BitmapImage image = new BitmapImage();
      image.BeginInit();
      // OnLoad decodes the whole stream during EndInit. Without it the bitmap would read lazily
      // from the stream after the caller's using block has disposed it.
      image.CacheOption = BitmapCacheOption.OnLoad;
      image.StreamSource = memoryStream;
      image.EndInit();
      // Freezing makes the bitmap read-only and usable from threads other than the one that
      // created it.
      image.Freeze();

      EntityImage = image;
      // The stream is kept after the caller's using block disposes it. MemoryStream.ToArray still
      // works on a closed stream, which UpdateEntity relies on to save the image bytes.
      _entityImageStream = memoryStream;

      // The old size must be saved before Width and Height change. OnWindowSizeChanged uses it to
      // turn each icon's pixel position into a fraction and then scale that to the new image.
      _oldImageWidth = Width;
      _oldImageHeight = Height;
      // The logical map size becomes the image size in pixels. For example, a 1920x1080 image
      // gives Width 1920 and Height 1080.
      Width = (EntityImage.PixelWidth);
      Height = (EntityImage.PixelHeight);
      OnWindowSizeChanged();
      this.OnMapObjectViewModelModified();
    }

    /// <summary>
    /// If the background image is getting larger that the window black borders will be visible.
    /// If the background image is getting smaller that the window empty space will be visible.
    /// DevExpress manages the background image zoom. The background image is scaled to the window size in default.
    /// The mapObjectViewModel contains x and y coordinates scale to the window size.
    /// </summary>
    /// <returns></returns>
    public double CalculateStrechToDesktopFaktor()
    {
      // The double.MaxValue and zero checks keep the ratio finite. Otherwise the factor falls back
      // to 1.
      if (EntityImage != null && EntityImage.Width < double.MaxValue && WindowWidth < double.MaxValue && WindowWidth != 0)
      {
        // For example, a 2000 pixel wide image shown in a 1000 wide window gives 2, which makes
        // the lasso pen twice as thick in OnMouseDown.
        return EntityImage.Width / WindowWidth;
      }
      return 1;
    }

    /// <summary>
    /// Updates GridObject (MapGridObject) with changes in GridObjectViewModel (MapViewModel).
    /// </summary>
    public void UpdateEntity()
    {
      // The order matters. The view-model state is pushed into each map object first, and
      // MapGridObject.UpdateEntity runs last so it writes the complete state.
      MapGridObject.EntityImage = EntityImage;
      //Transfer remaining data from ViewModel to GridObject.
      this.MapGridObject.Entity.Name = Name;
      // If no new image was loaded through LoadNewBackgroundImage, the stored image data is left
      // untouched.
      if (_entityImageStream != null)
      {
        MapGridObject.MapEntity.ImageData = _entityImageStream.ToArray();
      }

      MapGridObject.MapEntity.ShowFieldOfView = this.ShowFieldOfView;
      foreach (IMapObjectViewModel mapObjectViewModel in MapObjectViewModels)
      {
        //mapObjectViewModel sends its data to mapObject
        mapObjectViewModel.MapObject.ShowFieldOfView = this.ShowFieldOfView;
        mapObjectViewModel.UpdateEntity();
      }
      MapGridObject.UpdateEntity();
    }

    /// <summary>
    /// Removes the map from the layer and hides the preview window.
    /// </summary>
    protected override void RemoveFromLayer(object param)
    {
      base.RemoveFromLayer(param);
      ApplicationViewModel.ViewModel.PreviewWindowHandling.HidePreviewWindow();
    }
    #endregion Public methods

    #region Public Properties use external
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

    public int SelectedTabIndex
    {
      get { return _selectedTabIndex; }
      set
      {
        Set(ref _selectedTabIndex, value);
      }
    }

    public List<CustomMediaEntry> LoadCustomMediaIconList(Guid installationID)
    {
      List<CustomMediaEntry> customIconList = null;
      // This assumes GetInstallation returns a non-null installation for the given ID.
      var requestEntityResult = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetHeavyweightEntityByID<CustomMediaInfo>((long)SolneDor.Base.EntityID.CustomMediaInfo);

      if (requestEntityResult.Result == Error.OK && requestEntityResult.ReturnValue != null)
      {
        customIconList = new List<CustomMediaEntry>(requestEntityResult.ReturnValue.Images);
      }

      // Returns null, not an empty list, when the request fails or returns no entity. Callers must
      // handle null.
      return customIconList;
    }

    public bool IsSingleSelection { get { return SelectedObjects.Count == 1; } }



    #endregion Public Properties use external

    #region General map properties

    /// <summary>
    /// If the background image is getting larger that the window black borders will be visible. 
    /// If the background image is getting smaller that the window empty space will be visible.
    /// DevExpress manages the background image zoom. The background image is scaled to the window size in default.
    /// The mapObjectViewModel contains x and y coordinates scale to the window size.
    /// </summary>
    public virtual double ScreenScaleFactor
    {
      get { return 1; }
    }
    private int _selectedTabIndex;

    public Matrix MapScaleZoomMatrix
    {
      get { return _mapScaleZoomMatrix; }
      set { Set(ref _mapScaleZoomMatrix, value); }
    }


    public string Name
    {
      get { return _name; }
      set { Set(ref _name, value); }
    }





    public BitmapSource EntityImage
    {
      get
      {
        return _entityImage;
      }
      set
      {
        // This check is redundant with Set, which also compares the values, but it is harmless.
        if (!Equals(value, _entityImage))
        {
          Set(ref _entityImage, value);
        }
      }
    }

    public double Width
    {
      get
      {
        return _width;
      }
      set
      {
        Set(ref _width, value);
      }
    }

    public double Height
    {
      get
      {
        return _height;
      }
      set
      {
        Set(ref _height, value);
      }
    }

    public double WindowWidth
    {
      get
      {
        return _windowWidth;
      }
      set
      {
        // Set returns true only when the value actually changed. This means icons are only
        // repositioned on a real size change.
        if (Set(ref _windowWidth, value))
        {
          OnWindowSizeChanged();
        }
      }
    }

    public double WindowHeight
    {
      get
      {
        return _windowHeight;
      }
      set
      {
        if (Set(ref _windowHeight, value))
        {
          OnWindowSizeChanged();
        }
      }
    }

    public System.Action Modified { get; set; }

    public System.Action SelectedObjectChanged { get; set; }

    public ObservableCollection<UIElement> MapObjects { get; }

    public bool IsConfigMode { get; }


    public bool LassoModeEnabled
    {
      get
      {
        return _lassoModeEnabled;
      }
      set
      {
        if (value != _lassoModeEnabled)
        {
          Set(ref _lassoModeEnabled, value);
        }

        // This runs on every assignment, even when the value is unchanged. That keeps drag and
        // drop and lasso mode mutually exclusive, overriding the isConfigMode value set earlier in
        // the constructor.
        IsDragDropAllowed = !this.LassoModeEnabled;
      }
    }

    public bool LassoModeAvailable
    {
      get
      {
        return _lassoModeAvailable;
      }
      set
      {
        if (value != _lassoModeAvailable)
        {
          Set(ref _lassoModeAvailable, value);
        }
      }
    }

    public bool Show1x1LayerAllowed { get; set; } = true;

    public bool EyeOptionsAvailable
    {
      get
      {
        return _eyeOptionsAvailable;
      }
      set
      {
        if (value != _eyeOptionsAvailable)
        {
          Set(ref _eyeOptionsAvailable, value);
        }
      }
    }

    public bool DigitalZoomAvailable
    {
      get
      {
        return _digitalZoomAvailable;
      }
      set
      {
        if (value != _digitalZoomAvailable)
        {
          Set(ref _digitalZoomAvailable, value);
        }
      }
    }

    public bool IsDigitalZoomEnabled
    {
      get
      {
        return _isDigitalZoomEnabled;
      }
      set
      {
        if (value != _isDigitalZoomEnabled)
        {
          Set(ref _isDigitalZoomEnabled, value);
        }
      }
    }
    #endregion General map properties

    #region Commands

    public ICommand DeleteSelectedObjectCommand { get; }
    public ICommand SwitchLassoModeCommand { get; }
    public ICommand DigitalZoomModeCommand { get; }



    #endregion Commands

    #region selected object properties
    public virtual double ScaleX
    {
      get { return _scaleX; }
      set { Set(ref _scaleX, value); }
    }

    public bool IsDrawingModeEnabled
    {
      get
      {
        return _isDrawingModeEnabled;
      }
      set
      {
        // Nothing happens if the value did not change, so the current polygon is not cleared
        // twice.
        if (!Set(ref _isDrawingModeEnabled, value))
        {
          return;
        }

        if (value)
        {
          // Turning drawing on discards the selected object's existing polygon points, so drawing
          // always starts a new shape.
          FirstSelectedObject?.PolygonViewModel.Polygon.Points.Clear();
          FirstSelectedObject?.PolygonViewModel.EnableDrawingModeSettings();
        }
        else
        {
          FirstSelectedObject?.PolygonViewModel.DisableDrawingModeSettings();
        }
      }
    }

    protected virtual void OnShowFieldOfViewChanged()
    {
      foreach (var vm in this.MapObjectViewModels)
      {
        vm.UpdateIsFieldOfViewVisible();
      }
      this.OnMapObjectViewModelModified();
    }

    public bool ShowFieldOfView
    {
      get
      {
        return _showFieldOfView;
      }
      set
      {
        if (value != _showFieldOfView)
        {
          //should be first changed
          Set(ref _showFieldOfView, value);
          OnShowFieldOfViewChanged();
        }
      }
    }

    /// <summary>
    /// Allows to set the size of all selected map icons at once
    /// </summary>
    public double RelativeIconSizeOfSelectedObjects
    {
      get
      {
        if (FirstSelectedObjectExists == false)
        {
          return 0;
        }

        return FirstSelectedObject.RelativeSize;
      }
      set
      {
        // Setting the size with nothing selected does nothing, and the getter then returns 0.
        foreach (var vm in SelectedObjects)
        {
          vm.RelativeSize = value;
        }

        RaisePropertyChanged(nameof(RelativeIconSizeOfSelectedObjects));
      }
    }
    #endregion selected object properties

    #region Private / Protected methods
    protected void OnWindowSizeChanged()
    {
      //use initial size since everything is broken
      if (Height <= 0 || Width <= 0)
      {
        return;
      }

      foreach (IMapObjectViewModel mapObjectViewModel in MapObjectViewModels)
      {
        // The old size turns the icon's pixel center into a fraction from 0 to 1. For example, x =
        // 320 on an old width of 640 gives 0.5, which becomes 960 on a new width of 1920. A null
        // result keeps the current point.
        Point? rel_point = mapObjectViewModel.GetRelativeCenterPointOfIcon(_oldImageWidth, _oldImageHeight);
        Point newRelPoint = rel_point == null
          ? mapObjectViewModel.RelativeMapObjectPoint
          : new Point(rel_point.Value.X * Width, rel_point.Value.Y * Height);
        // OnMapSizeChanged runs before the new point is assigned, so the assigned point is what
        // remains afterwards.
        mapObjectViewModel.OnMapSizeChanged();
        mapObjectViewModel.RelativeMapObjectPoint = newRelPoint;
      }

      // Records the size just applied, so that the next resize scales from it and not from an
      // older size.
      _oldImageWidth = Width;
      _oldImageHeight = Height;
    }

    protected void OnUpdateEntityImage()
    {
      // The grid object can raise this event from another thread. The work is re-run on the UI
      // thread because it sets bound properties.
      if (!DelegateUtils.CheckAccess())
      {
        DelegateUtils.Invoke(OnUpdateEntityImage);
        return;
      }

      EntityImage = MapGridObject.EntityImage;
      // This assumes MapGridObject.EntityImage is non-null when the event is raised.
      Width = MapGridObject.EntityImage.PixelWidth;
      Height = MapGridObject.EntityImage.PixelHeight;
      // Missing or 1-pixel images fall back to 640x480. This keeps the percent math in Drop and
      // the guard in OnWindowSizeChanged working.
      if (Width <= 1 || Height <= 1)
      {
        Width = 640;
        Height = 480;
      }
    }

    /// <summary>
    /// Also copies the settings from currently selected objects to the new map object
    /// </summary>
    /// <param name="newMapObjectViewModel"></param>
    protected virtual void AddMapObjectViewModel(MapObjectViewModel newMapObjectViewModel)
    {
      if (IsConfigMode)
      {
        // Runs before the new object is added, so FirstSelectedObject is still the user's previous
        // selection and its settings are copied.
        _cloneSettings.CopySettingsFromSelectedObject(FirstSelectedObject, newMapObjectViewModel);
      }

      MapObjectViewModels.Add(newMapObjectViewModel);
      // The callback is wired before the controls are added. Any change made afterwards notifies
      // the map.
      newMapObjectViewModel.Modified = OnMapObjectViewModelModified;
      foreach (var control in newMapObjectViewModel.GetControls())
      {
        MapObjects.Add(control);
      }

      OnMapObjectViewModelModified();
    }

    /// <summary>
    /// Is called by the MapGridObject when a map object was added.
    /// </summary>
    protected virtual void OnAddMapObjects(IMapObject newMapObject)
    {
      // Dispatch the event handling, so it actually gets executed
      if (!DelegateUtils.CheckAccess())
      {
        DelegateUtils.Invoke(new Action<IMapObject>(OnAddMapObjects), newMapObject);
        return;

      }

      MapObjectViewModel mapObjectViewModel = new MapObjectViewModel(this, newMapObject, _viewFactory,
        InstallationManager.GetInstance());
      AddMapObjectViewModel(mapObjectViewModel);
      // After the new icon is added, OnWindowSizeChanged repositions all icons using the current
      // image size.
      mapObjectViewModel.SetMapObjectVisibility();
      OnWindowSizeChanged();
    }

    protected virtual void OnClearMapObjects()
    {

      // Dispatch the event handling, so it actually gets executed
      if (!DelegateUtils.CheckAccess())
      {
        DelegateUtils.Invoke(OnClearMapObjects);
        return;
      }

      // Each view model is disposed before the list is cleared, so the cleared list cannot be used
      // to release them later.
      foreach (IMapObjectViewModel mapObjectViewModel in MapObjectViewModels)
      {
        mapObjectViewModel.Dispose();
      }

      MapObjectViewModels.Clear();
      this.MapObjects.Clear();
      OnWindowSizeChanged();
    }
    #endregion Private methods

    #region Plublic methods

    public void OnObjectGotFocus(IMapObjectViewModel focussedMapObjectViewModel)
    {
      // Only a change in the kind of object (polygon support, camera or not) resets the tab.
      // Otherwise the user's current tab stays open.
      if (IsDifferentObjectSelected(this.FirstSelectedObject, focussedMapObjectViewModel))
      {
        SelectedTabIndex = 0;
      }

      _selectionStrategy.OnObjectSelected(focussedMapObjectViewModel);

      OnSelectedObjectChanged();
    }

    private void OnSelectedObjectChanged()
    {
      RaisePropertyChanged(nameof(FirstSelectedObject));
      RaisePropertyChanged(nameof(FirstSelectedObjectExists));
      RaisePropertyChanged(nameof(IsSingleSelection));
      RaisePropertyChanged(nameof(RelativeIconSizeOfSelectedObjects));
      SelectedObjectChanged?.Invoke();

      // Polygon editing needs exactly one object, so any other selection count returns to the
      // first tab.
      if (IsSingleSelection == false)
      {
        //not allow multiselection of polygons)
        SelectedTabIndex = 0;
      }
    }

    public void OnMouseLeaveIcon(IMapObjectViewModel mapObjectViewModel)
    {
      if (mapObjectViewModel.IconViewModel.IsCamera)
      {
        ApplicationViewModel.ViewModel.PreviewWindowHandling.HidePreviewWindow();
      }

      //hide label if needed
      if (!mapObjectViewModel.LabelAlwaysVisible)
      {
        mapObjectViewModel.LabelViewModel.Visible = false;
      }
    }

    public void OnMouseEnterIcon(IMapObjectViewModel mapObjectViewModel)
    {
      //show label if not shown allways
      if (mapObjectViewModel.LabelAlwaysVisible)
      {
        return;
      }

      mapObjectViewModel.LabelViewModel.Visible = true;
    }

    /// <summary>
    /// Implement the DragOver Method that comes with the MVVMLight framework
    /// </summary>
    /// <param name="dropInfo"></param>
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

      var draggedItem = (MapTreeNodeViewModel)dragInfo.SourceItem;
      // GetEntityAgent needs MapGridObject, which is null after Dispose.
      LightweightEntity entity = GetEntityAgent().GetLightweightEntity(draggedItem.ID);
      //method important, because switching target between different maps must not allow the selected icon as drag over effect
      if (draggedItem.IsEntityVisible(entity))
      {
        dropInfo.Effects = DragDropEffects.Move;
      }
    }

    /// <summary>
    /// Implement the Drop Method that comes with the MVVMLight framework. This methode is called on the target. Source item is drag
    /// source not droped source.
    /// </summary>
    /// <param name="dropInfo"></param>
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

      var draggedItem = (MapTreeNodeViewModel)dragInfo.SourceItem;

      LightweightEntity entity = GetEntityAgent().GetLightweightEntity(draggedItem.ID);

      //method important, because switching target between different maps must not allow the selected icon as drag over effect
      if (draggedItem.IsEntityVisible(entity))
      {
        // Drop converts this pixel position to percent. The cast to float loses precision beyond
        // float.
        Drop(draggedItem.ID, (float)dropInfo.DropPosition.X, (float)(dropInfo.DropPosition.Y));
      }
    }

    #endregion Plublic methods
    public void OnMouseDown(Point currentMousePosition)
    {
      if (IsConfigMode)
      {
        if (!IsDrawingModeEnabled)
        {
          return;
        }

        // The selected object must exist in drawing mode, or this throws. Exactly at 2 points the
        // filled polygon view is added once, next to the existing polyline.
        if (FirstSelectedObject.PolygonViewModel.Polygon.Points.Count == 2)
        {
          // 2 points = only one line (polyline), so add the second line (polygon) of the view
          var newView = new PolygonView()
          {
            DataContext = FirstSelectedObject.PolygonViewModel
          };
          MapObjects.Add(newView);
        }

        //Add new point
        FirstSelectedObject.AddPointToPolygon(currentMousePosition, false);
        return;
      }

      if (LassoModeEnabled)
      {
        //DevExpress specific: To remove the polyline when starting a new lasso selection
        this.MapObjects.Remove(_selectionPolyLine);

        // A zero ScaleX would divide by zero, so it is treated as 1.
        double scale = ScaleX != 0 ? ScaleX : 1;
        //these two calculations consider the factors for the lasso pen width.
        int penWidth = (int)Math.Round(6 * CalculateStrechToDesktopFaktor() / scale);
        //if the background image is a lot bigger on tablet the value goes to 0
        if (penWidth < 1)
        {
          // A rounded width of 0 would make the lasso invisible, so it falls back to the default
          // of 6.
          penWidth = 6;
        }

        _selectionPolyLine.Stroke = new SolidColorBrush(SolneDorColors.Red);
        _selectionPolyLine.StrokeThickness = penWidth;
        _selectionPolyLine.FillRule = FillRule.EvenOdd;
        _selectionPolyLine.SnapsToDevicePixels = true;
        // The same point collection is shared. Points added in OnMouseMove therefore show in the
        // line at once.
        _selectionPolyLine.Points = _selectionPolylinePointCollection;
        this.MapObjects.Add(_selectionPolyLine);
      }
    }

    /// <param name="position">position of the mouseclick (relativ in relation to the real map (window could be smaller than map))</param>
    /// <returns>true if the lasso selection rect should be shown</returns>
    public bool OnMouseMove(Point position)
    {
      if (IsConfigMode)
      {
        if (IsDrawingModeEnabled)
        {
          FirstSelectedObject?.PolygonViewModel.AddPointToPolygon(position, true);
        }

        return false;
      }

      // Any open context menu blocks the lasso, so the menu's own clicks do not draw a selection.
      foreach (IMapObjectViewModel mapObjectViewModel in MapObjectViewModels)
      {
        //lasso should not be shown since a context menu is open
        if (mapObjectViewModel.IsContextMenuVisible && LassoModeEnabled)
        {
          return false;
        }
      }

      if (LassoModeEnabled)
      {
        _selectionPolylinePointCollection.Add(position);
        return true;
      }

      // Without lasso mode, moving the mouse goes straight to the mouse-up handling. That handling
      // returns early when lasso mode is off.
      OnMouseUp();

      return false;
    }

    public void OnMouseUp()
    {
      //these things are only used for the Point and Click select checks 
      if (IsConfigMode)
      {
        return;
      }

      if (LassoModeEnabled == false)
      {
        return;
      }

      //seems to be no polygon so ignore it completely (also very important for numeric condition!!!)
      if (_selectionPolylinePointCollection.Count < 3)
      {
        _selectionPolylinePointCollection.Clear();
        return;
      }

      this.MapObjects.Remove(_selectionPolyLine);

      if (_selectionPolyLine.Points == null || _selectionPolyLine.Points.Count == 0)
      {
        return;
      }

      //Close polygon
      Point start = _selectionPolyLine.Points[0];
      // Appending the first point closes the shape for the inside test.
      _selectionPolylinePointCollection.Add(start);

      LassoCheck lassoCheck = new LassoCheck(_selectionPolylinePointCollection);
      IEntityAgent entityAgent = InstallationManager.GetInstance().GetInstallation(MapGridObject.Entity.InstallationID).EntityAgent;

      List<LightweightEntity> entityList = new List<LightweightEntity>();
      foreach (IMapObjectViewModel mapObjectViewModel in MapObjectViewModels)
      {
        // Only visible icons whose entity is a camera or a camera subtype are collected. Other
        // devices inside the lasso are ignored.
        if (mapObjectViewModel.IconViewModel.IconVisibility &&
            lassoCheck.IsInsidePolygon(mapObjectViewModel.RelativeMapObjectPoint) &&
            (entityAgent.IsEqualOrSubtypeOf(EntityType.CameraType, mapObjectViewModel.MapObject.Entity.Type)))
        {
          entityList.Add(entityAgent.GetLightweightEntity(mapObjectViewModel.MapObject.Entity.ID));
        }
      }

      //Remove marker
      _selectionPolylinePointCollection.Clear();

      // This is called even with an empty list when no camera lies inside the lasso.
      ApplicationViewModel.ViewModel.ShowGridLayer(entityList, ApplicationViewModel.ViewModel.CurrentDisplayMode, 0);
    }


    public void ScaleFactorChanged()
    {
      foreach (IMapObjectViewModel mapObjectViewModel in MapObjectViewModels)
      {
        mapObjectViewModel.OnMapSizeChanged();
      }
    }

    public IEntityAgent GetEntityAgent()
    {
      return InstallationManager.GetInstance().GetInstallation(MapGridObject.Entity.InstallationID).EntityAgent;
    }

    #region Delete
    public void DeleteSelectedObjects()
    {
      //Iterate tot prevent enumeration error
      SelectedObjects.ForEach(DeleteObject);
      SelectedObjects.Clear();

      OnSelectedObjectChanged();
      //call modified explicit so item gets deleted from map
      OnMapObjectViewModelModified();
    }

    private void DeleteObject(IMapObjectViewModel mapObjectViewModel)
    {
      mapObjectViewModel.GetControls().ForEach(control => MapObjects.Remove(control));
      MapObjectViewModels.Remove(mapObjectViewModel);
      // The map object is removed from the grid object as well, so the deletion reaches the stored
      // map on save.
      MapGridObject.RemoveMapObject(mapObjectViewModel.MapObject);

      //Clear the polygon definition if there was one before. Otherwise the polygon definition will we copied when adding a new item to the grid.
      if (mapObjectViewModel.HasPolygon)
      {
        // The polygon is cleared because AddMapObjectViewModel copies settings from the selection
        // into new objects.
        mapObjectViewModel.PolygonViewModel.Polygon.Points.Clear();
      }
    }

    public override void Dispose()
    {
      // Callbacks are dropped first, so later disposal steps cannot notify the view.
      SelectedObjectChanged = null;
      Modified = null;

      if (MapGridObject != null)
      {
        // The handlers are detached before disposing, so the grid object cannot call back into
        // this disposed view model.
        MapGridObject.AddMapObjectEvent -= OnAddMapObjects;
        MapGridObject.ClearMapObjectEvent -= OnClearMapObjects;
        MapGridObject.UpdateBackgroundImageEvent -= OnUpdateEntityImage;
        MapGridObject.Dispose();
      }

      MapGridObject = null;

      base.Dispose();


      // The map object view models are disposed after the base, and after MapGridObject has been
      // set to null.
      MapObjectViewModels.ForEach(vm => vm.Dispose());
      MapObjectViewModels.Clear();

      ApplicationViewModel.ViewModel.PreviewWindowHandling.DisposeExistingPreviewWindows();
    }

    #endregion
    public void OnLostFocus()
    {
      //make sure nothing is selected
      OnMouseUp();
    }

    public void SetDigitalZoomMode()
    {
      // Listeners get the new state before the property flips. Inside the handler,
      // IsDigitalZoomEnabled still holds the old value.
      DigitalZoomModeSwitchedEvent?.Invoke(!IsDigitalZoomEnabled);
      IsDigitalZoomEnabled = !IsDigitalZoomEnabled;
    }

    public event Action<bool> DigitalZoomModeSwitchedEvent;

    public void OnMapObjectViewModelModified()
    {
      this.Modified?.Invoke();
    }
    /// <param name="currentSelectedObject"></param>
    /// <param name="newSelectedObject"></param>
    /// <returns>true if the selected object is not the currently selected object; false otherwise</returns>
    /// <remarks>if some strings were set by the user (e.g. title) a currently selected object shall not be overwritten</remarks>
    private bool IsDifferentObjectSelected(IMapObjectViewModel currentSelectedObject, IMapObjectViewModel newSelectedObject)
    {
      if (currentSelectedObject == null || newSelectedObject == null)
      {
        // A missing object on either side counts as a change, so the tab index is reset.
        return true;
      }

      if (currentSelectedObject.SupportsPolygon != newSelectedObject.SupportsPolygon)
      {
        return true;
      }

      if (currentSelectedObject.IconViewModel?.IsCamera != newSelectedObject.IconViewModel?.IsCamera)
      {
        return true;
      }

      return false;
    }
  }
}
