/*
 * Turns mouse, wheel, touch and pinch input on a camera grid tile into calls on its
 * CameraGridObjectViewModel, and two mode flags choose the path the input takes.
 * OnDataContextChanged subscribes to the view model's zoom-mode event, and OnDigitalZoomSwitched
 * turns on either virtual PTZ mode (when the grid object has VirtualPTZ) or digital zoom mode,
 * never both. In virtual PTZ mode, input goes to the grid object in video pixel coordinates from
 * GetPointInVideoImage. In digital zoom mode, wheel and pinch zoom, and middle-button or touch
 * drags pan from a saved start state. Otherwise, continuous PTZ handling gets the input, while
 * touch IDs, a pinch flag and a 250 ms timer track fingers and double taps across events.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Media;
namespace SolneDor.Controls
{
    /// <summary>
    ///     Interaktionslogik für CameraGridObjectView.xaml
    /// </summary>
    public partial class CameraGridObjectView : IDisposable
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(CameraGridObjectView));

        #region Member

        /// <summary>
        /// When true, releasing the left or right button gives this view keyboard focus before the
        /// select or deselect command runs.
        /// </summary>
        public bool SetFocusOnClick = true;
        private bool _disposed;
        /// <summary>
        /// Only OnDigitalZoomSwitched sets _digitalZoomEnabled and _virtualPtZmode, and it always
        /// clears one of them, so at most one is true.
        /// </summary>
        private bool _digitalZoomEnabled;
        private bool _virtualPtZmode;
        /// <summary>
        /// _origin, _start and _startRect are saved together on a middle-button press or touch down
        /// in digital zoom mode. The move handlers add the pointer's offset from _start to _origin,
        /// for example origin X 40, start X 100, pointer X 130 gives 70, and pass that point with
        /// _startRect to PanToPoint.
        /// </summary>
        private Point _origin;
        private Point _start;
        private Rect _startRect;
        /// <summary>
        /// Position relative to RenderView, saved when a manipulation starts: one finger's
        /// position, or the midpoint of the first two, used as the zoom center while pinching.
        /// </summary>
        private Point _touchStart;

        /// <summary>
        /// touchDeviceID of the latest touchdevice that went down on the object
        /// </summary>
        private int _touchDeviceID = -1;
        /// <summary>
        /// touchDeviceID of the pre latest touchdevice that went down on the object
        /// </summary>
        private int _previousTouchDeviceID = -1;

        /// <summary>
        /// if there are more than one finger detected at the same time on the object,
        /// then this flag is set to true
        /// </summary>
        private bool _twoFingersOnScreen;
        /// <summary>
        /// _zoomTouch is set by the first multi-finger manipulation delta and cleared on
        /// ManipulationCompleted, and touch down and move return early while it is set. _doubleTap
        /// stays true for one timer interval after a first tap.
        /// </summary>
        private bool _zoomTouch, _doubleTap;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, and here the handler only
        /// clears _doubleTap.
        /// </summary>
        private Timer _doubleTapTimer = new Timer();

        #endregion

        #region Constructor Destructor

        public CameraGridObjectView()
        {
            this.InitializeComponent();
            // Following DataContext changes keeps the zoom-mode subscription and the mode flags
            // tied to whichever view model is current.
            this.DataContextChanged += OnDataContextChanged;
            _doubleTapTimer.Elapsed += DoubleTapTimerElapsed;
            // One-shot, 250 ms window: a second preview touch down before it elapses counts as a
            // double tap.
            _doubleTapTimer.AutoReset = false;
            _doubleTapTimer.Interval = 250;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// _disposed makes repeat calls do nothing, and managed cleanup runs only when disposing is
        /// true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // After these unsubscriptions, DataContext changes and zoom-mode switches no
                // longer reach this view.
                this.DataContextChanged -= this.OnDataContextChanged;
                if (this.DataContext != null)
                {
                    CameraGridObjectViewModel vm = this.DataContext as CameraGridObjectViewModel;
                    if (vm != null)
                    {
                        vm.DigitalZoomModeSwitchedEvent -= this.OnDigitalZoomSwitched;
                    }
                }

                if (_doubleTapTimer != null)
                {
                    _doubleTapTimer.Stop();
                    _doubleTapTimer.Elapsed -= this.DoubleTapTimerElapsed;
                }

                if (this.BackgroundImageWaiting != null)
                {
                    this.BackgroundImageWaiting.Dispose();
                }
            }

            _disposed = true;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Moves the zoom-mode subscription from the old view model to the new one and applies the
        /// new one's current state at once, so the flags match without waiting for an event. Either
        /// digital or optical zoom being on counts as switched on. A DataContext that is not a
        /// CameraGridObjectViewModel leaves the flags as they were.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CameraGridObjectViewModel oldViewModel = e.OldValue as CameraGridObjectViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.DigitalZoomModeSwitchedEvent -= this.OnDigitalZoomSwitched;
            }

            CameraGridObjectViewModel newViewModel = e.NewValue as CameraGridObjectViewModel;
            if (newViewModel != null)
            {
                newViewModel.DigitalZoomModeSwitchedEvent += this.OnDigitalZoomSwitched;
                if (newViewModel.IsDigitalZoomEnabled || newViewModel.IsOpticalZoomEnabled)
                {
                    this.OnDigitalZoomSwitched(true);
                }
                else
                {
                    this.OnDigitalZoomSwitched(false);
                }
            }

        }

        /// <summary>
        /// Left release selects this tile by running SelectObjectCommand with the view itself as
        /// the parameter.
        /// </summary>
        protected void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.SetFocusOnClick)
            {
                this.Focus();
            }

            CameraGridObjectViewModel vm = this.DataContext as CameraGridObjectViewModel;
            if (vm != null)
            {
                vm.SelectObjectCommand.Execute(this);
            }
        }

        /// <summary>
        /// Right release runs DeselectObjectCommand with this view as the parameter.
        /// </summary>
        protected void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.SetFocusOnClick)
            {
                this.Focus();
            }

            CameraGridObjectViewModel vm = this.DataContext as CameraGridObjectViewModel;
            if (vm != null)
            {
                vm.DeselectObjectCommand.Execute(this);
            }
        }

        /// <summary>
        /// A grid object with VirtualPTZ sends the switch state to virtual PTZ mode, and anything
        /// else, including a null grid object, sends it to digital zoom. A null or foreign
        /// DataContext leaves both flags unchanged.
        /// </summary>
        private void OnDigitalZoomSwitched(bool switchState)
        {
            if (this.DataContext == null)
            {
                return;
            }

            CameraGridObjectViewModel vm = this.DataContext as CameraGridObjectViewModel;
            if (vm != null)
            {
                if( vm.CameraGridObject != null && vm.CameraGridObject.VirtualPTZ )
                {
                    _virtualPtZmode = switchState;
                    _digitalZoomEnabled = false;
                }
                else
                {
                    _virtualPtZmode = false;
                    _digitalZoomEnabled = switchState;
                }
            }
        }

        /// <summary>
        /// Checks virtual PTZ first, then digital zoom, then continuous PTZ, and leaves Handled
        /// false on every path so the wheel event keeps bubbling.
        /// </summary>
        private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var vm = this.DataContext as CameraGridObjectViewModel;
            if (this.DataContext == null || vm == null)
            {
                e.Handled = false;
                return;
            }

            if( _virtualPtZmode )
            {
                if (vm.CameraGridObject != null)
                {
                    // Clears the current preset before moving the virtual view, then raises the
                    // layer's DigitalPTZPositionChanged.
                    vm.ClearCurrentPreset();
                    vm.CameraGridObject.MouseWheel(e.Delta);
                    vm.SurroundingGridLayer?.DigitalPTZPositionChanged?.Invoke();
                }

                e.Handled = false;
                return;
            }

            if (_digitalZoomEnabled)
            {
                var cameraGridObject = vm.CameraGridObject;
                // In digital zoom mode the wheel acts only on a selected tile.
                if (cameraGridObject != null && cameraGridObject.IsSelected)
                {
                    if (vm.IsDigitalZoomEnabled)
                    {
                        Point mousePosition = e.MouseDevice.GetPosition(vm.RenderView);
                        // The step is fixed whatever the size of Delta: any positive Delta zooms
                        // by 1.1, and zero or negative by 0.9. For example, Delta 120 gives 1.1
                        // and Delta -240 gives 0.9.
                        double scale = 1;
                        if (e.Delta > 0)
                        {
                            scale = 1.1;
                        }
                        else
                        {
                            scale = 0.9;
                        }

                        vm.ZoomToPoint(mousePosition, scale);
                        vm.SurroundingGridLayer?.DigitalPTZPositionChanged?.Invoke();
                    }
                    else if (vm.IsPTZContinousModeActivated || vm.IsOpticalZoomEnabled)
                    {
                        // With digital zoom off but continuous PTZ or optical zoom on, the raw
                        // Delta and the pointer relative to TransformBorder go to the view model.
                        vm.MouseWheel((object)sender, e.Delta, e.MouseDevice.GetPosition(this.TransformBorder));
                    }
                }

                e.Handled = false;
                return;
            }

            // With neither mode flag set, only continuous PTZ uses the wheel.
            if (vm.IsPTZContinousModeActivated)
            {
                vm.MouseWheel((object)sender, e.Delta, e.MouseDevice.GetPosition(this.TransformBorder));
            }

            e.Handled = false;
        }

        /// <summary>
        /// With a null DataContext nothing happens, and Handled is not touched.
        /// </summary>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
			if (this.DataContext != null)
            {
                var vm = this.DataContext as CameraGridObjectViewModel;
                if (vm == null || vm.CameraGridObject == null)
                {
                    Log.Info("UserControl_MouseDown", "DataContext == null, vm.ICameraGridObject == null");
                    e.Handled = false;
                    return;
                }

                // Passes whether the left button is down and the point in video pixels, and marks
                // the event handled.
                if (_virtualPtZmode)
                {
                    Point mousePosition = GetPointInVideoImage(e);
                    vm.CameraGridObject.MouseDown(e.LeftButton == MouseButtonState.Pressed, mousePosition);
                    e.Handled = true;
                    return;    
                }

				if (_digitalZoomEnabled)
                {
                    // A middle press starts a pan by saving what MouseMove needs: the pointer
                    // relative to TransformBorder, the render transform offsets of
                    // MediaElementContainer, and the absolute zoom rectangle.
                    if (e.MiddleButton == MouseButtonState.Pressed)
                    {
                        this._start = e.GetPosition(this.TransformBorder);
                        _origin.X = vm.RenderView.MediaElementContainer.RenderTransform.Value.OffsetX;
                        _origin.Y = vm.RenderView.MediaElementContainer.RenderTransform.Value.OffsetY;
                        _startRect = vm.RenderWindowViewModel.GetAbsoluteZoomRect();
                        e.Handled = false;
                        return;
                    }
                    // In digital zoom mode a left press is consumed here, so the continuous PTZ
                    // start below is not reached.
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        e.Handled = true;
                        return;
                    }
                }
                // Continuous PTZ starts only on a selected tile with a RenderView, using the
                // pointer relative to RenderView and that view's actual size.
                if (vm.CameraGridObject.IsSelected)
                {
                    if (vm.RenderView != null)
                    {
                        if (vm.IsPTZContinousModeActivated)
                        {
                            bool leftMousePressed = false;
                            if (e != null) leftMousePressed = (e.LeftButton == MouseButtonState.Pressed);
                            if(e != null)
                                vm.UserControl_MouseDown(sender, leftMousePressed, e.MouseDevice.GetPosition(vm.RenderView), 
                                    vm.RenderView.ActualWidth,
                                    vm.RenderView.ActualHeight);
                        }
                    }
                }
                e.Handled = false;
            }
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
			if (this.DataContext == null)
            {
                e.Handled = false;
                return;
            }
            var vm = this.DataContext as CameraGridObjectViewModel;
            if (vm == null )
            {
                e.Handled = false;
                return;
            }
			
            if (_virtualPtZmode)
            {
                // With no grid object, virtual PTZ mode skips the other branches and only leaves
                // the event unhandled.
                if (vm.CameraGridObject != null)
                {
                    Point mousePosition = GetPointInVideoImage(e);

                    // Each move with the left button held clears the preset and notifies the
                    // layer, not only the first one.
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        vm.ClearCurrentPreset();
                        vm.SurroundingGridLayer?.DigitalPTZPositionChanged?.Invoke();
                    }

                    // Every move is passed on, with or without the button, so the grid object can
                    // tell dragging from hovering.
                    vm.CameraGridObject.MouseMove(e.LeftButton == MouseButtonState.Pressed, mousePosition);
                    e.Handled = true;
                    return;
                }
            }
            else if (e.LeftButton == MouseButtonState.Pressed && vm.IsPTZContinousModeActivated)
            {
                // A left-button drag steers continuous PTZ using the pointer position relative to
                // RenderView and that view's size.
                vm.SetContinuousPTZ(e.MouseDevice.GetPosition(vm.RenderView), vm.RenderView.ActualWidth, vm.RenderView.ActualHeight);
            }
            else if (_digitalZoomEnabled && e.MouseDevice.MiddleButton == MouseButtonState.Pressed)
            {
                var mousePos = e.MouseDevice.GetPosition(this.TransformBorder);

                // Uses the pan arithmetic from the start state saved at the middle-button press.
                var newPosX = _origin.X + (mousePos.X - this._start.X);
                var newPosY = _origin.Y + (mousePos.Y - this._start.Y);

                vm.PanToPoint(new Point(newPosX, newPosY), this._startRect);

            }
            e.Handled = false;
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as CameraGridObjectViewModel;
            if (vm != null)
            {
                // The view model hears about every release before virtual PTZ gets the release
                // point.
                vm.UserControl_MouseUp(sender);
            }
            if( _virtualPtZmode )
            {
                if (vm != null && vm.CameraGridObject != null)
                {
                    Point mousePosition = GetPointInVideoImage(e);
                    vm.CameraGridObject.MouseUp(mousePosition);
                }
            }
                  
            e.Handled = false;
        }

        /// <summary>
        /// Maps a mouse or touch position over RenderFacadeWindow into video pixels. It subtracts
        /// half the unused width and height around the displayed image, then divides by displayed
        /// size over video size. Example: ActualWidth 800, VideoImageWidth 640 and VideoWidth 1280
        /// give an xOffset of 80, so pointer X 400 becomes 320 and then 320 / 0.5 = 640. Without a
        /// view model the raw position is returned, and other event types start from (0,0).
        /// </summary>
        private Point GetPointInVideoImage(InputEventArgs e)
        {
            var pointInVidWin = new Point();
            var vm = this.DataContext as CameraGridObjectViewModel;

            if (e is MouseEventArgs)
            {
                pointInVidWin = (e as MouseEventArgs).GetPosition(RenderFacadeWindow);
            }
            if(e is TouchEventArgs)
            {
                pointInVidWin = (e as TouchEventArgs).GetTouchPoint(RenderFacadeWindow).Position;
            }


            double xOffset = 0;
            double yOffset = 0;

            if (vm != null)
            {
                xOffset = (this.ActualWidth - vm.VideoImageWidth)/2;
                yOffset = (this.ActualHeight - vm.VideoImageHeight)/2;
            }

            pointInVidWin.X = pointInVidWin.X - xOffset;
            pointInVidWin.Y = pointInVidWin.Y - yOffset;
            
            if (vm != null)
            {
                double xFactorResize = (double)vm.VideoImageWidth/vm.VideoWidth;
                double yFactorResize = (double)vm.VideoImageHeight/vm.VideoHeight;
                pointInVidWin.X = pointInVidWin.X/xFactorResize;
                pointInVidWin.Y = pointInVidWin.Y/yFactorResize;
            }
            return pointInVidWin;
        }
 

        #region Touch/Mouse Handler
        /// <summary>
        /// Leaving the control counts as a button release for the view model, but Handled is set
        /// only when a view model is present.
        /// </summary>
        private void TheCameraGridObjectViewMouseLeave(object sender, MouseEventArgs e)
        {
            var vm = this.DataContext as CameraGridObjectViewModel;
            if (vm != null)
            {
                vm.UserControl_MouseUp(sender);
                e.Handled = false;
            }
        }

        /// <summary>
        /// Does nothing during a pinch, and ignores any finger other than the one PreviewTouchDown
        /// stored in _touchDeviceID.
        /// </summary>
        private void TheCameraGridObjectViewTouchDown(object sender, TouchEventArgs e)
        {
            if (_zoomTouch) { return; }
            //if two fingers are pressing on the screen at the same time, the right touchobject should be registered.
            if (_touchDeviceID != e.TouchDevice.Id) { return; }

            var vm = this.DataContext as CameraGridObjectViewModel;
            if (this.DataContext == null || vm == null || vm.CameraGridObject == null )
            {
                e.Handled = false;
                return;
            }

            // Virtual PTZ takes the touch down without passing anything on, and positions start
            // arriving with TouchMove.
            if( _virtualPtZmode )
            {
                e.Handled = true;
                return;
            }

			// Saves the same pan start state as a middle-button press, so TouchMove can pan.
			if (_digitalZoomEnabled)
            {
                _start = e.TouchDevice.GetTouchPoint(this.TransformBorder).Position;
                _origin.X = vm.RenderView.MediaElementContainer.RenderTransform.Value.OffsetX;
                _origin.Y = vm.RenderView.MediaElementContainer.RenderTransform.Value.OffsetY;
                _startRect = vm.RenderWindowViewModel.GetAbsoluteZoomRect();
                e.Handled = false;
            }
            if (vm.CameraGridObject.IsSelected)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = false;
            }
        }

        private void TheCameraGridObjectViewTouchMove(object sender, TouchEventArgs e)
        {
            if (_zoomTouch) { return; }
            // if twoFingersOnScreen == true, then continuous BE PTZ has to be stopped,
            if (_twoFingersOnScreen == true) { return; }
            var vm = this.DataContext as CameraGridObjectViewModel;
            if (this.DataContext == null ||  vm == null )
            {
                return;
            }

            if( _virtualPtZmode )
            {
                if (vm.CameraGridObject != null)
                {
                    Point mousePosition = GetPointInVideoImage(e);
                    // A touch move is always reported as a pressed drag.
                    vm.CameraGridObject.MouseMove(true, mousePosition);
                }
                e.Handled = true;
                return;
            }
            
            // Continuous PTZ consumes the move, so the digital zoom pan below runs only when
            // continuous PTZ is off.
            if (vm.IsPTZContinousModeActivated)
            {
                vm.SetContinuousPTZ(e.TouchDevice.GetTouchPoint(vm.RenderView).Position, vm.RenderView.ActualWidth, vm.RenderView.ActualHeight);
                e.Handled = true;
                return;
            }

            if (_digitalZoomEnabled)
            {
                var touchPos = e.TouchDevice.GetTouchPoint(this.TransformBorder).Position;

                // Uses the same pan arithmetic as the middle-button drag, with the touch point in
                // place of the pointer.
                var newPosX = _origin.X + (touchPos.X - this._start.X);
                var newPosY = _origin.Y + (touchPos.Y - this._start.Y);

                vm.PanToPoint(new Point(newPosX, newPosY), this._startRect);

            }
            e.Handled = false;
        }

        /// <summary>
        /// Saves _touchStart relative to RenderView: one finger's position, or the midpoint of the
        /// first two, for example (100,200) and (300,400) give (200,300). Fingers after the second
        /// are ignored. With zero manipulators, or several without a view model, the result is
        /// (0,0).
        /// </summary>
        private void TheCameraGridObjectViewManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            var vm = this.DataContext as CameraGridObjectViewModel;
            var manipulators = e.Manipulators.ToList();
            Point firstTouch = new Point();
            Point secondTouch = new Point();

            if (manipulators.Count == 1)
            {
                if (vm != null) _touchStart = manipulators[0].GetPosition(vm.RenderView);
                return;
            }

            if (manipulators.Count > 1 && vm != null) {
                firstTouch = manipulators[0].GetPosition(vm.RenderView);
                secondTouch = manipulators[1].GetPosition(vm.RenderView);
            }

            _touchStart.X = (firstTouch.X + secondTouch.X) / 2;
            _touchStart.Y = (firstTouch.Y + secondTouch.Y) / 2;
        }

        /// <summary>
        /// Single-finger deltas are ignored, so drags go through the touch handlers. The first
        /// multi-finger delta sets _zoomTouch, even without a view model.
        /// </summary>
        private void TheCameraGridObjectViewManipulationDelta(object sender, ManipulationDeltaEventArgs e)
		{
		    var manipulators = e.Manipulators.ToList();
		    if (manipulators.Count == 1)
		    {
		        return;
		    }

			_zoomTouch = true;

            var vm = this.DataContext as CameraGridObjectViewModel;
            if (this.DataContext == null || vm == null || vm.CameraGridObject == null)
            {
                e.Handled = false;
                return;
            }

            if( _virtualPtZmode )
            {
                if (vm.CameraGridObject != null)
                {
                    // Scale.X is a per-event ratio, so only its direction is used: spreading sends
                    // one wheel notch in, pinching one notch out, and exactly 1 sends nothing.
                    if (e.DeltaManipulation.Scale.X != 1)
                    {
                        vm.CameraGridObject.MouseWheel(e.DeltaManipulation.Scale.X > 1 ? Mouse.MouseWheelDeltaForOneLine : -Mouse.MouseWheelDeltaForOneLine);
                    }
                }
                e.Handled = true;
                return;
            }
            
			if (_digitalZoomEnabled)
            {
                if (vm.CameraGridObject.IsSelected)
                {
                    if (vm.IsDigitalZoomEnabled)
                    {
                        // Uses the event's Scale.X as the zoom factor around _touchStart, so 1.05
                        // enlarges by 5% for that event. This happens only when the source is a
                        // FrameworkElement.
                        if (e.Source is FrameworkElement)
                        {
                            var delta = e.DeltaManipulation;
                            vm.ZoomToPoint(_touchStart, delta.Scale.X);
                            e.Handled = true;
                            return;
                        }
                        e.Handled = false;
                        return;
                    }
                    else if (vm.IsPTZContinousModeActivated)
                    {
                        // Reduces the pinch to a direction of +1 or -1, sends nothing when Scale.X
                        // is exactly 1, and uses _touchStart as the position.
                        double scale = 0;
                        if (e.DeltaManipulation.Scale.X > 1)
                        {
                            scale = 1;
                        }
                        else
                        {
                            scale = -1;
                        }
                        if (e.DeltaManipulation.Scale.X != 1)
                        {
                            vm.MouseWheel(sender, scale, _touchStart);
                        }
                        e.Handled = true;
                        return;
                    }
                }

                e.Handled = false;
                return;
            }


            // Outside both modes, a pinch drives continuous PTZ with the same ±1 reduction.
            if (vm.IsPTZContinousModeActivated)
            {
                double scale = 0;
                if (e.DeltaManipulation.Scale.X > 1)
                {
                    scale = 1;
                }
                else
                {
                    scale = -1;
                }
                if (e.DeltaManipulation.Scale.X != 1)
                {
                    vm.MouseWheel(sender, scale, _touchStart);
                }
            }
			e.Handled = false;
		}

        private void TheCameraGridObjectViewTouchUp(object sender, TouchEventArgs e)
        {
            var vm = this.DataContext as CameraGridObjectViewModel;
            if (vm == null) {
                return;
            }
            // Every lift notifies the view model before any touch IDs are cleared.
            vm.UserControl_MouseUp(sender);

            // Frees whichever slot this finger held, and the two-finger flag clears once either
            // slot is free. Example: with fingers 5 and 7 stored, lifting 7 frees the second slot
            // and 5 stays primary. Lifting 5 instead frees the primary slot, and the next new
            // finger claims it.
            if (_touchDeviceID == e.TouchDevice.Id)
                _touchDeviceID = -1;
            if (_previousTouchDeviceID == e.TouchDevice.Id)
                _previousTouchDeviceID = -1;
            if(_previousTouchDeviceID == -1 || _touchDeviceID == -1)
            {
                _twoFingersOnScreen = false;
            }

            if (_virtualPtZmode)
            {
                if (vm.CameraGridObject != null)
                {
                    var mousePosition = GetPointInVideoImage(e);
                    vm.CameraGridObject.MouseUp(mousePosition);
                    e.Handled = true;
                    return;
                }
            }
            
            e.Handled = false;
        }

		private void TheCameraGridObjectViewManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
		{
			// Ends the pinch, so touch down and move handling works again.
			_zoomTouch = false;
		}

        /// <summary>
        /// Runs before TouchDown. The first finger claims _touchDeviceID. A different finger claims
        /// the second slot while it is free, sets the two-finger flag and stops continuous PTZ.
        /// Later fingers claim no slot.
        /// </summary>
        private void TheCameraGridObjectViewPreviewTouchDown(object sender, TouchEventArgs e)
        {
            if (_touchDeviceID == -1)
            {
                _touchDeviceID = e.TouchDevice.Id;
            }

            var vm = this.DataContext as CameraGridObjectViewModel;
            if (vm == null)
            {
                return;
            }

            if (_previousTouchDeviceID == -1 && e.TouchDevice.Id != _touchDeviceID)
            {
                _previousTouchDeviceID = (int)e.TouchDevice.Id;
                _twoFingersOnScreen = true;
                vm.StopContinuesPTZ();
            }

            // Double-tap detection is skipped while pinching, in digital zoom mode, or while the
            // continuous PTZ crosshair is visible.
            if (_zoomTouch || _digitalZoomEnabled || vm.PTZContinuousModeCrosshairVisibility == true) 
            {
                return;
            }

            // double tap handling --> Can't use OnMouseDoubleClick because it is sometimes not fire on touch devices
            if(_doubleTap)
            {
                vm.OnMouseDoubleClick();
            }
            else
            {
                // Restarting the timer gives a full 250 ms window measured from this tap.
                _doubleTapTimer.Stop();
                _doubleTapTimer.Start();
                _doubleTap = true;
            }

        }

        private void DoubleTapTimerElapsed(object sender, ElapsedEventArgs e)
        {
            _doubleTap = false;
        }
        #endregion
        #endregion
    }
}
