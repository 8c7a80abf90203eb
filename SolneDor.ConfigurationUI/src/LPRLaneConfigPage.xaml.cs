/*
 * Backs the configuration page for an LPR lane, moving the lane's settings between bindable
 * properties and the lane entity, with a rectangle region drawn over the live camera image. Init
 * fills the view and role lists and then calls UpdateViewModel, which copies the lane into the
 * properties and check boxes while IgnoreModified is set. UpdateEntity writes them back, turning
 * seconds and days on the page into milliseconds on the lane. DataValid checks the numeric inputs
 * before saving. PageShow attaches the shape-drawing handlers and opens the camera grid object,
 * and PageHide and Dispose detach them. At most two extra cameras can be checked, tracked in
 * _selectedCamsOld.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Analytics;
using SolneDor.Controls;
using SolneDor.Controls.Archive;
using SolneDor.Media;
using SolneDor.TextResources;
using SolneDor.Media.GridObjects;

using Point = System.Windows.Point;

namespace SolneDor.ConfigurationUI
{
    public class LPRLaneConfigPageViewModel : AnalyticsGeneralPageViewModel
    {
        /// <summary>
        /// Used only by InitViews, to warn when no config layers are returned.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LPRLaneConfigPageViewModel));

        private bool _eventOnTrigger;
        private float _preTriggerTime;
        private float _postTriggerTime;
        private long _deadTimeBetweenSimilarLPs;
        private long _numberOfSimilarLpHitsNeeded;
        private bool _doExportOnNextTrigger;
        /// <summary>
        /// Starts at 30 days, but UpdateViewModel overwrites it from the lane's deletion cycle.
        /// </summary>
        private float _timespanForDeletionInDays = 30.0f;
        private QueryPanelItemViewModel _selectedRole;
        private QueryPanelItemViewModel _selectedView;
        private GridObjectViewModel _gridObjectVM;
        /// <summary>
        /// Created in the constructor with this view model as DataContext, then added to the camera
        /// grid object's on-screen display in SetSelectCamera.
        /// </summary>
        private UserControl _shapeDrawingOverlayControl;

        /// <summary>
        /// Dispose sets this to null, which is why the other methods check it for null before
        /// drawing work.
        /// </summary>
        public ShapeDrawingControlViewModel ShapeDrawingVM { get; protected set; }
        public ICommand CreateNewListCommand { get; }

        public ICommand DeleteAllShapesCommand { get; }

        /// <summary>
        /// Returns the config layer's heavyweight entity when it is an LPRLane; otherwise each read
        /// yields a new, separate LPRLane instance.
        /// </summary>
        public LPRLane Lane
        {
            get
            {
                if (ConfigLayerViewModel.HeavyweightEntity is LPRLane)
                {
                    return (LPRLane)ConfigLayerViewModel.HeavyweightEntity;
                }
                return new LPRLane();
            }
        }

        /// <summary>
        /// Like the other setters here, it raises OnPropertyChanged only when the value differs, so
        /// writing the same value again stays silent.
        /// </summary>
        public float TimespanForDeletionInDays
        {
            get { return _timespanForDeletionInDays; }
            set
            {
                if (value != _timespanForDeletionInDays)
                {
                    _timespanForDeletionInDays = value;
                    OnPropertyChanged(false, "TimespanForDeletionInDays");
                }
            }
        }

        public bool EventOnTrigger
        {
            get { return _eventOnTrigger; }
            set
            {
                if (value != _eventOnTrigger)
                {
                    _eventOnTrigger = value;
                    OnPropertyChanged(false, "EventOnTrigger");
                }
            }
        }


		/// <summary>
		/// Held in seconds; UpdateEntity multiplies by 1000 to store milliseconds, so 1.5 becomes
		/// 1500, and UpdateViewModel divides back.
		/// </summary>
		public float PreTriggerTime
        {
            get { return _preTriggerTime; }
            set
            {
                if (value != _preTriggerTime)
                {
                    _preTriggerTime = value;
                    OnPropertyChanged(false, "PreTriggerTime");
                }
            }
        }

        public float PostTriggerTime
		{
            get { return _postTriggerTime; }
            set
            {
                if (value != _postTriggerTime)
                {
                    _postTriggerTime = value;
                    OnPropertyChanged(false, "PostTriggerTime");
                }
            }
        }

        /// <summary>
        /// Copied to and from Lane.DeadTimeLP unchanged, with no unit conversion in this class.
        /// </summary>
        public long DeadTimeBetweenSimilarLPs
        {
            get { return _deadTimeBetweenSimilarLPs; }
            set
            {
                if (value != _deadTimeBetweenSimilarLPs)
                {
                    _deadTimeBetweenSimilarLPs = value;
                    OnPropertyChanged(false, "DeadTimeBetweenSimilarLPs");
                }
            }
        }

        public long NumberOfSimilarLpHitsNeeded
        {
            get { return _numberOfSimilarLpHitsNeeded; }
            set
            {
                if (value != _numberOfSimilarLpHitsNeeded)
                {
                    _numberOfSimilarLpHitsNeeded = value;
                    OnPropertyChanged(false, "NumberOfSimilarLpHitsNeeded");
                }
            }
        }

        public bool DoExportOnNextTrigger
        {
            get { return _doExportOnNextTrigger; }
            set
            {
                if (value != _doExportOnNextTrigger)
                {
                    _doExportOnNextTrigger = value;
                    OnPropertyChanged(false, "DoExportOnNextTrigger");
                }
            }
        }

        /// <summary>
        /// Check boxes for every camera except the lane's main one, rebuilt by UpdateViewModel;
        /// checked IDs go into Lane.Cams after the main camera.
        /// </summary>
        public ObservableCollection<QueryPanelItemViewModel> CamsExcudingSelectedCamBinding { get; }

        /// <summary>
        /// Holds the config layers plus a trailing "none" entry with ID -1.
        /// </summary>
        public ObservableCollection<QueryPanelItemViewModel> ViewsBinding { get; }

        /// <summary>
        /// One entry per LPRLaneRole value, with the enum value as ID.
        /// </summary>
        public ObservableCollection<QueryPanelItemViewModel> RolesBinding { get; }

        public QueryPanelItemViewModel SelectedRole
        {
            get { return _selectedRole; }
            set
            {
                if (value != _selectedRole)
                {
                    _selectedRole = value;
                    OnPropertyChanged(false, "SelectedRole");
                }
            }
        }

        public QueryPanelItemViewModel SelectedView
        {
            get { return _selectedView; }
            set
            {
                if (value != _selectedView)
                {
                    _selectedView = value;
                    OnPropertyChanged(false, "SelectedView");
                }
            }
        }

        /// <summary>
        /// Live view of the selected camera; SetSelectCamera disposes and replaces it when the
        /// camera entity changes.
        /// </summary>
        public GridObjectViewModel GridObjectVM
        {
            get { return _gridObjectVM; }
            set
            {
                if (value != _gridObjectVM)
                {
                    _gridObjectVM = value;
                    OnPropertyChanged(true, "GridObjectVM");
                }
            }
        }

        public UserControl ShapeDrawingOverlayControl
        {
            get { return _shapeDrawingOverlayControl; }
            set
            {
                if (value != _shapeDrawingOverlayControl)
                {
                    _shapeDrawingOverlayControl = value;
                    OnPropertyChanged(true, "ShapeDrawingOverlayControl");
                }
            }
        }

        /// <summary>
        /// Disposes the grid object, removes the three handlers PageShow attaches, and drops
        /// ShapeDrawingVM so later null checks skip all drawing work.
        /// </summary>
        public override void Dispose()
        {
            GridObjectVM?.Dispose();
            if (ShapeDrawingVM != null)
            {
                ShapeDrawingVM.ElementSelected -= ShapeDrawingViewModel_ElementSelected;
                ShapeDrawingVM.OnElementAdded -= RegionsAddedEventCallback;
                ShapeDrawingVM.OnElementModified -= RegionsChangedEventCallback;
                ShapeDrawingVM = null;
            }
        }

        /// <summary>
        /// runtime type
        /// </summary>
        public override EntityType RuntimeEntityType => EntityType.LPR_Lane;

        /// <summary>
        /// IDs of the checked extra cameras, filled in UpdateViewModel and kept current by
        /// OnCamSelectionChanged to enforce the two-camera limit.
        /// </summary>
        private readonly List<long> _selectedCamsOld = new List<long>();
        /// <summary>
        /// Sets up drawing so that only rectangles can be drawn, starting in rectangle mode with a
        /// green border.
        /// </summary>
        public LPRLaneConfigPageViewModel()
        {
            CreateNewListCommand = new RelayCommand(param => CreateNewListHandler());
            CamsExcudingSelectedCamBinding = new ObservableCollection<QueryPanelItemViewModel>();
            ViewsBinding = new ObservableCollection<QueryPanelItemViewModel>();
            RolesBinding = new ObservableCollection<QueryPanelItemViewModel>();
            PageCaption = Resource1.LPR_ConfigLayer_HeadingLaneConfiguration;

            ShapeDrawingVM = new ShapeDrawingControlViewModel();
            ShapeDrawingVM.SetSupportedDrawingModes(ShapeType.Rectangle);
            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.Rectangle);
            ShapeDrawingVM.DefaultShapeBorderColor = System.Windows.Media.Colors.Green;

            ShapeDrawingOverlayControl = new ShapeDrawingOverlay { DataContext = this };

            DeleteAllShapesCommand = new RelayCommand(param => DeleteAllShapes());
        }

        /// <summary>
        /// After a rectangle is added, drawing mode goes to Unknown so no second rectangle is
        /// started. While IgnoreModified is set, as during loading, the callback does nothing.
        /// </summary>
        private void RegionsAddedEventCallback(object source)
        {
            if (!IgnoreModified)
            {
                ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.Unknown);

                this.Modified(this, new EventArgs());
            }
        }

        private void RegionsChangedEventCallback(object source)
        {
            if (!IgnoreModified)
            {
                this.Modified(this, new EventArgs());
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the config layer view model is of another type.
        /// </summary>
        private void CreateNewListHandler()
        {
            LPRLaneConfigLayerViewModel viewModel = (LPRLaneConfigLayerViewModel)ConfigLayerViewModel;
            viewModel.OnAddList();
        }

        // Removes current recognized region
        private void DeleteAllShapes()
        {
            // Clears the drawn shapes, re-enables rectangle drawing and empties the lane's stored
            // ROI. UpdateEntity only replaces the ROI when a valid shape exists, so this is what
            // removes the region from the lane.
            if (ShapeDrawingVM != null)
            {
                ShapeDrawingVM.ClearElements();
                ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.Rectangle);

                if (Lane.ROIPointList != null && Lane.ROIPointList.Count > 0)
                {
                    Lane.ROIPointList.RemoveRange(0, Lane.ROIPointList.Count);
                }

                // Raised regardless of IgnoreModified, since this runs only from the user's
                // command.
                this.Modified(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns the base task unchanged; if the base reports an error, nothing is loaded.
        /// IgnoreModified stays set during setup so shape callbacks do not report changes.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            var task = base.Init(entityAgent, out error);

            if (error != Error.OK)
            {
                return task;
            }

            IgnoreModified = true;

            // UpdateViewModel then sets it again from the lane's mode.
            EventOnTrigger = true;

            // Both lists must be filled before UpdateViewModel, which looks up SelectedRole in
            // RolesBinding.
            InitViews();
            InitRoles();

            UpdateViewModel(this.EntityAgent, false);
            IgnoreModified = false;
            error = Error.OK;
            return task;

        }

        /// <summary>
        /// The as-cast gives null when the result is not a List, which logs a warning and leaves
        /// the list empty. The entry whose ID equals Lane.LayerID becomes SelectedView, and the
        /// last match wins; if none matches, SelectedView keeps its previous value. A LayerID of -1
        /// selects the "none" entry.
        /// </summary>
        private void InitViews()
        {
            ViewsBinding.Clear();
            List<LightweightEntity> entities = EntityAgent.GetLightweightEntitiesByType(EntityType.ConfigLayer) as List<LightweightEntity>;
            if(entities != null)
            {
                foreach (LightweightEntity lightweightEntity in entities)
                {
                    ViewsBinding.Add(new QueryPanelItemViewModel(lightweightEntity.Name, false, lightweightEntity.ID));
                }
                QueryPanelItemViewModel noneViewModel = new QueryPanelItemViewModel(Resource1.LPR_ConfigPage_NoneLayer, false, -1);

                ViewsBinding.Add(noneViewModel);

                foreach (QueryPanelItemViewModel viewModel in this.ViewsBinding)
                {
                    if (viewModel.ID == Lane.LayerID)
                    {
                        SelectedView = viewModel;
                    }
                }
            }
            else
            {
                Log.Warn("InitViews", "No views available.");
            }
        }

        /// <summary>
        /// Makes the grid object show the selected camera. It reuses the existing one when it
        /// already holds the same entity; otherwise it disposes it, creates a new one and attaches
        /// the overlay.
        /// </summary>
        private void SetSelectCamera()
        {
            if (SelectedCamera == null)
            {
                return;
            }

            // If the lookup fails, the grid object is left as it is.
            MethodResult<VideoSourceEntity> selectedEntity = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(SelectedCamera.ID);
            if (selectedEntity.Result == Error.OK)
            {
                if (GridObjectVM != null && GridObjectVM.GridObject.Entity != selectedEntity.ReturnValue)
                {
                    GridObjectVM.Dispose();
                    GridObjectVM = null;
                }
				// create new gridObjectVM if null
                if (GridObjectVM == null)
                {
                    GridObjectVM = GridObjectViewModel.GetInstance(selectedEntity.ReturnValue, null, true);
                    GridObjectVM.AddControlToOSD(ShapeDrawingOverlayControl);
                    GridObjectVM.IsSelected = true;
                    // wait with a timeout
                    long sum = 0;
                    long timeOut = 2000;
                    ICameraGridObject camInterface = GridObjectVM.GridObject as ICameraGridObject;

                    while (camInterface != null && !camInterface.MediaAgent.Connected)
                    {
                        Thread.Sleep(300);
                        sum += 300;
                        if (sum > timeOut)
                        {
                            break;
                        }
                    }
                }
                // Runs for both a reused and a newly created grid object.
                GridObjectVM.OnGridObjectShow();
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated PageShow calls without PageHide
        /// still leave one subscription per handler.
        /// </summary>
        public override void PageShow()
        {
            base.PageShow();

            if (ShapeDrawingVM != null)
            {
                ShapeDrawingVM.ElementSelected -= ShapeDrawingViewModel_ElementSelected;
                ShapeDrawingVM.ElementSelected += ShapeDrawingViewModel_ElementSelected;

                ShapeDrawingVM.OnElementAdded -= RegionsAddedEventCallback;
                ShapeDrawingVM.OnElementAdded += RegionsAddedEventCallback;

                ShapeDrawingVM.OnElementModified -= RegionsChangedEventCallback;
                ShapeDrawingVM.OnElementModified += RegionsChangedEventCallback;
            }

            SetSelectCamera();
        }

        /// <summary>
        /// Hides the camera view and detaches the handlers so drawing events on a hidden page are
        /// not handled.
        /// </summary>
        public override void PageHide()
        {
            base.PageHide();
            GridObjectVM?.OnGridObjectHide();

            if (ShapeDrawingVM != null)
            {
                ShapeDrawingVM.ElementSelected -= ShapeDrawingViewModel_ElementSelected;
                ShapeDrawingVM.OnElementAdded -= RegionsAddedEventCallback;
                ShapeDrawingVM.OnElementModified -= RegionsChangedEventCallback;
            }
        }

        /// <summary>
        /// Selecting an existing shape stops drawing, so further mouse input acts on that shape
        /// instead of starting a new one.
        /// </summary>
        private void ShapeDrawingViewModel_ElementSelected()
        {
            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.Unknown);
        }

        /// <summary>
        /// Adds roles for 0, 1, 2 and so on, stopping at the first integer the enum does not
        /// define, so it needs values that run without gaps from 0.
        /// </summary>
        private void InitRoles()
        {
            RolesBinding.Clear();
            for (int i = 0; Enum.IsDefined(typeof(LPRLaneRole), i); i++)
            {
                RolesBinding.Add(new QueryPanelItemViewModel(LPRLane.LocalizedRoleName((LPRLaneRole)i), false, i));
            }
        }

        /// <summary>
        /// Rebuilds Lane.Cams with the main camera first, then each checked extra camera.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);
            Lane.Cams.Clear();

            if (SelectedCamera != null)
            {
                Lane.Cams.Add(SelectedCamera.ID);
            }

            foreach (QueryPanelItemViewModel checkbox in CamsExcudingSelectedCamBinding)
            {
                if (checkbox.IsChecked)
                {
                    Lane.Cams.Add(checkbox.ID);
                }
            }

            // The "none" view stores -1 here.
            Lane.LayerID = SelectedView.ID;
            Lane.PreTriggerTime = (long)(1000.0f * PreTriggerTime);
            Lane.PostTriggerTime = (long)(1000.0f * PostTriggerTime);
            Lane.Mode = EventOnTrigger ? LPRMode.EventOnLPR : LPRMode.LPROnly;
            // Days to milliseconds: 30 days times 86,400,000 gives 2,592,000,000 ms.
            Lane.EventDeletion.Cycle = (long)(24 * 60 * 60 * 1000.0f * TimespanForDeletionInDays);
            Lane.DeadTimeLP = DeadTimeBetweenSimilarLPs;
            Lane.NumberOfHitsNeeded = NumberOfSimilarLpHitsNeeded;
            Lane.TestExport = DoExportOnNextTrigger;
            Lane.RoleID = SelectedRole.ID;
            Lane.TestExport = DoExportOnNextTrigger;

            // Only the last drawn shape is used. It must have four points, with points 0 and 1 at
            // different X and points 0 and 2 at different Y; otherwise the stored ROI is kept.
            if (ShapeDrawingVM != null)
            {
                UniversalShapeCollection shapes = ShapeDrawingVM.GetRelativeShapes();
                if (shapes.Count > 0)
                {
                    UniversalShape shape = shapes[shapes.Count - 1];

                    if (shape.Points.Length == 4 && shape.Points[0].X != shape.Points[1].X && shape.Points[0].Y != shape.Points[2].Y)
                    {
                        Lane.ROIPointList.RemoveRange(0, Lane.ROIPointList.Count);
                        Lane.ROIPointList.Add(shape.Points.ToList());
                    }
                }
            }

        }

        /// <summary>
        /// The camera whose ID equals Lane.CameraID becomes SelectedCamera, and every other camera
        /// becomes a check box, checked when its ID is in Lane.Cams.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;

            PreTriggerTime = Lane.PreTriggerTime / 1000.0f;
            PostTriggerTime = Lane.PostTriggerTime / 1000.0f;

            CamsExcudingSelectedCamBinding.Clear();
            _selectedCamsOld.Clear();
            foreach (QueryPanelItemViewModel camera in CamerasBinding)
            {
                if(camera.ID == Lane.CameraID)
                {
                    SelectedCamera = camera;

                    if (ShapeDrawingVM != null)
                    {
                        // The stored ROI is drawn only if dragging is enabled, an ROI exists and
                        // no shape is drawn yet, so calling this again does not add a copy.
                        // Drawing then stops. Without a stored ROI, rectangle mode lets the user
                        // draw one.
                        if (ShapeDrawingVM.IsDraggingEnabled && Lane.ROIPointList.Count > 0)
                        {
                            if (ShapeDrawingVM.ShapeCount < 1)
                            {
                                ShapeDrawingVM.AddRelativeShapeToBeDrawn(new UniversalShape(ShapeType.Rectangle, Lane.ROIPointList[0].ToArray()));
                                ShapeDrawingVM.DisableShapeSelection();
                                ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.Unknown);
                            }
                        }
                        else
                        {
                            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.Rectangle);
                        }
                    }
                }
                else
                {
                    bool isChecked = Lane.Cams.Contains(camera.ID);
                    if (isChecked)
                    {
                        _selectedCamsOld.Add(camera.ID);
                    }
                    QueryPanelItemViewModel checkBoxItem = new QueryPanelItemViewModel(camera.DisplayName, isChecked, camera.ID);
                    // Check changes go through OnCamSelectionChanged, which can undo them.
                    checkBoxItem.IsCheckedChanged += OnCamSelectionChanged;
                    CamsExcudingSelectedCamBinding.Add(checkBoxItem);
                }
            }

            EventOnTrigger = Lane.Mode == LPRMode.EventOnLPR;
            // Milliseconds back to days: 2,592,000,000 / 86,400,000 gives 30.
            TimespanForDeletionInDays = Lane.EventDeletion.Cycle / (24 * 60 * 60 * 1000.0f);
            DeadTimeBetweenSimilarLPs = Lane.DeadTimeLP;
            NumberOfSimilarLpHitsNeeded = Lane.NumberOfHitsNeeded;
            DoExportOnNextTrigger = Lane.TestExport;
            DoExportOnNextTrigger = Lane.TestExport;
            // The role is matched by ID in RolesBinding, so InitRoles must already have run.
            SelectedRole = RolesBinding.Find(i => i.ID == Lane.RoleID);

            IgnoreModified = false;
        }

        /// <summary>
        /// Checks the fields in order and returns the first failure; floats are formatted with the
        /// invariant culture, so the decimal separator is a dot whatever the UI culture. Only when
        /// all pass does the base check run.
        /// </summary>
        public override DataValidResult DataValid()
        {
            DataValidResult result = CheckFloatInputValue(Resource1.LPR_ConfigPage_DeleteEvents, TimespanForDeletionInDays.ToString(CultureInfo.InvariantCulture));
            if (!result.IsValid)
            {
                return result;
            }

            result = CheckFloatInputValue(Resource1.LPR_ConfigPage_PreTriggerTime, PreTriggerTime.ToString(CultureInfo.InvariantCulture));
            if (!result.IsValid)
            {
                return result;
            }

            result = CheckFloatInputValue(Resource1.LPR_ConfigPage_PostTriggerTime, PostTriggerTime.ToString(CultureInfo.InvariantCulture));
            if (!result.IsValid)
            {
                return result;
            }

            result = CheckLongInputValue(Resource1.LPR_ConfigPage_DeadtimeBetweenSimilarLPs, DeadTimeBetweenSimilarLPs.ToString());
            if (!result.IsValid)
            {
                return result;
            }

            result = CheckLongInputValue(Resource1.LPR_ConfigPage_NumberOfSimilarLPhits, NumberOfSimilarLpHitsNeeded.ToString());
            if (!result.IsValid)
            {
                return result;
            }
                return base.DataValid();           
        }

        /// <summary>
        /// Allows at most two extra cameras. With two already checked, ticking a third shows a
        /// message and resets each check box to whether its ID is in _selectedCamsOld, which undoes
        /// the new tick. Unchecking an ID not in the list changes nothing and raises no Modified.
        /// </summary>
        private void OnCamSelectionChanged(long id, bool isChecked)
        {
            if (isChecked)
            {
                if (_selectedCamsOld.Count >= 2)
                {
                    VmsDialogs.ShowInfo(string.Format(Resource1.LPR_ConfigPage_TooManyCams, "2"), "");

                    foreach (QueryPanelItemViewModel checkbox in CamsExcudingSelectedCamBinding)
                    {
                        checkbox.IsChecked = _selectedCamsOld.Contains(checkbox.ID);
                    }
                }
                else
                {
                    _selectedCamsOld.Add(id);
                    this.Modified(this, new EventArgs());
                }
            }
            else
            {
                if (_selectedCamsOld.Contains(id))
                {
                    _selectedCamsOld.Remove(id);
                    this.Modified(this, new EventArgs());
                }
            }
        }
    }
}
