/*
 * Backs the general settings page for a map layer, exposing as bindable properties the layer name,
 * the map view, a shape-drawing layer, a tree of the layer's branch and a list of selectable
 * icons. UpdateViewModel loads all of these from the layer entity, and UpdateEntity writes the map
 * state, name and icon back. UpdateViewModel must therefore run before UpdateEntity or any method
 * that uses MapViewModel. The polygon command puts the drawing layer into polygon mode using the
 * selected map object's colour and transparency. When a drawn shape changes, its points are copied
 * onto that object and the page is written back and reloaded. The shared IgnoreModified flag stops
 * the loading path from raising Modified.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolneDor.ConfigurationUI
{
    public class MapGeneralConfigPageViewModel : ConfigPageViewModel
    {
        #region private fields

        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Backing store for MyColors, filled by InitColors with one name/colour pair per named WPF
        /// colour.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, Color>> colors;

        #endregion

        #region dependency props

        /// <summary>
        /// Registered with OnPagePropertyChanged, so each change of Name also runs that handler.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
            "Name", typeof(string), typeof(MapGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty MapViewModelProperty = DependencyProperty.Register(
            "MapViewModel", typeof(MapViewModel), typeof(MapGeneralConfigPageViewModel));

        public static readonly DependencyProperty DrawingViewModelProperty =
            DependencyProperty.Register(
                "DrawingViewModel", typeof(ShapeDrawingControlViewModel), typeof(MapGeneralConfigPageViewModel));

        /// <summary>
        /// Uses the same change handler as Name; selection changes inside the list reach it through
        /// AvailableMediadIDsOnSelectionChanged.
        /// </summary>
        public static readonly DependencyProperty AvailableMediadIDsProperty = DependencyProperty.Register(
            "AvailableMediadIDs", typeof(GenericListViewModel<ImageIdentifier>),
            typeof(MapGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        #endregion

        #region public properties

        public ObservableCollection<KeyValuePair<string, Color>> MyColors
        {
            get { return colors; }
            private set
            {
                // An equal value returns early, so no PropertyChanged is raised for a no-op
                // assignment.
                if (Equals(colors, value))
                {
                    return;
                }
                colors = value;
                OnPropertyChanged("MyColors");
            }
        }

        private System.Windows.Input.ICommand loadBackgroundCommand;

        public System.Windows.Input.ICommand LoadBackgroundCommand
        {
            get { return loadBackgroundCommand; }
            set
            {
                if (Equals(loadBackgroundCommand, value))
                {
                    return;
                }
                loadBackgroundCommand = value;
                OnPropertyChanged("LoadBackgroundCommand");
            }
        }

        private System.Windows.Input.ICommand polygonCommand;

        public System.Windows.Input.ICommand PolygonCommand
        {
            get { return polygonCommand; }
            protected set
            {
                if (Equals(polygonCommand, value))
                {
                    return;
                }
                polygonCommand = value;
                OnPropertyChanged("PolygonCommand");
            }
        }

        private System.Windows.Input.ICommand deleteSelectedPolygonCommand;

        public System.Windows.Input.ICommand DeleteSelectedPolygonCommand
        {
            get { return deleteSelectedPolygonCommand; }
            protected set
            {
                if (Equals(deleteSelectedPolygonCommand, value))
                {
                    return;
                }
                deleteSelectedPolygonCommand = value;
                OnPropertyChanged("DeleteSelectedPolygonCommand");
            }
        }

        private MapTreeViewModel mapTreeViewModel;

        public GenericListViewModel<ImageIdentifier> AvailableMediadIDs
        {
            get { return (GenericListViewModel<ImageIdentifier>)GetValue(AvailableMediadIDsProperty); }
            set
            {
                if (Equals(AvailableMediadIDs, value))
                {
                    return;
                }

                SetValue(AvailableMediadIDsProperty, value);
                OnPropertyChanged("AvailableMediadIDs");
            }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set
            {
                // The comparison is ordinal, so "Map" and "map" count as different and the second
                // assignment is stored and raises PropertyChanged.
                if (string.Equals(Name, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(NameProperty, value);
                OnPropertyChanged("Name");
            }
        }

        public ShapeDrawingControlViewModel DrawingViewModel
        {
            get { return (ShapeDrawingControlViewModel)GetValue(DrawingViewModelProperty); }
            set
            {
                if (Equals(DrawingViewModel, value))
                {
                    return;
                }
                SetValue(DrawingViewModelProperty, value);
                OnPropertyChanged("DrawingViewModel");
            }
        }

        public MapViewModel MapViewModel
        {
            get { return (MapViewModel)GetValue(MapViewModelProperty); }
            set
            {
                if (Equals(MapViewModel, value))
                {
                    return;
                }
                SetValue(MapViewModelProperty, value);
                OnPropertyChanged("MapViewModel");
            }
        }

        #endregion

        public MapGeneralConfigPageViewModel()
        {
            PageCaption = Resource1.Common_General;

            // The order below matters: MyColors must exist before InitColors clears it, and
            // AvailableMediadIDs must exist before its SelectionChanged event is subscribed.
            LoadBackgroundCommand = new RelayCommand(param => LoadBackgroundImage());
            MyColors = new ObservableCollection<KeyValuePair<string, Color>>();
            // CanExecute is false until InitShapeDrawingViewModel has run and while drawing mode
            // is on, so polygon mode cannot be restarted mid-drawing.
            PolygonCommand =
                new RelayCommand(param => SetDrawingMode(ShapeType.Polygon), param => PolygonCommandCanExecute());
            InitColors();
            InitShapeDrawingViewModel();
            AvailableMediadIDs = new GenericListViewModel<ImageIdentifier>();
            AvailableMediadIDs.SelectionChanged += AvailableMediadIDsOnSelectionChanged;
        }

        #region IDisposable

        public override void Dispose()
        {
            // The base runs first, then the map view model and the tree view model created in
            // UpdateViewModel are released.
            base.Dispose();
            DisposeMapViewModel();
            MapTreeViewModel?.Dispose();
        }

        /// <summary>
        /// Also called from UpdateViewModel so the previous map view model is released before a new
        /// one replaces it.
        /// </summary>
        private void DisposeMapViewModel()
        {
            MapViewModel?.Dispose();
        }

        #endregion

        /// <summary>
        /// A selection change does not set a dependency property, so the page handler is called
        /// directly with empty event args.
        /// </summary>
        private void AvailableMediadIDsOnSelectionChanged(ImageIdentifier imageIdentifier)
        {
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        #region commands

        #region polygon command

        public bool PolygonCommandCanExecute()
        {
            return DrawingViewModel != null && !DrawingViewModel.IsDrawingModeEnabled;
        }

        #endregion

        #endregion

        public MapTreeViewModel MapTreeViewModel
        {
            get { return mapTreeViewModel; }
            set
            {
                if (Equals(mapTreeViewModel, value))
                {
                    return;
                }
                mapTreeViewModel = value;
                OnPropertyChanged("MapTreeViewModel");
            }
        }

        private ObservableCollection<BitmapImage> iconList;

        public ObservableCollection<BitmapImage> IconList
        {
            get { return iconList; }
            private set
            {
                if (Equals(iconList, value))
                {
                    return;
                }
                iconList = value;
                OnPropertyChanged("IconList");
            }
        }

        /// <summary>
        /// Holds the custom images last added to AvailableMediadIDs; only its count is compared on
        /// reload.
        /// </summary>
        private List<CustomMediaEntry> CustomIconsList;

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // Suppresses Modified from map and drawing callbacks while values are loaded; cleared
            // again at the end of this method.
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);
            Name = LayerHeavyweightEntity.Name;
            
            DisposeMapViewModel();
            // Each load creates a new map view model for the layer and routes its Modified
            // callback to OnMapViewModelModified.
            MapViewModel = (MapViewModel)GridObjectViewModel.GetInstance(LayerHeavyweightEntity, null, true);
            MapViewModel.Modified = OnMapViewModelModified;
            // This page turns off lasso selection, eye options, selection and border colouring on
            // the map.
            MapViewModel.LassoModeAvailable = false;
            MapViewModel.LassoModeEnabled = false;
            MapViewModel.EyeOptionsAvailable = false;
            MapViewModel.IsSelected = false;
            MapViewModel.ColorizeBorders = false;

            // The tree is rooted at the layer's branch, looked up through the agent of the layer's
            // installation.
            var installation = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID);
            LightweightEntity branch = installation.EntityAgent.GetLightweightEntity(
                LayerLightweightEntity.GetBranchID());

            MapTreeViewModel = new MapTreeViewModel(branch);
            
            // Fetches a media entity by the fixed ID 1067; on an error or a null return the custom
            // icons are skipped and only the fixed entry below is ensured.
            MethodResult<CustomMediaInfo> result = EntityAgent.GetHeavyweightEntityByID<CustomMediaInfo>(1067L);
            if (result.Result == Error.OK && result.ReturnValue != null)
            {
                if (CustomIconsList == null)
                {
                    CustomIconsList = new List<CustomMediaEntry>();
                }

                // Example: on the first load with 3 images the cache is empty, 3 differs from 0,
                // so 3 identifiers are appended; a reload with the same 3 images adds nothing.
                if (result.ReturnValue.Images.Count != CustomIconsList.Count)
                {
                    CustomIconsList = new List<CustomMediaEntry>(result.ReturnValue.Images);
                    foreach (CustomMediaEntry customIconEntry in CustomIconsList)
                    {
                        AvailableMediadIDs.Elements.Add(new ImageIdentifier(
                            LayerLightweightEntity.InstallationID,
                            customIconEntry.BlobID,
                            customIconEntry.Name,
                            16));
                    }
                }
            }

            // This built-in icon is appended only when the list does not hold it yet, so repeated
            // reloads do not add duplicate entries for it.
            if (AvailableMediadIDs.Elements.Find(t => t.MediaID == 28L) == null)
            {
                AvailableMediadIDs.Elements.Add(new ImageIdentifier(LayerLightweightEntity.InstallationID, 28L, string.Empty, 16));
            }

            // Find returns null when the entity's MediaID is not in the list, which leaves nothing
            // selected. UpdateEntity then keeps the entity's current MediaID.
            AvailableMediadIDs.SelectedItem =
                AvailableMediadIDs.Elements.Find(t => t.MediaID == LayerHeavyweightEntity.MediaID);

            // Clearing the flag lets later map and drawing edits raise Modified again.
            IgnoreModified = false;
        }

        /// <summary>
        /// All three drawing events share one callback, so adding, deleting or editing a shape
        /// takes the same write-back path.
        /// </summary>
        private void InitShapeDrawingViewModel()
        {
            DrawingViewModel = new ShapeDrawingControlViewModel();
            DrawingViewModel.SetSupportedDrawingModes(ShapeType.Polygon | ShapeType.Rectangle | ShapeType.Ellipse);
            // New shapes get no visible border by default.
            DrawingViewModel.DefaultShapeBorderColor = Colors.Transparent;
            DrawingViewModel.OnElementAdded += RegionsChangedEventCallback;
            DrawingViewModel.OnElementDeleted += RegionsChangedEventCallback;
            DrawingViewModel.OnElementModified += RegionsChangedEventCallback;
        }

        private void InitColors()
        {
            MyColors.Clear();
            // Reflection over the public static properties of Colors yields each named colour;
            // clearing first keeps repeated calls from adding duplicates.
            foreach (PropertyInfo prop in typeof(Colors).GetProperties(BindingFlags.Static | BindingFlags.Public))
            {
                Color color = (Color)prop.GetValue(null, null);
                MyColors.Add(new KeyValuePair<string, Color>(prop.Name, color));
            }
        }

        private void SetDrawingMode(ShapeType mode)
        {
            // Drawing needs a selected map object, because its colour and transparency seed the
            // shape style.
            if (MapViewModel == null || MapViewModel.SelectedObject == null)
            {
                return;
            }
            DrawingViewModel.IsHitTestEnabled = true;
            DrawingViewModel.SetCurrentDrawingMode(mode);
            DrawingViewModel.CurrentShapeColor = MapViewModel.SelectedObject.PolygonVM.MaskColor.Value;
            // TransparencyLevel is a percentage: a level of 40 gives an opacity of 1 - 0.4 = 0.6,
            // and a selected shape gets 0.6 * 1.3 = 0.78.
            DrawingViewModel.ShapeOpacity = 1 - MapViewModel.SelectedObject.PolygonVM.TransparencyLevel / 100d;
            DrawingViewModel.SelectedShapeOpacity = DrawingViewModel.ShapeOpacity * 1.3;
        }

        public override void UpdateEntity()
        {
            // The base is updated first, then the map view model pushes its own state, then name
            // and icon are copied onto the entity.
            base.UpdateEntity();

            MapViewModel.UpdateEntity();

            LayerHeavyweightEntity.Name = Name;
            // With no selected icon, the entity keeps its current MediaID.
            if (AvailableMediadIDs.SelectedItem != null)
            {
                LayerHeavyweightEntity.MediaID = AvailableMediadIDs.SelectedItem.MediaID;
            }
        }

        public void DeleteSelectedItem()
        {
            // Requires a map view model, which only exists after UpdateViewModel.
            MapViewModel.DeleteSelectedObject();
        }

        /// <summary>
        /// Picks an image file, refuses files that are too large, and hands the path to the map
        /// view model to load.
        /// </summary>
        public void LoadBackgroundImage()
        {
            var pathBrowser = new Microsoft.Win32.OpenFileDialog();
            pathBrowser.DefaultExt = ".png";
            pathBrowser.Filter =
                "All images (*.bmp, *.jpg, *.png, *.gif)|*.bmp;*.png;*.jpg;*.gif|PNG (.png)|*.png |GIF (.gif)|*.gif|JPG (.jpg)|*.jpg";

            bool? result = pathBrowser.ShowDialog();
            // A cancelled dialog or an empty file name ends without changes.
            if (result != true || pathBrowser.FileName.Length == 0)
            {
                return;
            }

            try
            {
                var fileInfo = new FileInfo(pathBrowser.FileName);

                // Integer division truncates to whole MiB: a 10.9 MiB file gives 10 and passes,
                // while an 11 MiB file gives 11 and shows the warning.
                long size = fileInfo.Length / (1024 * 1024);
                if (size > 10)
                {
                    string errorMsg = Resource1.Configuration_Map_FileSizeErrorMsg;
                    string errorDsc = Resource1.Configuration_Map_FileSizeErrorDsc;
                    VmsDialogs.ShowWarning(errorMsg, errorDsc, null);
                    return;
                }
            }
            catch
            {
                // Any failure while reading the file's size is logged and the image is not loaded.
                Log.Error("LoadBackgroundImage", "Failed to get file info from file: " + pathBrowser.FileName);
                return;
            }

            MapViewModel.LoadNewBackgroundImage(pathBrowser.FileName);
        }

        /// <summary>
        /// Called by the map view model on edits; ignored while UpdateViewModel is loading.
        /// </summary>
        public void OnMapViewModelModified()
        {
            if (IgnoreModified)
            {
                return;
            }

            Modified(this, null);
        }

        public override void PageShow()
        {
            base.PageShow();
        }

        private void RegionsChangedEventCallback(object source)
        {
            // While loading, shape events are ignored apart from the hit-test reset at the end.
            if (!IgnoreModified)
            {
                Modified(this, new EventArgs());
                // Shapes are read in coordinates relative to the drawing area before they are
                // copied onto the selected object's polygon.
                UniversalShapeCollection shapes = DrawingViewModel.GetRelativeShapes();
                if (MapViewModel.SelectedObject != null)
                {
                    // Only the first shape is taken, when the drawing layer holds one.
                    if (shapes != null && shapes.Count > 0)
                    {
                        MapViewModel.SelectedObject.PolygonVM.PolygonPoints = new List<Point>(shapes[0].Points);
                    }
                }
                // The drawn shape is removed from the drawing layer once its points are copied,
                // and the entity is written and reloaded so the map shows the stored polygon.
                DrawingViewModel.ClearElements();
                UpdateEntity();
                UpdateViewModel(EntityAgent, false);
            }

            // Runs on every event, so the drawing layer stops taking mouse input until
            // SetDrawingMode enables it again.
            DrawingViewModel.IsHitTestEnabled = false;
        }

        #region interface IDataValidate

        public override DataValidResult DataValid()
        {
            // The name check runs first; only a valid name reaches the base validation.
            var nameValid = NameValid(Name);
            if (nameValid.IsValid == false)
            {
                // Despite its name, this flag is true when NameValid gave no message; the default
                // text, formatted with the current name, is then used instead.
                bool invalidNameMessageIsPassedByParameters = String.IsNullOrEmpty(nameValid.Message);
                string defaultMessage = string.Format(Resource1.AddEntityNameNotUniqueMap, Name);
                string message = invalidNameMessageIsPassedByParameters
                    ? defaultMessage
                    : nameValid.Message;
                return new DataValidResult(false, message);
            }

            return base.DataValid();
        }

        #endregion
    }
}
