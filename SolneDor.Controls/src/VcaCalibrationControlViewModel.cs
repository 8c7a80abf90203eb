/*
 * Drives VCA calibration with two shape-drawing view models, one for persons and one for vehicles,
 * each shown through its own overlay. The selected tab index chooses which overlay is placed on
 * the grid object's on-screen display. Add, modify and delete events from either drawing view
 * model are raised again as Modified; add and delete also refresh the matching delete-all command.
 * Incoming calibration data is routed to the person or vehicle side by its runtime type. The pause
 * command toggles an archive camera between playing and paused and relabels the button.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class VcaCalibrationControlViewModel : DependencyObject, System.IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The change callback swaps the displayed overlay: tab 0 shows the person overlay and tab
        /// 1 the vehicle overlay.
        /// </summary>
        private static readonly DependencyProperty SelectedTabIndexProperty =
            DependencyProperty.Register("SelectedTabIndex", typeof(int), typeof(VcaCalibrationControlViewModel), new UIPropertyMetadata(0, OnSelectedIndexPropertyChanged));

        public static readonly DependencyProperty CurrentCalibrationModeProperty =
            DependencyProperty.Register("CurrentCalibrationMode", typeof(VcaCalibrationMode), typeof(VcaCalibrationControlViewModel), new UIPropertyMetadata(VcaCalibrationMode.NONE));

        public static readonly DependencyProperty ShowAllCalibrationControlsProperty =
            DependencyProperty.Register("ShowAllCalibrationControls", typeof(bool), typeof(VcaCalibrationControlViewModel), new UIPropertyMetadata(true));

        private static readonly DependencyProperty GridObjectVMProperty =
            DependencyProperty.Register("GridObjectVM", typeof (GridObjectViewModel), typeof (VcaCalibrationControlViewModel));

        public static readonly DependencyProperty EmptyGridObjectVMProperty =
            DependencyProperty.Register("EmptyGridObjectVM", typeof(GridObjectViewModel), typeof(VcaCalibrationControlViewModel));

        public static readonly DependencyProperty PersonShapeDrawingControlProperty =
            DependencyProperty.Register("PersonShapeDrawingControl", typeof(ShapeDrawingOverlay), typeof(VcaCalibrationControlViewModel));

        public static readonly DependencyProperty VehicleShapeDrawingControlProperty =
            DependencyProperty.Register("VehicleShapeDrawingControl", typeof(ShapeDrawingOverlay), typeof(VcaCalibrationControlViewModel));

        /// <summary>
        /// The default label matches the playing state. PauseVideo switches it to the Play label
        /// once playback is paused.
        /// </summary>
        public static readonly DependencyProperty PausePlayButtonTextProperty =
            DependencyProperty.Register("PausePlayButtonText", typeof(string), typeof(VcaCalibrationControlViewModel), new UIPropertyMetadata(Resource1.ArchivePlayer_Brake));

        /// <summary>
        /// Raised for any add, modify or delete on either drawing view model.
        /// </summary>
        public event ModifiedEventHandler Modified;

        public ICommand AddPersonCommand { get; protected set; }
        public ICommand PauseCommand { get; protected set; }
        public ICommand AddVehicleCommand { get; protected set; }
        public ICommand AddTireCommand { get; protected set; }
        public ICommand DeletePersonCommand { get; protected set; }
        /// <summary>
        /// Typed as RelayCommand rather than ICommand so the element handlers can call
        /// FireCanExecuteChanged on it.
        /// </summary>
        public RelayCommand DeleteAllPersonsCommand { get; protected set; }
        public ICommand DeleteVehicleCommand { get; protected set; }
        public RelayCommand DeleteAllVehiclesCommand { get; protected set; }

        public VcaCalibrationMode CurrentCalibrationMode
        {
            get { return (VcaCalibrationMode)GetValue(CurrentCalibrationModeProperty); }
            set { SetValue(CurrentCalibrationModeProperty, value); }
        }

        // wpf will not call getter before setter so we use the tab index instead of a seperate boolean
        public int SelectedTabIndex
        {
            get { return (int)GetValue(SelectedTabIndexProperty); }
            set { SetValue(SelectedTabIndexProperty, value); }
        }

        private static void OnSelectedIndexPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as VcaCalibrationControlViewModel)?.OnSelectedTabIndexChanged();
        }

        public bool ShowAllCalibrationControls
        {
            get { return (bool)GetValue(ShowAllCalibrationControlsProperty); }
            set { SetValue(ShowAllCalibrationControlsProperty, value); }
        }

        public GridObjectViewModel GridObjectVM
        {
            get { return (GridObjectViewModel)GetValue(GridObjectVMProperty); }
            // WPF bindings write through SetValue and skip this setter. The overlay is mounted
            // here only when code assigns the property directly.
            set
            {
                SetValue(GridObjectVMProperty, value);
                // Mounts the overlay for the current tab onto the newly assigned grid object
                // without waiting for a tab change.
                OnSelectedTabIndexChanged();
            }
        }

        public GridObjectViewModel EmptyGridObjectVM
        {
            get { return (GridObjectViewModel)GetValue(EmptyGridObjectVMProperty); }
            set { SetValue(EmptyGridObjectVMProperty, value); }
        }

        /// <summary>
        /// Built again from the vehicle drawing view model on every read.
        /// </summary>
        public List<VehicleCalibrationData> VehicleCalibrationData => VehicleShapeDrawingViewModel.GetVehicleCalibrationData();

        public List<CalibrationData> PersonCalibrationData => PersonShapeDrawingViewModel.GetPersonCalibrationData();

        public ShapeDrawingCalibrationControlViewModel PersonShapeDrawingViewModel { get; protected set; }

        public ShapeDrawingCalibrationControlViewModel VehicleShapeDrawingViewModel { get; protected set; }

        public ShapeDrawingOverlay PersonShapeDrawingControl
        {
            get { return (ShapeDrawingOverlay)GetValue(PersonShapeDrawingControlProperty); }
            set { SetValue(PersonShapeDrawingControlProperty, value); }
        }

        public ShapeDrawingOverlay VehicleShapeDrawingControl
        {
            get { return (ShapeDrawingOverlay)GetValue(VehicleShapeDrawingControlProperty); }
            set { SetValue(VehicleShapeDrawingControlProperty, value); }
        }

        public string PausePlayButtonText
        {
            get { return (string)GetValue(PausePlayButtonTextProperty); }
            set { SetValue(PausePlayButtonTextProperty, value); }
        }

        /// <summary>
        /// The drawing view models must exist before the overlays take them as inner DataContext,
        /// and before InitCommands copies their commands. Each overlay's outer DataContext is this
        /// view model, while its inner drawing control binds to its own drawing view model.
        /// </summary>
        public VcaCalibrationControlViewModel()
        {
            PersonShapeDrawingViewModel = new ShapeDrawingCalibrationControlViewModel(VcaCalibrationMode.PERSON);
            PersonShapeDrawingViewModel.OnElementAdded += PersonShapeDrawingViewModel_OnElementAdded;
            PersonShapeDrawingViewModel.OnElementModified += PersonShapeDrawingViewModel_OnElementModified;
            PersonShapeDrawingViewModel.OnElementDeleted += PersonShapeDrawingViewModel_OnElementDeleted;

            VehicleShapeDrawingViewModel = new ShapeDrawingCalibrationControlViewModel(VcaCalibrationMode.VEHICLE);
            VehicleShapeDrawingViewModel.OnElementAdded += VehicleShapeDrawingViewModel_OnElementAdded;
            VehicleShapeDrawingViewModel.OnElementModified += VehicleShapeDrawingViewModel_OnElementModified;
            VehicleShapeDrawingViewModel.OnElementDeleted += VehicleShapeDrawingViewModel_OnElementDeleted;

            PersonShapeDrawingControl = new ShapeDrawingOverlay();
            PersonShapeDrawingControl.DataContext = this;
            PersonShapeDrawingControl.ShapeDrawingControl.DataContext = PersonShapeDrawingViewModel;

            VehicleShapeDrawingControl = new ShapeDrawingOverlay();
            VehicleShapeDrawingControl.DataContext = this;
            VehicleShapeDrawingControl.ShapeDrawingControl.DataContext = VehicleShapeDrawingViewModel;

            InitCommands();
        }

        /// <summary>
        /// Only the grid object view model is disposed. The handlers attached in the constructor
        /// stay in place.
        /// </summary>
        public void Dispose()
        {
            GridObjectVM?.Dispose();
        }

        /// <summary>
        /// Clearing the display first leaves only one calibration overlay on it. Other tab indexes,
        /// or a null grid object view model, leave the display unchanged.
        /// </summary>
        private void OnSelectedTabIndexChanged()
        {
            if (SelectedTabIndex == 0 && GridObjectVM != null)
            {
                Log.Info("OnSelectedTabIndexChanged", "PersonShapeDrawingControl");
                GridObjectVM.ClearOSDControls();
                GridObjectVM.AddControlToOSD(PersonShapeDrawingControl);
            }
            else if (SelectedTabIndex == 1 && GridObjectVM != null)
            {
                Log.Info("OnSelectedTabIndexChanged", "VehicleShapeDrawingControl");
                GridObjectVM.ClearOSDControls();
                GridObjectVM.AddControlToOSD(VehicleShapeDrawingControl);
            }
        }

        #region Vehicle Events

        /// <summary>
        /// A modification does not change the element count, so the delete-all command is not
        /// refreshed here.
        /// </summary>
        private void VehicleShapeDrawingViewModel_OnElementModified(object sender)
        {
            Modified?.Invoke(this, new System.EventArgs());
        }

        private void VehicleShapeDrawingViewModel_OnElementAdded(object sender)
        {
            Modified?.Invoke(this, new System.EventArgs());
            // need to recheck can execute
            DeleteAllVehiclesCommand.FireCanExecuteChanged();
        }

        private void VehicleShapeDrawingViewModel_OnElementDeleted(object sender)
        {
            Modified?.Invoke(this, new System.EventArgs());
            // need to recheck can execute
            DeleteAllVehiclesCommand.FireCanExecuteChanged();
        }

        #endregion

        #region Person Events

        private void PersonShapeDrawingViewModel_OnElementAdded(object sender)
        {
            Modified?.Invoke(this, new System.EventArgs());
            // need to recheck can execute
            DeleteAllPersonsCommand.FireCanExecuteChanged();
        }

        /// <summary>
        /// As with vehicles, a modification leaves delete-all availability unchanged.
        /// </summary>
        private void PersonShapeDrawingViewModel_OnElementModified(object sender)
        {
            Modified?.Invoke(this, new System.EventArgs());
        }

        private void PersonShapeDrawingViewModel_OnElementDeleted(object sender)
        {
            Modified?.Invoke(this, new System.EventArgs());
            // need to recheck can execute
            DeleteAllPersonsCommand.FireCanExecuteChanged();
        }

        #endregion

        /// <summary>
        /// The add commands come directly from the drawing view models, and AddTire uses the
        /// vehicle side's special-element command. Each delete-all command can run only while its
        /// side has at least one element to draw.
        /// </summary>
        private void InitCommands()
        {
            AddPersonCommand = PersonShapeDrawingViewModel.AddNewCalibrationElementCommand;
            DeletePersonCommand = new RelayCommand(param => PersonShapeDrawingViewModel.DeleteSelectedElement());
            DeleteAllPersonsCommand = new RelayCommand(param => PersonShapeDrawingViewModel.DeleteAllElements(),
                param => PersonShapeDrawingViewModel.ElementsToBeDrawn.Count > 0);
            PauseCommand = new RelayCommand(param => PauseVideo());

            AddVehicleCommand = VehicleShapeDrawingViewModel.AddNewCalibrationElementCommand;
            AddTireCommand = VehicleShapeDrawingViewModel.AddSpecialElementCommand;
            DeleteVehicleCommand = new RelayCommand(param => VehicleShapeDrawingViewModel.DeleteSelectedElement());
            DeleteAllVehiclesCommand = new RelayCommand(param => VehicleShapeDrawingViewModel.DeleteAllElements(),
                param => VehicleShapeDrawingViewModel.ElementsToBeDrawn.Count > 0);
        }

        public void ClearPersonCalibrationData()
        {
            PersonShapeDrawingViewModel.ClearElements();
        }

        public void ClearVehicleCalibrationData()
        {
            VehicleShapeDrawingViewModel.ClearElements();
        }

        /// <summary>
        /// Appends without clearing; call ClearAllCalibrationData first to replace the existing
        /// data. A null array is ignored. Example: [vehicle, person, null] adds one element to each
        /// side and skips the null, because the cast to the vehicle type yields null and the null
        /// check then fails.
        /// </summary>
        public void AddCalibrationData(CalibrationData[] data)
        {
            if (data != null)
            {
                foreach (var element in data)
                {
                    var vehicleData = element as VehicleCalibrationData;
                    if (vehicleData != null)
                    {
                        VehicleShapeDrawingViewModel.AddElement(element);
                        continue;
                    }
                    if (element != null)
                    {
                        PersonShapeDrawingViewModel.AddElement(element);
                    }
                }
            }
        }

        public void ClearAllCalibrationData()
        {
            ClearPersonCalibrationData();
            ClearVehicleCalibrationData();
        }

        /// <summary>
        /// Does nothing unless the grid object is a CameraGridObjectImpl. The label names the
        /// action the next click will take: pausing shows Play, and resuming shows the brake label.
        /// </summary>
        private void PauseVideo()
        {
            if (GridObjectVM != null && (GridObjectVM.GridObject as CameraGridObjectImpl) != null)
            {
                var archiveGridObject = GridObjectVM.GridObject as CameraGridObjectImpl;
                if (archiveGridObject.IsPlaying)
                {
                    PausePlayButtonText = Resource1.PatrolsControl_Play;
                    archiveGridObject.Pause();
                }
                else
                {
                    PausePlayButtonText = Resource1.ArchivePlayer_Brake;
                    archiveGridObject.Play();
                }
            }
        }
    }
}
