/*
 * Holds the region view models and the UI elements drawn on the picture surface. Regions arrive
 * one at a time, from AddClick2TrackRegion or a camera dropped on empty space, or as a full
 * rebuild in UpdateClick2TrackRegions. Each region's Modified callback is wired to
 * OnClick2TrackRegionViewModelModified, which passes edits on to Click2TrackConfig. Outside config
 * mode, a click on a region with a positive camera ID asks the control to show that camera and
 * pushes the returned playback setting onto the history, which the back and forward commands then
 * replay through the control. SetConfigMode has to run before regions are built for their polygon
 * edits to be forwarded, because each region reads IsConfigMode in its constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using Control = System.Windows.Controls.Control;
using SolneDor.Controls.ViewModels.GridObject;
using SolneDor.Controls.ViewModels.Map;
using SolneDor.BusinessLogic;
using GalaSoft.MvvmLight;

namespace SolneDor.Controls.ViewModels.Click2Track
{
    /// <summary>
    /// Picture surface holding the click-to-track regions, the back and forward camera history, and
    /// region editing in config mode.
    /// </summary>
    public class Click2TrackViewModel : ObservableObject, DropTarget
    {
        /// <summary>
        /// Never null, because the constructor throws otherwise. It swaps the camera shown on the
        /// surface and returns the playback setting for the new camera.
        /// </summary>
        internal readonly IClick2TrackControl Click2TrackControl;

        public string AutomationID
        {
            get => _automationID;
            set => Set(ref _automationID, value);
        }
        
        /// <summary>
        /// The can-execute state of both commands follows HasPreviousInList and HasNextInList. It
        /// is refreshed whenever the history raises PropertyChanged and whenever
        /// IsClick2TrackEnabled changes.
        /// </summary>
        public RelayCommand MoveToPreviousCameraCommand { get; set; }
        public RelayCommand MoveToNextCameraCommand { get; set; }
        /// <summary>
        /// Each entry is one camera shown through click-to-track; Current is the camera on screen.
        /// </summary>
        public NavigableExtendedStack<PlaybackSetting> Click2TrackHistory { get; set; } = new NavigableExtendedStack<PlaybackSetting>();
        /// <summary>
        /// Kept in step with UIElements. AddClick2TrackRegionViewModel adds each view model's
        /// controls, and DeleteObject or ClearClick2TrackRegions removes them.
        /// </summary>
        internal readonly List<Click2TrackRegionViewModel> Click2TrackRegionViewModels = new List<Click2TrackRegionViewModel>();
        /// <summary>
        /// The setter fires SelectedObjectChanged on every assignment, even when the value is
        /// unchanged, and raises no PropertyChanged.
        /// </summary>
        public Click2TrackRegionViewModel SelectedObject
        {
            get => _selectedObject;
            set
            {
                _selectedObject = value;
                SelectedObjectChanged?.Invoke();
            }
        }

        public ICommand DeleteSelectedObjectCommand { get; }

        public IClick2TrackConfig Click2TrackConfig { get; set; }

        public bool ClipToBounds
        {
            get => _clipToBounds;
            set => Set(ref _clipToBounds, value);
        }

        public Transform DigitalZoomRenderTransform
        {
            get => _digitalZoomDigitalZoomRenderTransform;
            set => Set(ref _digitalZoomDigitalZoomRenderTransform, value);
        }

        Transform _digitalZoomDigitalZoomRenderTransform = Transform.Identity;

        public void ResetDigitalZoomRenderTransform()
        {
            DigitalZoomRenderTransform = Transform.Identity;
        }

        public Action SelectedObjectChanged { get; set; }

        public bool IsDrawingModeEnabled
        {
            get =>_isDrawingModeEnabled;
            set
            {
                // Set returns false for an unchanged value, so enabling drawing a second time does
                // not clear the outline again.
                if (!Set(ref _isDrawingModeEnabled, value))
                {
                    return;
                }

                if (value)
                {
                    // Starting to draw wipes the selected region's outline so a new one is traced
                    // from scratch.
                    SelectedObject?.Click2TrackPolygonViewModel.Polygon.Points.Clear();
                    SelectedObject?.Click2TrackPolygonViewModel.EnableDrawingModeSettings();
                }
                else
                { 
                    SelectedObject?.Click2TrackPolygonViewModel.DisableDrawingModeSettings();
                }
            }
        }

        public bool IsConfigMode { get; private set; } = false;
        public bool IsClick2TrackEnabled
        {
            get => _isClick2TrackEnabled;
            private set
            {
                if (Set(ref _isClick2TrackEnabled, value))
                {
                    // Enabling or disabling re-evaluates whether the back and forward buttons can
                    // be used.
                    NavigableExtendedStack_PropertyChanged(null, null);
                }
            }
        }
        public void SetClick2TrackEnabled(bool value, PlaybackSetting playbackSetting)
        {
            IsClick2TrackEnabled = value;
            // Turning off clears the history; turning on seeds it with the current camera, live at
            // speed 0, only when it is empty.
            if (!IsClick2TrackEnabled)
            {
                Click2TrackHistory.Reset();
            }
            else if(Click2TrackHistory.Count == 0)
            {
                playbackSetting.StreamMode = StreamMode.NORMAL_LIVE;
                playbackSetting.Speed = 0;

                // If the history already has entries, enabling again keeps them and ignores
                // playbackSetting.
                Click2TrackHistory.Push(playbackSetting);
            }
        }
        
        /// <summary>
        /// For example, setting 0.5 stores 1. Assigning the stored value again makes Set return
        /// false, so the regions are not rescaled.
        /// </summary>
        public double Width
        {
            get => _width;
            set
            {
                // Sizes are clamped to at least 1, so the zero check in OnWindowSizeChanged cannot
                // trip through these setters.
                if (value < 1)
                {
                    value = 1;
                }
                
                if (Set(ref _width, value))
                {
                    OnWindowSizeChanged();
                }
            }
        }

        public double Height
        {
            get => _height;
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                
                if (Set(ref _height, value))
                {
                    OnWindowSizeChanged();
                }
            }
        }

        public bool Rotate180
        {
            get => _rotate180;
            set => Set(ref _rotate180, value);
        }
        

        private bool _clipToBounds;
        private bool _isDrawingModeEnabled;
        private bool _isClick2TrackEnabled;
        private double _width;
        private double _height;
        private bool _rotate180;
        private bool _isDragDropAllowedProperty;
        private Click2TrackRegionViewModel _selectedObject;
        /// <summary>
        /// A region without points adds a null entry here, because its GetControls returns a list
        /// holding a single null.
        /// </summary>
        public ObservableCollection<UIElement> UIElements { get; }

        private string _automationID = "Click2TrackView";

        /// <summary>
        /// The commands are created before the history handler is attached, because that handler
        /// calls FireCanExecuteChanged on both of them.
        /// </summary>
        public Click2TrackViewModel(IClick2TrackControl click2TrackControl)
        {
            // No can-execute function is passed, and DeleteSelectedObjects does nothing harmful
            // with no selection.
            DeleteSelectedObjectCommand = new RelayCommand(param => { DeleteSelectedObjects(); });
            
            Click2TrackControl = click2TrackControl ?? throw new ArgumentNullException(nameof(click2TrackControl));
            UIElements = new ObservableCollection<UIElement> ();

            MoveToPreviousCameraCommand = new RelayCommand(param => NavigateToPreviousClick2TrackCamera(), CanExecuteClick2TrackMoveToPrevious);
            MoveToNextCameraCommand = new RelayCommand(param => NavigateToNextClick2TrackCamera(), CanExecuteClick2TrackMoveToNext);
            Click2TrackHistory.PropertyChanged += NavigableExtendedStack_PropertyChanged;
            // click2TrackControl.Name is read only after the null check above.
            AutomationID = "Click2TrackView " + click2TrackControl.Name;
        }

        /// <summary>
        /// The sender and event args are not used, which lets IsClick2TrackEnabled call this with
        /// nulls.
        /// </summary>
        private void NavigableExtendedStack_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MoveToPreviousCameraCommand.FireCanExecuteChanged();
            MoveToNextCameraCommand.FireCanExecuteChanged();
        }

        /// <summary>
        /// The move comes before Current is read, so the control receives the target entry. The
        /// command runs only when HasNextInList is true.
        /// </summary>
        private void NavigateToNextClick2TrackCamera()
        {
            Click2TrackHistory.MoveToNext();
            Click2TrackControl.ReplaceClick2TrackGridObject(Click2TrackHistory.Current, HistoryMode.NEXT);
        }
        
        private void NavigateToPreviousClick2TrackCamera()
        {
            Click2TrackHistory.MoveToPrevious();
            Click2TrackControl.ReplaceClick2TrackGridObject(Click2TrackHistory.Current, HistoryMode.PREVIOUS);
        }

        /// <summary>
        /// For example, clicking a region with camera ID 42 asks the control to show it. The
        /// current entry is closed at the new start time, and the new setting becomes Current. If
        /// the control returns null, the history is left unchanged.
        /// </summary>
        private void ReplaceClick2TrackGridObject(long entityID)
        {
            PlaybackSetting playbackSetting = Click2TrackControl.ReplaceClick2TrackGridObject(entityID);
            if (playbackSetting != null)
            {
                playbackSetting.StreamMode = StreamMode.NORMAL_LIVE;
                playbackSetting.Speed = 0;
                // The previous camera's entry ends where the new one starts, so the history
                // records a continuous timeline.
                Click2TrackHistory.Current.EndTimestamp = playbackSetting.StartTimestamp;
                Click2TrackHistory.Push(playbackSetting);
            }
        }

        private bool CanExecuteClick2TrackMoveToNext(object obj)
        {
            return Click2TrackHistory.HasNextInList;
        }

        private bool CanExecuteClick2TrackMoveToPrevious(object obj)
        {
            return Click2TrackHistory.HasPreviousInList;
        }

        /// <summary>
        /// This assignment replaces any Modified callback set earlier, so every region reports
        /// through this view model.
        /// </summary>
        private void AddClick2TrackRegionViewModel(Click2TrackRegionViewModel newClick2TrackRegionViewModel)
        {
            Click2TrackRegionViewModels.Add(newClick2TrackRegionViewModel);
            newClick2TrackRegionViewModel.Modified = OnClick2TrackRegionViewModelModified;

            foreach (Control control in newClick2TrackRegionViewModel.GetControls())
            {
                UIElements.Add(control);
            }
        }

        public void OnClick2TrackRegionViewModelModified()
        {
            Click2TrackConfig?.Click2TrackConfigModified();
        }

        /// <summary>
        /// SelectedObject is cleared even with nothing selected, so SelectedObjectChanged fires
        /// anyway.
        /// </summary>
        public void DeleteSelectedObjects()
        {
            if (SelectedObject != null)
            {
                DeleteObject(SelectedObject);
            }

            SelectedObject = null;
        }

        private void DeleteObject(Click2TrackRegionViewModel click2TrackRegionViewModel)
        {
            // Controls come off the surface before the model is removed; clearing the points then
            // leaves HasPolygon false.
            click2TrackRegionViewModel.GetControls().ForEach(control => UIElements.Remove(control));
            Click2TrackRegionViewModels.Remove(click2TrackRegionViewModel);

            if (click2TrackRegionViewModel.HasPolygon)
            {
                click2TrackRegionViewModel.Click2TrackPolygonViewModel.Polygon.Points.Clear();
            }
            
            // The config is notified only after removal, so GetClick2TrackRegions no longer
            // returns the deleted region.
            OnClick2TrackRegionViewModelModified();
        }

        public void OnMouseDown(Point currentMousePosition)
        {
            if (IsConfigMode)
            {
                // In config mode, clicks add points only while drawing; outside config mode,
                // region clicks are handled by the polygons themselves.
                if (!IsDrawingModeEnabled)
                {
                    return;
                }

                // This adds a permanent point, unlike the temporary point OnMouseMove adds.
                SelectedObject?.AddPointToPolygon(currentMousePosition, temporary: false);
            }
        }

        public void OnMouseMove(Point position)
        {
            if (IsConfigMode && IsDrawingModeEnabled)
            {
                // Mouse moves add a temporary point that previews the next edge during drawing.
                SelectedObject?.Click2TrackPolygonViewModel.AddPointToPolygon(position, temporary: true);
            }
        }

        /// <summary>
        /// Regions reach this method through their own click handlers. In config mode, clicks only
        /// feed drawing, so the camera is never swapped there.
        /// </summary>
        internal void OnClick2TrackRegionClicked(long cameraID)
        {
            if (!IsConfigMode &&
                cameraID > 0)
            {
                ReplaceClick2TrackGridObject(cameraID);
            }
        }

        public void AddClick2TrackRegion(Click2TrackRegion newClick2TrackRegion)
        {
            // Runs on the UI thread only; calls from other threads re-dispatch themselves and
            // return.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Click2TrackRegion>(AddClick2TrackRegion), newClick2TrackRegion);
                return;
            }
            // The region view model's constructor reads IsConfigMode, Width and Height, so these
            // must be current before it is built.
            Click2TrackRegionViewModel newClick2TrackRegionViewModel = new Click2TrackRegionViewModel(this, newClick2TrackRegion);

            AddClick2TrackRegionViewModel(newClick2TrackRegionViewModel);
            // The layout pass gives the new polygon the current size, then it is selected and the
            // configuration is marked modified.
            OnWindowSizeChanged();
            OnObjectGotFocus(newClick2TrackRegionViewModel);
            OnClick2TrackRegionViewModelModified();
        }

        public void UpdateClick2TrackRegions(List<Click2TrackRegion> click2TrackRegions)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<List<Click2TrackRegion>>(UpdateClick2TrackRegions), click2TrackRegions);
                return;
            }
            Click2TrackRegion selectedRegion = null;

            // The selection is remembered by region model, because the view models are rebuilt and
            // found again with Equals.
            if (SelectedObject != null)
            {
                selectedRegion = SelectedObject.Click2TrackRegion;
            }

            // Both lists are emptied before the new set is built. Unlike DeleteObject, this does
            // not notify Click2TrackConfig.
            ClearClick2TrackRegions();

            foreach (Click2TrackRegion newClick2TrackRegion in click2TrackRegions)
            {
                Click2TrackRegionViewModel newClick2TrackRegionViewModel = new Click2TrackRegionViewModel(this, newClick2TrackRegion);
                AddClick2TrackRegionViewModel(newClick2TrackRegionViewModel);
            }

            if (selectedRegion != null)
            {
                SelectedObject = Click2TrackRegionViewModels.Find(p => p.Click2TrackRegion.Equals(selectedRegion));
                // If no rebuilt region matches, SelectedObject becomes null and no region stays
                // highlighted.
                OnObjectGotFocus(SelectedObject);
            }

            // Rescales every rebuilt polygon to the current Width and Height. It returns early
            // only if either size is 0 or less.
            OnWindowSizeChanged();
        }

        /// <summary>
        /// The list is new, but it holds the same region objects as the view models, in the order
        /// they were added.
        /// </summary>
        public List<Click2TrackRegion> GetClick2TrackRegions()
        {
            return Click2TrackRegionViewModels.ConvertAll(click2TrackRegionViewModel => click2TrackRegionViewModel.Click2TrackRegion);
        }

        /// <summary>
        /// Being virtual, this lets a derived class change how regions are cleared. Both
        /// AddClick2TrackRegion paths and UpdateClick2TrackRegions depend on it emptying both
        /// collections.
        /// </summary>
        protected virtual void ClearClick2TrackRegions()
        {
            Click2TrackRegionViewModels.Clear();
            UIElements.Clear();
        }

        /// <summary>
        /// Property change notification is raised only from the UI thread. Off-thread assignments
        /// are posted and applied later.
        /// </summary>
        public bool IsDragDropAllowed
        {
            get => _isDragDropAllowedProperty;
            set
            {
                if (DelegateUtils.CheckAccess())
                {
                    Set(ref _isDragDropAllowedProperty, value);
                }
                else
                {
                    // Setting from another thread is posted asynchronously, so the value is not
                    // yet visible when the setter returns.
                    DelegateUtils.BeginInvoke(() => IsDragDropAllowed = value);
                }
            }
        }

        public void SetConfigMode(IClick2TrackConfig click2TrackConfig)
        {
            // Config mode is only ever switched on here; nothing in this class turns it off.
            IsConfigMode = true;
            IsDragDropAllowed = true;
            // OnClick2TrackRegionViewModelModified reports to this config. While it is null,
            // modifications go nowhere.
            Click2TrackConfig = click2TrackConfig;
        }

        /// <summary>
        /// Passing null clears every highlight and the selection.
        /// </summary>
        public void OnObjectGotFocus(Click2TrackRegionViewModel focusedClick2TrackRegionViewModel)
        {
            // Only one region is highlighted at a time: all are cleared before the focused one is
            // marked.
            Click2TrackRegionViewModels.ForEach(a => a.PermanentHighlightIcon(false));
            SelectedObject = focusedClick2TrackRegionViewModel;
            SelectedObject?.PermanentHighlightIcon(true);
        }

        /// <summary>
        /// Each region sets its own ignore flag while rescaling, so a resize never reaches
        /// Click2TrackConfig as an edit.
        /// </summary>
        protected void OnWindowSizeChanged()
        {
            if (Height <= 0 || Width <= 0)
            {
                return;
            }

            foreach (Click2TrackRegionViewModel click2TrackRegionViewModel in Click2TrackRegionViewModels)
            {
                click2TrackRegionViewModel.OnSizeChanged();
            }
        }

        /// <summary>
        /// Handles drags over the surface outside any polygon, using the same acceptance test as
        /// the polygons. If the test fails, Effects is left unchanged and the drop is refused.
        /// </summary>
        public void DragOver(DropInfo dropInfo)
        {
            MapTreeNodeViewModel mapTreeNodeViewModel = GetMapTreeNodeViewModel(dropInfo.DragInfo);
            if (mapTreeNodeViewModel == null)
            {
                return;
            }

            LightweightEntity entity = GetEntityAgent(mapTreeNodeViewModel.InstallationID)?.GetLightweightEntity(mapTreeNodeViewModel.ID);
            if ((entity != null) && mapTreeNodeViewModel.IsEntityVisible(entity))
            {
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// The entity lookup and visibility test are repeated here, so a drop is acted on only when
        /// the conditions DragOver used still hold.
        /// </summary>
        public void Drop(DropInfo dropInfo)
        {
            MapTreeNodeViewModel mapTreeNodeViewModel = GetMapTreeNodeViewModel(dropInfo.DragInfo);
            if (mapTreeNodeViewModel == null)
            {
                return;
            }

            LightweightEntity entity = GetEntityAgent(mapTreeNodeViewModel.InstallationID)?.GetLightweightEntity(mapTreeNodeViewModel.ID);
            if ((entity != null) && mapTreeNodeViewModel.IsEntityVisible(entity))
            {
                Drop(entity);
            }
        }

        /// <summary>
        /// AddClick2TrackRegion then selects the new region and reports it as a configuration
        /// change.
        /// </summary>
        private void Drop(LightweightEntity entity)
        {
            // A camera dropped on empty space becomes a new square region in the middle of the
            // picture, from 0.4 to 0.6 of each side, closed by repeating the first corner.
            AddClick2TrackRegion(new Click2TrackRegion
            {
                CameraID = entity.ID,
                Name = entity.Name,
                Points = new List<Point>
                {
                    new Point(0.4, 0.4),
                    new Point(0.4, 0.6),
                    new Point(0.6, 0.6),
                    new Point(0.6, 0.4),
                    new Point(0.4, 0.4),
                }
            });
        }

        /// <summary>
        /// Returns null when there is no drag info or the dragged item is not a map tree node.
        /// </summary>
        private MapTreeNodeViewModel GetMapTreeNodeViewModel(DragInfo dragInfo)
        {
            MapTreeNodeViewModel sourceItemViewModel = null;
            if (dragInfo == null)
            {
                return null;
            }

            if (dragInfo.SourceItem is MapTreeNodeViewModel mapTreeNodeViewModel)
            {
                sourceItemViewModel = mapTreeNodeViewModel;
            }

            return sourceItemViewModel;
        }

        /// <summary>
        /// Yields null for an unknown installation, so DragOver and Drop treat the entity as
        /// absent.
        /// </summary>
        private IEntityAgent GetEntityAgent(Guid installationID)
        {
            return InstallationManager.GetInstance().GetInstallation(installationID)?.EntityAgent;
        }
    }
}
