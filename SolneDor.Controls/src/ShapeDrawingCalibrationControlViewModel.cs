/*
 * Keeps a set of person or vehicle calibration shapes on a drawing canvas, each stored in
 * ElementsToBeDrawn as a control paired with its calibration data in relative coordinates (0 to 1
 * of the canvas size). AddElement builds a control and view model for a data object, registers the
 * pair with the base class, and lays it out through UpdateFrameworkElement, which converts
 * relative data to canvas pixels. When the user drags or resizes a shape, ElementChangedHandler
 * calls UpdateRelativeData to divide the pixel values back by CurrentWidth and CurrentHeight.
 * SizeChanged then redraws every shape from that relative data. The mode passed to the constructor
 * decides which of the two kinds is built and read throughout.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.ImageResources;
namespace SolneDor.Controls
{
    /// <summary>
    /// Derives from AbstractShapeDrawingControlViewModel, which supplies ElementsToBeDrawn,
    /// CurrentWidth, CurrentHeight, IgnoreElementChanges and the methods that raise the added,
    /// deleted and modified events used here.
    /// </summary>
    public class ShapeDrawingCalibrationControlViewModel : AbstractShapeDrawingControlViewModel
    {
        /// <summary>
        /// Backing field for the shape last clicked; null when nothing is selected.
        /// </summary>
        private FrameworkElement _selectedElementProperty = null;
        private FrameworkElement SelectedElement
        {
            get { return _selectedElementProperty; }
            // The handler runs before the field is assigned, so UpdateAfterShapeSelectionChanged
            // still sees the old selection and deselects the tire on the shape being left.
            // Assigning the same element again does nothing extra.
            set
            {
                if (_selectedElementProperty != value)
                {
                    UpdateAfterShapeSelectionChanged();
                }
                _selectedElementProperty = value;
            }
        }
        public ICommand AddNewCalibrationElementCommand
        {
            get;
            protected set;
        }
        public ICommand AddSpecialElementCommand
        {
            get;
            protected set;
        }
        /// <summary>
        /// Fixed at construction; it selects person or vehicle handling in AddElement,
        /// UpdateFrameworkElement, UpdateRelativeData and the add command.
        /// </summary>
        public VcaCalibrationMode CalibrationMode { get; protected set; }
        public ShapeDrawingCalibrationControlViewModel(VcaCalibrationMode mode)
            : base()
        {
            // Both collections must exist before any element is added; ElementsToBeDrawn pairs
            // each control with its data object.
            ElementsToBeDrawn = new System.Collections.ObjectModel.ObservableCollection<Tuple<FrameworkElement, object>>();
            FrameworkElementsToBeDrawn = new System.Collections.ObjectModel.ObservableCollection<FrameworkElement>();
            CalibrationMode = mode;
            InitCommands();
        }
        void InitCommands()
        {
            // Both commands ignore their parameter.
            AddNewCalibrationElementCommand = new RelayCommand((param) => { AddNewCalibrationElementCommandHandler(); });
            AddSpecialElementCommand = new RelayCommand((param) => { AddSpecialElementCommandHandler(); });
        }
        /// <summary>
        /// Hooked to every control built in AddElement, so a left click on a shape makes it the
        /// selected element.
        /// </summary>
        private void Element_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectedElement = sender as System.Windows.FrameworkElement;
        }
        /// <summary>
        /// Change events that arrive while UpdateFrameworkElement is writing pixel values are
        /// dropped through IgnoreElementChanges, so layout from stored data is not written straight
        /// back as an edit.
        /// </summary>
        private void ElementChangedHandler(object sender)
        {
            if (IgnoreElementChanges == false)
            {
                // Data is refreshed before the event is raised, so listeners reading the
                // calibration lists see the new position.
                UpdateRelativeData(sender);
                RaiseElementModifiedEvent();
            }
        }
        /// <summary>
        /// Collects every stored data object that is a CalibrationData, in drawing order.
        /// VehicleCalibrationData is passed where CalibrationData is expected, so in vehicle mode
        /// the vehicle entries also land in this list.
        /// </summary>
        public List<CalibrationData> GetPersonCalibrationData()
        {
            // A new list is built on each call; adding to or removing from it does not change the
            // drawn elements, though the items are the stored data objects.
            List<CalibrationData> calibrationList = new List<CalibrationData>();
            foreach (var item in ElementsToBeDrawn)
            {
                CalibrationData calibration = item.Item2 as CalibrationData;
                if (calibration != null)
                {
                    calibrationList.Add(calibration);
                }
            }
            return calibrationList;
        }
        /// <summary>
        /// Collects only VehicleCalibrationData entries; in person mode the result is empty.
        /// </summary>
        public List<VehicleCalibrationData> GetVehicleCalibrationData()
        {
            List<VehicleCalibrationData> calibrationList = new List<VehicleCalibrationData>();
            foreach (var item in ElementsToBeDrawn)
            {
                VehicleCalibrationData calibration = item.Item2 as VehicleCalibrationData;
                if (calibration != null)
                {
                    calibrationList.Add(calibration);
                }
            }
            return calibrationList;
        }
        /// <summary>
        /// Does nothing for null data or data without a bounding box, and also when the data kind
        /// does not match CalibrationMode, for example plain CalibrationData in vehicle mode.
        /// </summary>
        public void AddElement(CalibrationData calibrationElement)
        {
            if (calibrationElement != null && calibrationElement.BoundingBox != null)
            {
                if (CalibrationMode == VcaCalibrationMode.VEHICLE
                    && calibrationElement is VehicleCalibrationData)
                {
                    VehicleCalibrationData vehicleCalibration = calibrationElement as VehicleCalibrationData;
                    if (vehicleCalibration != null)
                    {
                        // The vehicle view model subscribes to ElementChangedHandler, so dragging
                        // or resizing the box updates the relative data.
                        CalibrationItemVehicleControlViewModel viewModel = new CalibrationItemVehicleControlViewModel();
                        viewModel.ElementModified += new ElementModifiedEventHandler(ElementChangedHandler);
                        CalibrationItemTireControl newTire;
                        CalibrationItemTireControlViewModel IVMnewTire;
                        // One tire control is built for each of the four wheel positions whose
                        // point is not the (-1, -1) marker, each with its own view model wired to
                        // the same change handler.
                        if (IsNeutralPoint(vehicleCalibration.FrontLeft) == false)
                        {
                            newTire = new CalibrationItemTireControl();
                            IVMnewTire = new CalibrationItemTireControlViewModel();
                            IVMnewTire.SetTireType(VcaCarTire.CAR_TIRE_FRONT_LEFT);
                            IVMnewTire.ElementModified += new ElementModifiedEventHandler(ElementChangedHandler);
                            newTire.DataContext = IVMnewTire;
                            viewModel.AddTireControl(newTire);
                        }
                        if (IsNeutralPoint(vehicleCalibration.FrontRight) == false)
                        {
                            newTire = new CalibrationItemTireControl();
                            IVMnewTire = new CalibrationItemTireControlViewModel();
                            IVMnewTire.SetTireType(VcaCarTire.CAR_TIRE_FRONT_RIGHT);
                            IVMnewTire.ElementModified += new ElementModifiedEventHandler(ElementChangedHandler);
                            newTire.DataContext = IVMnewTire;
                            viewModel.AddTireControl(newTire);
                        }
                        if (IsNeutralPoint(vehicleCalibration.RearRight) == false)
                        {
                            newTire = new CalibrationItemTireControl();
                            IVMnewTire = new CalibrationItemTireControlViewModel();
                            IVMnewTire.SetTireType(VcaCarTire.CAR_TIRE_REAR_RIGHT);
                            IVMnewTire.ElementModified += new ElementModifiedEventHandler(ElementChangedHandler);
                            newTire.DataContext = IVMnewTire;
                            viewModel.AddTireControl(newTire);
                        }
                        if (IsNeutralPoint(vehicleCalibration.RearLeft) == false)
                        {
                            newTire = new CalibrationItemTireControl();
                            IVMnewTire = new CalibrationItemTireControlViewModel();
                            IVMnewTire.SetTireType(VcaCarTire.CAR_TIRE_REAR_LEFT);
                            IVMnewTire.ElementModified += new ElementModifiedEventHandler(ElementChangedHandler);
                            newTire.DataContext = IVMnewTire;
                            viewModel.AddTireControl(newTire);
                        }
                        CalibrationItemVehicleControl childControl = new CalibrationItemVehicleControl();
                        childControl.MouseLeftButtonDown += new MouseButtonEventHandler(Element_MouseLeftButtonDown);
                        childControl.DataContext = viewModel;
                        SolneDor.Controls.DragEnabledContainerCanvas.SetNeedsToHandleEvents(childControl, true);
                        // The DataContext set two lines above is read back here, so this check
                        // passes whenever that assignment holds a vehicle view model.
                        var childControlIVM = childControl.DataContext as CalibrationItemVehicleControlViewModel;
                        if (childControlIVM != null)
                        {
                            // A vehicle whose four tire points are all (-1, -1) still gets one
                            // tire control, so it always has a tire to edit.
                            if (childControlIVM.TiresBinding.Count == 0)
                            {
                                childControlIVM.AddNewTireControl();
                            }

                            RaiseElementAddedEvent();
                        }
                       
                        // The base overload stores the control and data pair; layout happens only
                        // afterwards, once the pair is registered.
                        AddElement(childControl, calibrationElement);
                        // Places the control at the data's pixel position; the early return keeps
                        // the person branch from running.
                        UpdateFrameworkElement(childControl, vehicleCalibration);
                        return;
                    }
                }
                else if (CalibrationMode == VcaCalibrationMode.PERSON
                    && calibrationElement != null)
                {
                    // Person controls get a single view model without child controls; head and
                    // foot points are set later by UpdateFrameworkElement.
                    CalibrationItemPersonControlViewModel viewModel = new CalibrationItemPersonControlViewModel();
                    viewModel.ElementModified += new ElementModifiedEventHandler(ElementChangedHandler);
                    CalibrationItemPersonControl childControl = new CalibrationItemPersonControl();
                    childControl.MouseLeftButtonDown += new MouseButtonEventHandler(Element_MouseLeftButtonDown);
                    childControl.DataContext = viewModel;
                    SolneDor.Controls.DragEnabledContainerCanvas.SetNeedsToHandleEvents(childControl, true);
                    AddElement(childControl, calibrationElement);
                    UpdateFrameworkElement(childControl, calibrationElement);
                }
            }
        }
        /// <summary>
        /// Adds one default shape in relative coordinates. When that first add leaves exactly one
        /// element, meaning the canvas was empty, two more shapes are added, each shifted 0.1 to
        /// the right, so the first press produces three shapes.
        /// </summary>
        private void AddNewCalibrationElementCommandHandler()
        {
            if (CalibrationMode == VcaCalibrationMode.PERSON)
            {
                // Default person: box from (0.1, 0.5) to (0.3, 0.9), with the head at the top
                // center (0.2, 0.5) and the foot at the bottom center (0.2, 0.9).
                CalibrationData calibrationData = new CalibrationData();
                calibrationData.BoundingBox = new Point[4];
                calibrationData.BoundingBox[0] = new Point(0.1, 0.5);
                calibrationData.BoundingBox[1] = new Point(0.3, 0.5);
                calibrationData.BoundingBox[2] = new Point(0.3, 0.9);
                calibrationData.BoundingBox[3] = new Point(0.1, 0.9);
                calibrationData.FootPoint = new Point(0.2, 0.9);
                calibrationData.HeadPoint = new Point(0.2, 0.5);
                AddElement(calibrationData);
                if (ElementsToBeDrawn.Count == 1)
                {
                    calibrationData = new CalibrationData();
                    calibrationData.BoundingBox = new Point[4];
                    calibrationData.BoundingBox[0] = new Point(0.2, 0.4);
                    calibrationData.BoundingBox[1] = new Point(0.4, 0.4);
                    calibrationData.BoundingBox[2] = new Point(0.4, 0.75);
                    calibrationData.BoundingBox[3] = new Point(0.2, 0.75);
                    calibrationData.FootPoint = new Point(0.3, 0.75);
                    calibrationData.HeadPoint = new Point(0.3, 0.4);
                    AddElement(calibrationData);

                    calibrationData = new CalibrationData();
                    calibrationData.BoundingBox = new Point[4];
                    calibrationData.BoundingBox[0] = new Point(0.3, 0.3);
                    calibrationData.BoundingBox[1] = new Point(0.5, 0.3);
                    calibrationData.BoundingBox[2] = new Point(0.5, 0.6);
                    calibrationData.BoundingBox[3] = new Point(0.3, 0.6);
                    calibrationData.FootPoint = new Point(0.4, 0.6);
                    calibrationData.HeadPoint = new Point(0.4, 0.3);
                    AddElement(calibrationData);
                }
            }
            else if (CalibrationMode == VcaCalibrationMode.VEHICLE)
            {
                // Default vehicle: box from (0.1, 0.1) to (0.5, 0.3), top center (0.3, 0.1) and
                // one front left tire near the lower left corner at (0.15, 0.25).
                VehicleCalibrationData calibrationData = new VehicleCalibrationData();
                calibrationData.BoundingBox = new Point[4];
                calibrationData.BoundingBox[0] = new Point(0.1, 0.1);
                calibrationData.BoundingBox[1] = new Point(0.5, 0.1);
                calibrationData.BoundingBox[2] = new Point(0.5, 0.3);
                calibrationData.BoundingBox[3] = new Point(0.1, 0.3);
                calibrationData.TopCenter = new Point(0.3, 0.1);
                VcaTire tire = new VcaTire(new Point(0.15, 0.25), VcaCarTire.CAR_TIRE_FRONT_LEFT);
                calibrationData.AddTire(tire);
                AddElement(calibrationData);
                if (ElementsToBeDrawn.Count == 1)
                {
                    calibrationData = new VehicleCalibrationData();
                    calibrationData.BoundingBox = new Point[4];
                    calibrationData.BoundingBox[0] = new Point(0.2, 0.2);
                    calibrationData.BoundingBox[1] = new Point(0.6, 0.2);
                    calibrationData.BoundingBox[2] = new Point(0.6, 0.4);
                    calibrationData.BoundingBox[3] = new Point(0.2, 0.4);
                    calibrationData.TopCenter = new Point(0.4, 0.2);
                    tire = new VcaTire(new Point(0.25, 0.35), VcaCarTire.CAR_TIRE_FRONT_LEFT);
                    calibrationData.AddTire(tire);
                    AddElement(calibrationData);

                    calibrationData = new VehicleCalibrationData();
                    calibrationData.BoundingBox = new Point[4];
                    calibrationData.BoundingBox[0] = new Point(0.3, 0.3);
                    calibrationData.BoundingBox[1] = new Point(0.7, 0.3);
                    calibrationData.BoundingBox[2] = new Point(0.7, 0.5);
                    calibrationData.BoundingBox[3] = new Point(0.3, 0.5);
                    calibrationData.TopCenter = new Point(0.5, 0.3);
                    tire = new VcaTire(new Point(0.35, 0.45), VcaCarTire.CAR_TIRE_FRONT_LEFT);
                    calibrationData.AddTire(tire);
                    AddElement(calibrationData);
                }
            }
        }
        /// <summary>
        /// Adds one tire to the selected vehicle through its view model; with no selection or a
        /// person selected nothing happens.
        /// </summary>
        private void AddSpecialElementCommandHandler()
        {
            if (SelectedElement is CalibrationItemVehicleControl)
            {
                var parent = SelectedElement.DataContext as CalibrationItemVehicleControlViewModel;
                if (parent != null)
                {
                    parent.AddNewTireControl();
                    RaiseElementAddedEvent();
                }
            }
        }
        /// <summary>
        /// Removes the selected control through the base DeleteElement, then clears the selection,
        /// which deselects the removed vehicle's tire through the setter.
        /// </summary>
        public void DeleteSelectedElement()
        {
            if (SelectedElement != null)
            {
                DeleteElement(SelectedElement);
                SelectedElement = null;
            }
        }
        /// <summary>
        /// Clears all pairs through the base class and raises one deleted event for the whole
        /// batch.
        /// </summary>
        public void DeleteAllElements()
        {
            ClearElements();
            RaiseElementDeletedEvent();
        }
        /// <summary>
        /// Converts relative data to pixels with GetAbsoluteData and writes the box and inner
        /// points to the control's view model. The box origin is corner 0, width is corner 1 X
        /// minus corner 0 X and height is corner 3 Y minus corner 0 Y, so corners are read in the
        /// order top left, top right, bottom right, bottom left. Inner points are stored relative
        /// to the box origin.
        /// </summary>
        private void UpdateFrameworkElement(FrameworkElement frameworkElement, CalibrationData calibrationData)
        {
            // Held true for the whole update so the view model changes it causes are not handled
            // as user edits; cleared again at the end.
            IgnoreElementChanges = true;
            if (calibrationData != null && calibrationData.BoundingBox != null)
            {
                if (CalibrationMode == VcaCalibrationMode.VEHICLE
                    && calibrationData is VehicleCalibrationData)
                {
                    VehicleCalibrationData vehicleCalibration = calibrationData as VehicleCalibrationData;
                    if (vehicleCalibration != null)
                    {
                        vehicleCalibration = VehicleCalibrationData.GetAbsoluteData(vehicleCalibration, CurrentWidth, CurrentHeight);
                        CalibrationItemVehicleControlViewModel viewModel = frameworkElement.DataContext as CalibrationItemVehicleControlViewModel;
                        viewModel.CanvasLeft = vehicleCalibration.BoundingBox[0].X;
                        viewModel.CanvasTop = vehicleCalibration.BoundingBox[0].Y;
                        double width = vehicleCalibration.BoundingBox[1].X - vehicleCalibration.BoundingBox[0].X;
                        double height = vehicleCalibration.BoundingBox[3].Y - vehicleCalibration.BoundingBox[0].Y;
                        viewModel.Width = width;
                        viewModel.Height = height;
                        // Example: with the box origin at (64, 48), a top center at (192, 48)
                        // becomes (128, 0) inside the control.
                        Vector vectorToOrigin = new Vector(vehicleCalibration.BoundingBox[0].X, vehicleCalibration.BoundingBox[0].Y);
                        viewModel.HeadCenterPoint = Point.Subtract(vehicleCalibration.TopCenter, vectorToOrigin);
                        // Tires at (-1, -1) have no control built for them in AddElement and are
                        // skipped here as well.
                        if (IsNeutralPoint(vehicleCalibration.FrontLeft) == false)
                        {
                            viewModel.TireViewModelFrontLeft.TireCenterPoint = Point.Subtract(vehicleCalibration.FrontLeft, vectorToOrigin);
                        }
                        if (IsNeutralPoint(vehicleCalibration.FrontRight) == false)
                        {
                            viewModel.TireViewModelFrontRight.TireCenterPoint = Point.Subtract(vehicleCalibration.FrontRight, vectorToOrigin);
                        }
                        if (IsNeutralPoint(vehicleCalibration.RearRight) == false)
                        {
                            viewModel.TireViewModelRearRight.TireCenterPoint = Point.Subtract(vehicleCalibration.RearRight, vectorToOrigin);
                        }
                        if (IsNeutralPoint(vehicleCalibration.RearLeft) == false)
                        {
                            viewModel.TireViewModelRearLeft.TireCenterPoint = Point.Subtract(vehicleCalibration.RearLeft, vectorToOrigin);
                        }
                    }
                }
                else if (CalibrationMode == VcaCalibrationMode.PERSON
                    && calibrationData != null)
                {
                    CalibrationData personCalibration = CalibrationData.GetAbsoluteData(calibrationData, CurrentWidth, CurrentHeight);
                    CalibrationItemPersonControlViewModel viewModel = frameworkElement.DataContext as CalibrationItemPersonControlViewModel;
                    viewModel.CanvasLeft = personCalibration.BoundingBox[0].X;
                    viewModel.CanvasTop = personCalibration.BoundingBox[0].Y;
                    double width = personCalibration.BoundingBox[1].X - personCalibration.BoundingBox[0].X;
                    double height = personCalibration.BoundingBox[3].Y - personCalibration.BoundingBox[0].Y;
                    viewModel.Width = width;
                    viewModel.Height = height;
                    Vector vectorToOrigin = new Vector(personCalibration.BoundingBox[0].X, personCalibration.BoundingBox[0].Y);
                    viewModel.FeetCenterPoint = Point.Subtract(personCalibration.FootPoint, vectorToOrigin);
                    viewModel.HeadCenterPoint = Point.Subtract(personCalibration.HeadPoint, vectorToOrigin);
                }
            }
            IgnoreElementChanges = false;
        }
        /// <summary>
        /// Inverse of UpdateFrameworkElement: turns the sender view model's pixel box and inner
        /// points back into relative values and writes them into the stored data object. Only a
        /// sender that is the DataContext of a stored control is found; for any other sender
        /// nothing changes.
        /// </summary>
        protected override void UpdateRelativeData(object sender)
        {
            var tuple = ElementsToBeDrawn.Find(a => a.Item1.DataContext == sender);
            if (tuple != null)
            {
                if (CalibrationMode == VcaCalibrationMode.PERSON)
                {
                    var viewModel = tuple.Item1.DataContext as CalibrationItemPersonControlViewModel;
                    var calibrationData = tuple.Item2 as CalibrationData;
                    // A new array replaces the old box, with corners in the order top left, top
                    // right, bottom right, bottom left.
                    calibrationData.BoundingBox = new Point[4];
                    calibrationData.BoundingBox[0] = new Point(viewModel.CanvasLeft / CurrentWidth, viewModel.CanvasTop / CurrentHeight);
                    calibrationData.BoundingBox[1] = new Point((viewModel.CanvasLeft + viewModel.Width) / CurrentWidth, viewModel.CanvasTop / CurrentHeight);
                    calibrationData.BoundingBox[2] = new Point((viewModel.CanvasLeft + viewModel.Width) / CurrentWidth, (viewModel.CanvasTop + viewModel.Height) / CurrentHeight);
                    calibrationData.BoundingBox[3] = new Point(viewModel.CanvasLeft / CurrentWidth, (viewModel.CanvasTop + viewModel.Height) / CurrentHeight);
                    // Inner points are relative to the control, so the control's canvas offset is
                    // added before dividing. Example at 640 by 480: CanvasLeft 64, CanvasTop 240,
                    // Width 128 and Height 192 give the box (0.1, 0.5) to (0.3, 0.9); a head point
                    // of (64, 0) becomes (128, 240) and then (0.2, 0.5).
                    Vector vectorToTranslate = new Vector(viewModel.CanvasLeft, viewModel.CanvasTop);

                    Point p1 = viewModel.HeadCenterPoint;
                    p1 = Point.Add(p1, vectorToTranslate);
                    p1.X = p1.X / CurrentWidth;
                    p1.Y = p1.Y / CurrentHeight;
                    calibrationData.HeadPoint = p1;
                    Point p2 = viewModel.FeetCenterPoint;
                    p2 = Point.Add(p2, vectorToTranslate);
                    p2.X = p2.X / CurrentWidth;
                    p2.Y = p2.Y / CurrentHeight;
                    calibrationData.FootPoint = p2;
                }
                else if(CalibrationMode == VcaCalibrationMode.VEHICLE)
                {
                    var viewModel = tuple.Item1.DataContext as CalibrationItemVehicleControlViewModel;
                    var calibrationData = tuple.Item2 as VehicleCalibrationData;
                    calibrationData.BoundingBox = new Point[4];
                    calibrationData.BoundingBox[0] = new Point(viewModel.CanvasLeft / CurrentWidth, viewModel.CanvasTop / CurrentHeight);
                    calibrationData.BoundingBox[1] = new Point((viewModel.CanvasLeft + viewModel.Width) / CurrentWidth, viewModel.CanvasTop / CurrentHeight);
                    calibrationData.BoundingBox[2] = new Point((viewModel.CanvasLeft + viewModel.Width) / CurrentWidth, (viewModel.CanvasTop + viewModel.Height) / CurrentHeight);
                    calibrationData.BoundingBox[3] = new Point(viewModel.CanvasLeft / CurrentWidth, (viewModel.CanvasTop + viewModel.Height) / CurrentHeight);
                    Vector vectorToTranslate = new Vector(viewModel.CanvasLeft, viewModel.CanvasTop);

                    Point p1 = viewModel.HeadCenterPoint;
                    p1 = Point.Add(p1, vectorToTranslate);
                    p1.X = p1.X / CurrentWidth;
                    p1.Y = p1.Y / CurrentHeight;
                    calibrationData.TopCenter = p1;
                
                    // The tire list is rebuilt from scratch out of the view model's four slots, so
                    // tires removed in the view disappear from the data.
                    calibrationData.Tires.Clear();
                    Point[] tmpTires = viewModel.Tires;
                    // Slot index fixes the wheel: 0 front left, 1 front right, 2 rear right, 3
                    // rear left. A slot with either coordinate at -1 is treated as absent and
                    // skipped.
                    for (uint i = 0; i < 4; i++)
                    {
                        if (tmpTires[i].X != -1 && tmpTires[i].Y != -1)
                        {
                            tmpTires[i] = Point.Add(tmpTires[i], vectorToTranslate);
                            tmpTires[i].X = tmpTires[i].X / CurrentWidth;
                            tmpTires[i].Y = tmpTires[i].Y / CurrentHeight;
                            if (i == 0)
                            {
                                calibrationData.Tires.Add(new VcaTire(tmpTires[i], VcaCarTire.CAR_TIRE_FRONT_LEFT));
                            }
                            else if (i == 1)
                            {
                                calibrationData.Tires.Add(new VcaTire(tmpTires[i], VcaCarTire.CAR_TIRE_FRONT_RIGHT));
                            }
                            else if (i == 2)
                            {
                                calibrationData.Tires.Add(new VcaTire(tmpTires[i], VcaCarTire.CAR_TIRE_REAR_RIGHT));
                            }
                            else if (i == 3)
                            {
                                calibrationData.Tires.Add(new VcaTire(tmpTires[i], VcaCarTire.CAR_TIRE_REAR_LEFT));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Redraws each control from its stored relative data at the new CurrentWidth and
        /// CurrentHeight, so shapes keep their proportional place when the canvas is resized.
        /// </summary>
        protected override void SizeChanged()
        {
            foreach (var singleElement in ElementsToBeDrawn)
            {
                UpdateFrameworkElement(singleElement.Item1, singleElement.Item2 as CalibrationData);
            }
        }
        /// <summary>
        /// The base class's delete command acts on this class's selection.
        /// </summary>
        protected override void DeleteSelectedShapeCommandHandler()
        {
            DeleteSelectedElement();
        }
        /// <summary>
        /// (-1, -1) marks a tire position with no tire; only an exact match on both coordinates
        /// counts.
        /// </summary>
        public static bool IsNeutralPoint(Point p)
        {
            Point neutralPoint = new Point(-1, -1);
            if (p.X == neutralPoint.X && p.Y == neutralPoint.Y)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called from the SelectedElement setter before the new value is stored, so it deselects
        /// the tire on the previously selected vehicle; person selections need nothing.
        /// </summary>
        private void UpdateAfterShapeSelectionChanged()
        {
            if (SelectedElement is CalibrationItemVehicleControl)
            {
                ((SelectedElement.DataContext as CalibrationItemVehicleControlViewModel)).DeselectTire();
            }
        }
    }
}
