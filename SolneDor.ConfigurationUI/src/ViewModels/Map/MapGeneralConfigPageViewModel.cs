/*
 * Edits a map entity: its name, a media selection, and the map contents, which are held in an
 * IConfigMapViewModel built by the injected factory. UpdateViewModel fills these from the entity
 * agent while IgnoreModified is set, and UpdateEntity writes them back. Changes inside the map
 * return through two callbacks. One reports modifications to the page. The other rebuilds the
 * colour list and refreshes the colour properties for the first selected map object.
 * IgnoreModified is the shared switch that keeps programmatic updates from being reported as user
 * edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.GridObject;
using SolneDor.Controls.ViewModels.Map;
using SolneDor.ImageResources;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Map
{
    public class MapGeneralConfigPageViewModel : ConfigPageViewModel
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(global::System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IGridObjectViewModelFactory _gridObjectViewModelFactory;
        /// <summary>
        /// Backing list for the media choices. Its SelectionChanged is forwarded as a page property
        /// change.
        /// </summary>
        private GenericListViewModel<ImageIdentifier> _availableMediaIDs;
        private string _name;
        private IConfigMapViewModel _mapViewModel;
        /// <summary>
        /// Cached copy of the custom media entries. Its count is compared on each update to decide
        /// whether to reload them.
        /// </summary>
        private List<CustomMediaEntry> _customIconsList;
        private MapTreeViewModel _mapTreeViewModel;

        /// <summary>
        /// Colour choices for field-of-view and polygon pickers. InitColors rebuilds the list
        /// whenever the map selection changes.
        /// </summary>
        public ObservableCollection<ColorWithName> AvailableColors { get; }

        public ICommand LoadBackgroundCommand { get; }

        public ICommand PolygonCommand { get; }

        public GenericListViewModel<ImageIdentifier> AvailableMediadIDs
        {
            get
            {
                return _availableMediaIDs;
            }
            set
            {
                // Equals is called on the new value. Assigning the current instance returns early
                // without notification.
                if (value.Equals(_availableMediaIDs))
                {
                    return;
                }

                _availableMediaIDs = value;
                OnPropertyChanged();

                // Reports an edit only for user changes, not during construction or
                // UpdateViewModel.
                if (!IgnoreModified)
                {
                    Modified(this, null);
                }
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                if (value == _name)
                {
                    return;
                }

                _name = value;
                OnPropertyChanged();

                if (!IgnoreModified)
                {
                    Modified(this, null);
                }
            }
        }

        public IConfigMapViewModel MapViewModel
        {
            get
            {
                return _mapViewModel;
            }
            set
            {
                // Replacing the map view model raises a notification but does not call Modified,
                // so it is not counted as an edit.
                if (Equals(_mapViewModel, value))
                {
                    return;
                }

                _mapViewModel = value;
                OnPropertyChanged();
            }
        }

        public ColorWithName SelectedFieldOfViewColor
        {
            get
            {
                // A default Color has all channels zero. With no field-of-view object selected,
                // the lookup therefore searches for an entry whose RGB is 0,0,0, because alpha is
                // ignored in the comparison.
                var fieldOfViewColor = new Color();
                if (MapViewModel.FirstSelectedObject != null &&
                    MapViewModel.FirstSelectedObject.IconViewModel.HasFieldOfView)
                {
                    fieldOfViewColor = MapViewModel.FirstSelectedObject.IconViewModel.FieldOfViewViewModel.Color;
                }

                return AvailableColors.Find(colorWithName => colorWithName.Color.EqualsRgbWithoutA(fieldOfViewColor));
            }
            set
            {
                // Writes only when the first selected object has a field of view and a colour was
                // chosen. A null selection from the picker is ignored.
                if (MapViewModel.FirstSelectedObject != null &&
                    MapViewModel.FirstSelectedObject.IconViewModel.HasFieldOfView && value != null)
                {
                    MapViewModel.FirstSelectedObject.IconViewModel.FieldOfViewViewModel.Color = value.Color;
                }
            }
        }

        public ColorWithName SelectedPolygonColor
        {
            get
            {
                var polygonColor = new Color();
                // Uses the same default-colour fallback as the field-of-view getter, but every
                // step of the selection chain is null-checked.
                if (MapViewModel?.FirstSelectedObject?.PolygonViewModel != null)
                {
                    polygonColor = MapViewModel.FirstSelectedObject.PolygonViewModel.Color;
                }

                return AvailableColors.Find(colorWithName => colorWithName.Color.EqualsRgbWithoutA(polygonColor));
            }
            set
            {
                if (MapViewModel?.FirstSelectedObject?.PolygonViewModel != null && value != null)
                {
                    MapViewModel.FirstSelectedObject.PolygonViewModel.Color = value.Color;
                }
            }
        }

        /// <summary>
        /// IgnoreModified stays true for the whole constructor, so assigning AvailableMediadIDs
        /// does not call Modified.
        /// </summary>
        public MapGeneralConfigPageViewModel(IConfigLayerViewModel configLayer, IGridObjectViewModelFactory gridObjectViewModelFactory)
        {
            IgnoreModified = true;
            ConfigLayerViewModel = configLayer;
            _gridObjectViewModelFactory = gridObjectViewModelFactory;
            PageCaption = Resource1.Common_General;
            LoadBackgroundCommand = new RelayCommand((param) => { LoadBackgroundImage(); });
            AvailableColors = new ObservableCollection<ColorWithName>();
            // Turns on drawing mode. The command can run only while a map view model exists and is
            // not already drawing.
            PolygonCommand = new RelayCommand(param => { MapViewModel.IsDrawingModeEnabled = true; }, param => PolygonCommandCanExecute());
            AvailableMediadIDs = new GenericListViewModel<ImageIdentifier>();
            AvailableMediadIDs.SelectionChanged += AvailableMediadIDsOnSelectionChanged;
            IgnoreModified = false;
        }

        /// <summary>
        /// Disposes the base first, then the map view model and the tree view model the page owns.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            DisposeMapViewModel();
            MapTreeViewModel?.Dispose();
        }

        private void DisposeMapViewModel()
        {
            MapViewModel?.Dispose();
        }

        private void AvailableMediadIDsOnSelectionChanged(ImageIdentifier imageIdentifier)
        {
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        private bool PolygonCommandCanExecute()
        {
            return _mapViewModel != null && !_mapViewModel.IsDrawingModeEnabled;
        }

        public MapTreeViewModel MapTreeViewModel
        {
            get
            {
                return _mapTreeViewModel;
            }
            set {
                if (Equals(_mapTreeViewModel, value))
                {
                    return;
                }

                _mapTreeViewModel = value;
                RaisePropertyChanged();
                
            }
        }

        /// <summary>
        /// Sets IgnoreModified before calling the base, so every assignment below, including Name,
        /// skips Modified. It is cleared at the end.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);

            Name = LayerHeavyweightEntity.Name;

            // The previous map view model is disposed before it is replaced, because each update
            // creates a new one.
            DisposeMapViewModel();
            // The factory result is cast directly. A result that does not implement
            // IConfigMapViewModel throws InvalidCastException.
            MapViewModel =
                (IConfigMapViewModel)_gridObjectViewModelFactory.CreateIGridObjectViewModel(
                    LayerHeavyweightEntity,
                    null,
                    true,
                    new GridPosition(),
                    DetailedAlarmviewType.None,
                    -1);
            // Hooks the map's callbacks back into this page and turns off lasso, eye options,
            // selection and border colouring in configuration mode.
            MapViewModel.Modified = OnMapViewModelModified;
            MapViewModel.LassoModeAvailable = false; 
            MapViewModel.LassoModeEnabled = false;
            MapViewModel.EyeOptionsAvailable = false;
            MapViewModel.IsSelected = false;
            MapViewModel.ColorizeBorders = false;
            MapViewModel.SelectedObjectChanged = OnMapViewSelectedObjectChanged;

            MapViewModel.GeneratedAutomationID = "ConfigurationMapView";
            // The tree view model is rebuilt from the lightweight entity of the layer's branch.
            var branchEntry = entityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID());
            MapTreeViewModel = new MapTreeViewModel(branchEntry);

            var res = entityAgent.GetHeavyweightEntityByID<CustomMediaInfo>((long)EntityID.CustomMediaInfo);
            if (res.Result == Error.OK && res.ReturnValue != null)
            {
                if (_customIconsList == null)
                {
                    _customIconsList = new List<CustomMediaEntry>();
                }

                // Media entries are reloaded only when the count differs from the cache. For
                // example, a cached 3 against 3 stored entries changes nothing, while 3 against 4
                // copies all 4 and appends them to Elements.
                if (res.ReturnValue.Images.Count != _customIconsList.Count)
                {
                    _customIconsList = new List<CustomMediaEntry>(res.ReturnValue.Images);
                    foreach (var customMediaEntry in _customIconsList)
                    {
                        AvailableMediadIDs.Elements.Add(new ImageIdentifier(LayerLightweightEntity.InstallationID, customMediaEntry.BlobID, customMediaEntry.Name));
                    }
                }
            }
            // A fixed built-in media entry with an empty name is appended when the list does not
            // hold it yet, so repeated updates add no duplicates.
            if (AvailableMediadIDs.Elements.Find(t => t.MediaID == 28) == null)
            {
                AvailableMediadIDs.Elements.Add(new ImageIdentifier(LayerLightweightEntity.InstallationID, 28, string.Empty));
            }
            // The selection is null when no entry matches the entity's MediaID. In that case
            // UpdateEntity keeps the stored MediaID.
            AvailableMediadIDs.SelectedItem = AvailableMediadIDs.Elements.Find(t => t.MediaID == LayerHeavyweightEntity.MediaID);
            IgnoreModified = false;
        }

        /// <summary>
        /// Refills the colour choices from the full palette. Pure red is removed when the first
        /// selected object is a camera or an alarm scenario.
        /// </summary>
        private void InitColors()
        {
            AvailableColors.ClearAndAddRange(ColorWithName.GetAvailableColors());

            if (ShouldRemoveRedColor())
            {
                var redColor = Color.FromRgb(0xFF, 0x00, 0x00);
                var itemToRemove = AvailableColors.Find(colorWithName => colorWithName.Color.EqualsRgbWithoutA(redColor));
                AvailableColors.Remove(itemToRemove);
            }
        }

        private bool ShouldRemoveRedColor()
        {
            // With nothing selected, FirstSelectedObject is null and the full palette is kept.
            var mapObject = MapViewModel.FirstSelectedObject?.MapObject;
            if (mapObject == null)
            {
                return false;
            }

            return mapObject.IsCamera || mapObject.IsAlarmScenario;
        }

        /// <summary>
        /// The map view model writes its own changes first. The entity's MediaID is overwritten
        /// only when a media entry is selected.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            MapViewModel.UpdateEntity();
            LayerHeavyweightEntity.Name = Name;

            if (AvailableMediadIDs.SelectedItem != null)
            {
                LayerHeavyweightEntity.MediaID = AvailableMediadIDs.SelectedItem.MediaID;
            }
        }

        public void DeleteSelectedItem()
        {
            MapViewModel.DeleteSelectedObjects();
        }

        private void LoadBackgroundImage()
        {
            // The dialog offers BMP, JPG, PNG and GIF files and defaults to the .png extension.
            var ofd = new OpenFileDialog
            {
                DefaultExt = ".png",
                Filter =
                    "All images (*.bmp, *.jpg, *.png, *.gif)|*.bmp;*.png;*.jpg;*.gif|PNG (.png)|*.png |GIF (.gif)|*.gif|JPG (.jpg)|*.jpg"
            };
            var result = ofd.ShowDialog();
            // Process open file dialog box results
            if (result == true && ofd.FileName.Length != 0)
            {
                try
                {
                    var fileInfo = new global::System.IO.FileInfo(ofd.FileName);
                    const int sizeLimitInMiB = 10;
                    // Integer division truncates to whole MiB. A file of 10,999,999 bytes gives 10
                    // and is accepted, while 11,534,336 bytes gives 11 and is rejected with a
                    // warning.
                    if (fileInfo.Length / (1024 * 1024) > sizeLimitInMiB)
                    {
                        var message = Resource1.Configuration_Map_FileSizeErrorMsg;
                        var description = Resource1.Configuration_Map_FileSizeErrorDsc;
                        VmsDialogs.ShowWarning(message, description);
                        return;
                    }
                }
                catch
                {
                    // Any exception while reading the file information is logged, and the image is
                    // not loaded.
                    Log.Error("LoadBackgroundImage",
                       "Failed to get file info from file: " + ofd.FileName);
                    return;
                }

                MapViewModel.LoadNewBackgroundImage(ofd.FileName);
            }
        }

        private void OnMapViewSelectedObjectChanged()
        {
            // Raises IgnoreModified while the colours and bindings refresh, so any map Modified
            // callback fired during the refresh is dropped by OnMapViewModelModified.
            IgnoreModified = true;
            InitColors();
            RaisePropertyChanged(nameof(SelectedFieldOfViewColor));
            RaisePropertyChanged(nameof(SelectedPolygonColor));
            IgnoreModified = false;
        }

        /// <summary>
        /// Target of the map view model's Modified callback. It forwards map edits to the page
        /// unless an update is in progress.
        /// </summary>
        private void OnMapViewModelModified()
        {
            if (!IgnoreModified)
            {
                Modified(this, null);
            }
        }

        /// <summary>
        /// Checks the name first. An invalid name whose message is null or empty gets the formatted
        /// not-unique message built from Name. Only a valid name reaches the base validation.
        /// </summary>
        public override DataValidResult DataValid()
        {
            var result = NameValid(Name);
            if (!result.IsValid)
            {

                var setEmptyMessage = result.Message == null || result.Message.Equals(string.Empty);
                var defaultMessage = string.Format(Resource1.AddEntityNameNotUniqueMap, Name);
                var message = setEmptyMessage ? defaultMessage : result.Message;
                return new DataValidResult(false, message);
            }
            return base.DataValid();

        }
    }
}
