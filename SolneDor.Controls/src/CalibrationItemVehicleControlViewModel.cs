/*
 * Lays out a vehicle on a calibration canvas as a head marker plus up to MaximumTireCount tire
 * controls held in TiresBinding. Each added tire has its ElementModified event routed back into
 * this view model, and its remove callback is pointed at RemoveTireControl. Clicking a tire
 * selects it. The click lazily inserts a shared position-selection control and a white connector
 * line into the enclosing Canvas, then binds them to that tire's view model. Whenever a tire or
 * this vehicle changes, the selection control and the connector are repositioned. Clearing the
 * selection collapses both. Tires and the per-position view-model getters read each tire's chosen
 * position to report points and view models by wheel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using SolneDor.Base;

namespace SolneDor.Controls
{
    public class CalibrationItemVehicleControlViewModel : CalibrationItemControlViewModel
    {
        #region Dependency properties
        /// <summary>
        /// HeadSize and BorderWidth register no change callback. Only the two head position
        /// properties use OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty HeadSizeProperty =
            DependencyProperty.Register("HeadSize", typeof(double), typeof(CalibrationItemVehicleControlViewModel), new UIPropertyMetadata(20.0));

        public static readonly DependencyProperty HeadCanvasLeftProperty =
            DependencyProperty.Register("HeadCanvasLeft", typeof(double), typeof(CalibrationItemVehicleControlViewModel), new UIPropertyMetadata(25.5, OnPropertyChanged));

        public static readonly DependencyProperty HeadCanvasTopProperty =
            DependencyProperty.Register("HeadCanvasTop", typeof(double), typeof(CalibrationItemVehicleControlViewModel), new UIPropertyMetadata(0.0, OnPropertyChanged));

        public static readonly DependencyProperty BorderWidthProperty =
            DependencyProperty.Register("BorderWidth", typeof(double), typeof(CalibrationItemVehicleControlViewModel), new UIPropertyMetadata(2.0));

        public double HeadSize
        {
            get { return (double)GetValue(HeadSizeProperty); }
            set { SetValue(HeadSizeProperty, value); }
        }

        public double HeadCanvasLeft
        {
            get { return (double)GetValue(HeadCanvasLeftProperty); }
            set { SetValue(HeadCanvasLeftProperty, value); }
        }

        public double HeadCanvasTop
        {
            get { return (double)GetValue(HeadCanvasTopProperty); }
            set { SetValue(HeadCanvasTopProperty, value); }
        }
        #endregion

        #region Vehicle View Model vars
        public ObservableCollection<FrameworkElement> TiresBinding { get; protected set; }

        public double BorderWidth
        {
            get { return (double) GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public int MaximumTireCount { get; set; }

        /// <summary>
        /// Counts controls in TiresBinding, including any that have no tire view model.
        /// </summary>
        public int NumberOfTiresAdded { get { return TiresBinding.Count; } }

        /// <summary>
        /// Converts between the head's center and its stored top-left by adding or removing half of
        /// HeadSize plus BorderWidth. With the defaults HeadCanvasLeft 25.5, HeadSize 20 and
        /// BorderWidth 2, the center X is 25.5 + 10 + 2 = 37.5.
        /// </summary>
        public Point HeadCenterPoint
        {
            get
            {
                var xPosition = HeadCanvasLeft + HeadSize / 2 + BorderWidth;
                var yPosition = HeadCanvasTop + HeadSize / 2 + BorderWidth;
                return new Point(xPosition, yPosition);
            }
            set
            {
                HeadCanvasLeft = value.X - HeadSize / 2 - BorderWidth;
                HeadCanvasTop = value.Y - HeadSize / 2 - BorderWidth;
            }
        }

        /// <summary>
        /// Returns four tire centers indexed FrontLeft, FrontRight, RearRight, RearLeft; index 2 is
        /// rear right, not rear left. A slot that no tire has selected stays at (-1, -1). If two
        /// tires share a position, the later one in TiresBinding overwrites the earlier.
        /// </summary>
        public Point[] Tires
        {
            get
            {
                Point[] result = new Point[] {
                    new Point(-1, -1), // Front Left
                    new Point(-1, -1), // Front Right
                    new Point(-1, -1), // Rear Right
                    new Point(-1, -1) // Rear Left
                };
                foreach (var item in TiresBinding)
                {
                    var tireCalibrationItemControl = item as CalibrationItemTireControl;
                    var tireViewModel = tireCalibrationItemControl.DataContext as CalibrationItemTireControlViewModel;
                    if (tireViewModel != null)
                    {
                        var tirePoint = tireViewModel.TireCenterPoint;
                        if (tireViewModel.SelectedTireType.Item1 == VcaCarTire.FrontLeft)
                        {
                            result[0] = tirePoint;
                        }
                        else if (tireViewModel.SelectedTireType.Item1 == VcaCarTire.FrontRight)
                        {
                            result[1] = tirePoint;
                        }
                        else if (tireViewModel.SelectedTireType.Item1 == VcaCarTire.RearRight)
                        {
                            result[2] = tirePoint;
                        }
                        else if (tireViewModel.SelectedTireType.Item1 == VcaCarTire.RearLeft)
                        {
                            result[3] = tirePoint;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the first tire view model set to FrontLeft, or null when no tire has that
        /// position. The three getters below do the same for the other positions.
        /// </summary>
        public CalibrationItemTireControlViewModel TireViewModelFrontLeft
        {
            get {
                foreach (var item in TiresBinding)
                {
                    CalibrationItemTireControlViewModel tireViewModel = item.DataContext as CalibrationItemTireControlViewModel;
                    if (tireViewModel != null && tireViewModel.SelectedTireType.Item1 == VcaCarTire.FrontLeft)
                    {
                        return tireViewModel;
                    }
                }
                return null;
            }
        }

        public CalibrationItemTireControlViewModel TireViewModelFrontRight
        {
            get
            {
                foreach (var item in TiresBinding)
                {
                    CalibrationItemTireControlViewModel tireViewModel = item.DataContext as CalibrationItemTireControlViewModel;
                    if (tireViewModel != null && tireViewModel.SelectedTireType.Item1 == VcaCarTire.FrontRight)
                    {
                        return tireViewModel;
                    }
                }
                return null;
            }
        }

        public CalibrationItemTireControlViewModel TireViewModelRearLeft
        {
            get
            {
                foreach (var item in TiresBinding)
                {
                    CalibrationItemTireControlViewModel tireViewModel = item.DataContext as CalibrationItemTireControlViewModel;
                    if (tireViewModel != null && tireViewModel.SelectedTireType.Item1 == VcaCarTire.RearLeft)
                    {
                        return tireViewModel;
                    }
                }
                return null;
            }
        }

        public CalibrationItemTireControlViewModel TireViewModelRearRight
        {
            get
            {
                foreach (var item in TiresBinding)
                {
                    CalibrationItemTireControlViewModel tireViewModel = item.DataContext as CalibrationItemTireControlViewModel;
                    if (tireViewModel != null && tireViewModel.SelectedTireType.Item1 == VcaCarTire.RearRight)
                    {
                        return tireViewModel;
                    }
                }
                return null;
            }
        }

        public bool UseCenterPointForPositioning = true;

        private CalibrationItemTireControl _selectedElementProperty;
        /// <summary>
        /// Setting null collapses the selection box and connector before the field is cleared.
        /// Non-null values only store the control, and the click handler makes them visible.
        /// </summary>
        private CalibrationItemTireControl SelectedElement
        {
            get { return _selectedElementProperty; }
            set
            {
                if (value == null)
                {
                    HideTireTypeSelectionControls();
                }
                _selectedElementProperty = value;
            }
        }

        /// <summary>
        /// One selection control and one line are shared by all tires. They are rebound to
        /// whichever tire was last clicked.
        /// </summary>
        private CalibrationItemTireTypeSelectionControl _tireTypeSelectionControl = new CalibrationItemTireTypeSelectionControl();
        private Line _tireTypeSelectionConnection = new Line();
        #endregion

        /// <summary>
        /// The vehicle starts at 150 by 75 and accepts at most four tires.
        /// </summary>
        public CalibrationItemVehicleControlViewModel()
        {
            Width = 150;
            Height = 75;
            TiresBinding = new ObservableCollection<FrameworkElement>();
            MaximumTireCount = 4;
        }

        /// <summary>
        /// Once TiresBinding already holds MaximumTireCount controls, the call returns without
        /// adding or notifying. The tire's line is refreshed and its events are wired before it
        /// joins the collection. Controls whose DataContext is not a tire view model are still
        /// added, but they get no change or remove wiring.
        /// </summary>
        public void AddTireControl(CalibrationItemTireControl tire)
        {
            if (TiresBinding.Count < MaximumTireCount)
            {
                var tireViewModel = tire.DataContext as CalibrationItemTireControlViewModel;
                if (tireViewModel != null)
                {
                    tireViewModel.UpdateTireCalibrationLine();
                    tireViewModel.ElementModified += Tire_ElementModified;
                    tireViewModel.RemoveCallback = RemoveTireControl;
                }
                DragEnabledContainerCanvas.SetNeedsToHandleEvents(tire, true);
                tire.MouseLeftButtonDown += TireControl_MouseLeftButtonDown;

                TiresBinding.Add(tire);                
                FireElementModified();
            }
        }

        /// <summary>
        /// Forwards a tire change as a change of the whole vehicle, then moves the connector to
        /// follow the tire.
        /// </summary>
        private void Tire_ElementModified(object sender)
        {
            FireElementModified();
            UpdateTireTypeSelectionConnection();
        }

        /// <summary>
        /// Builds a control paired with a new view model, whose position defaults to FrontLeft.
        /// ElementModified therefore fires twice when the tire is accepted: once inside
        /// AddTireControl and once here.
        /// </summary>
        public void AddNewTireControl()
        {
            var tireControl = new CalibrationItemTireControl();
            var tireVM = new CalibrationItemTireControlViewModel();
            tireControl.DataContext = tireVM;
            AddTireControl(tireControl);
            FireElementModified();
        }

        /// <summary>
        /// Finds the control whose DataContext is the given view model. When none matches, nothing
        /// changes. Clearing SelectedElement afterwards hides the selection box and connector, even
        /// if another tire was the one selected.
        /// </summary>
        public void RemoveTireControl(CalibrationItemTireControlViewModel tireVM)
        {
            var tireControl = TiresBinding.Find(t => t.DataContext == tireVM) as CalibrationItemTireControl;
            if (tireControl != null)
            {
                tireControl.MouseLeftButtonDown -= TireControl_MouseLeftButtonDown;
                TiresBinding.Remove(tireControl);
                FireElementModified();
                SelectedElement = null;
            }
        }

        /// <summary>
        /// Walks from the clicked tire to its enclosing UserControl and then to that control's
        /// Canvas ancestor. The shared box and line are inserted there only the first time. Putting
        /// the line at index 0 makes it the earliest child, so without explicit z-order it draws
        /// beneath the other elements.
        /// </summary>
        private void TireControl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectedElement = sender as CalibrationItemTireControl;
            var ucParent = SelectedElement.GetVisualAncestor<System.Windows.Controls.UserControl>();
            if (ucParent != null)
            {
                var calibrationItemControl = ucParent.GetVisualAncestor<System.Windows.Controls.Canvas>();
                if (calibrationItemControl != null)
                {
                    var tireViewModel = SelectedElement?.DataContext as CalibrationItemTireControlViewModel;
                    if (tireViewModel != null)
                    {
                        if(!calibrationItemControl.Children.Contains(_tireTypeSelectionControl))
                        {
                            DragEnabledContainerCanvas.SetCanItemBeResized(_tireTypeSelectionControl, false);
                            DragEnabledContainerCanvas.SetCanItemBeDragged(_tireTypeSelectionControl, false);
                            calibrationItemControl.Children.Insert(1, _tireTypeSelectionControl);
                        }
                        if (!calibrationItemControl.Children.Contains(_tireTypeSelectionConnection))
                        {
                            DragEnabledContainerCanvas.SetCanItemBeResized(_tireTypeSelectionConnection, false);
                            DragEnabledContainerCanvas.SetCanItemBeDragged(_tireTypeSelectionConnection, false);
                            _tireTypeSelectionConnection.StrokeThickness = 2;
                            _tireTypeSelectionConnection.Stroke = new SolidColorBrush(Colors.White);
                            calibrationItemControl.Children.Insert(0, _tireTypeSelectionConnection);
                        }
                        _tireTypeSelectionControl.DataContext = tireViewModel;
                        _tireTypeSelectionControl.Visibility = Visibility.Visible;
                        _tireTypeSelectionConnection.Visibility = Visibility.Visible;                     
                        UpdateTireTypeControlPosition();
                        UpdateTireTypeSelectionConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Collapses rather than removes, so the next click only has to rebind and show the
        /// controls.
        /// </summary>
        private void HideTireTypeSelectionControls()
        {
            _tireTypeSelectionControl.Visibility = Visibility.Collapsed;
            _tireTypeSelectionConnection.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Places the selection box at the vehicle's left edge, 5 above its top, and falls back to
        /// a height of 20 before the first layout pass. If that spot is not below tireControlHeight
        /// + 5, the box goes 5 below the vehicle instead. With CanvasTop 100 and height 20, y is
        /// 75, which stays above because 75 &gt; 25. With CanvasTop 40, y is 15, so the box goes to
        /// 40 + 75 + 5 = 120.
        /// </summary>
        private void UpdateTireTypeControlPosition()
        {
            if (SelectedElement != null)
            {
                var tireViewModel = SelectedElement.DataContext as CalibrationItemTireControlViewModel;
                if (tireViewModel != null)
                {
                    var tireControlHeight = _tireTypeSelectionControl.ActualHeight != 0
                        ? _tireTypeSelectionControl.ActualHeight
                        : 20;
                    var xPosition = CanvasLeft;
                    var yPosition = CanvasTop - tireControlHeight - 5;
                    tireViewModel.TypeSelectionCanvasLeft = xPosition;
                    if (yPosition > tireControlHeight + 5)
                    {
                        tireViewModel.TypeSelectionCanvasTop = yPosition;
                    }
                    else
                    {
                        tireViewModel.TypeSelectionCanvasTop = CanvasTop + Height + 5;
                    }
                }
            }
        }

        /// <summary>
        /// Tire coordinates are relative to the vehicle, so the vehicle's offset is added. For
        /// example, vehicle left 100, tire left 30 and size 20 give 140. UpdateLayout forces a
        /// measure pass so that ActualWidth and ActualHeight reflect the bound tire before the box
        /// center is taken.
        /// </summary>
        private void UpdateTireTypeSelectionConnection()
        {
            if (SelectedElement != null)
            {
                var tireViewModel = SelectedElement.DataContext as CalibrationItemTireControlViewModel;
                if (tireViewModel != null)
                {
                    var tireXPosition = CanvasLeft + tireViewModel.CanvasLeft + tireViewModel.SizeOfTire / 2;
                    var tireYPosition = CanvasTop + tireViewModel.CanvasTop + tireViewModel.SizeOfTire / 2;
                    _tireTypeSelectionControl.UpdateLayout();
                    var tireTypeXPosition = tireViewModel.TypeSelectionCanvasLeft + _tireTypeSelectionControl.ActualWidth / 2;
                    var tireTypeYPosition = tireViewModel.TypeSelectionCanvasTop + _tireTypeSelectionControl.ActualHeight / 2;
                    _tireTypeSelectionConnection.X1 = tireTypeXPosition;
                    _tireTypeSelectionConnection.Y1 = tireTypeYPosition;
                    _tireTypeSelectionConnection.X2 = tireXPosition;
                    _tireTypeSelectionConnection.Y2 = tireYPosition;
                }
            }
        }

        public void DeselectTire()
        {
            SelectedElement = null;
        }

        /// <summary>
        /// After the base handling, any change to this vehicle moves the selection box and
        /// connector so they follow it.
        /// </summary>
        protected override void OnPropertyChanged()
        {
            base.OnPropertyChanged();
            UpdateTireTypeControlPosition();
            UpdateTireTypeSelectionConnection();
        }
    }
}
