/*
 * Code-behind for a camera tile that routes mouse, wheel, touch and manipulation input to
 * CameraGridObjectViewModel in one of three ways. In virtual PTZ mode, input goes to the
 * CameraGridObject with points mapped into video pixel coordinates. In digital zoom mode, the view
 * model zooms and pans relative to a snapshot taken at press time. Continuous PTZ gets raw
 * positions and wheel steps. The mode flags come from OnDigitalZoomSwitched, which runs on every
 * DataContext change to a view model and on the view model's DigitalZoomModeSwitchedEvent. Touch
 * handling shares first and second finger ids, a two-finger flag, a pinch flag and a double-tap
 * timer across the preview, touch and manipulation handlers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.Media;

namespace SolneDor.Controls.GridObjects
{
    /// <summary>
    /// Interaction logic for CameraGridObjectView.xaml
    /// </summary>
    public partial class CameraGridObjectView : IDisposable
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(CameraGridObjectView));

        /// <summary>
        /// Id of the first finger down, claimed in PreviewTouchDown while this is -1 and reset to
        /// -1 when that finger lifts. TouchDown ignores any other finger.
        /// </summary>
        private int _touchDeviceID = -1;
        /// <summary>
        /// Id of a second distinct finger that lands while the first is tracked. Claiming it also
        /// sets _twoFingersOnScreen and stops continuous PTZ.
        /// </summary>
        private int _previousTouchDeviceID = -1;

        private bool _disposed;
        /// <summary>
        /// Set only in OnDigitalZoomSwitched, together with _virtualPtZmode. Each branch there
        /// clears the other flag, so at most one of the two is true.
        /// </summary>
        private bool _digitalZoomEnabled;
        private bool _virtualPtZmode;

        /// <summary>
        /// Pan snapshot taken on a middle-button press or a touch down in digital zoom: the render
        /// transform offset, the pointer position in TransformBorder, and the absolute zoom rect.
        /// Later moves pan relative to these three values.
        /// </summary>
        private Point _origin;
        private Point _start;
        private Rect _startRect;
        /// <summary>
        /// Zoom centre in RenderView coordinates. It is the single finger's position, or the
        /// midpoint of the first two fingers, taken in ManipulationStarted.
        /// </summary>
        private Point _touchStart;
        /// <summary>
        /// While true, TouchMove does nothing. TouchUp clears it once either tracked finger id is
        /// released.
        /// </summary>
        private bool _twoFingersOnScreen;

        /// <summary>
        /// Pinch flag, set by the first multi-finger ManipulationDelta and cleared only in
        /// ManipulationCompleted. While it is set, TouchDown, TouchMove and double-tap detection
        /// are skipped.
        /// </summary>
        private bool _zoomTouch;

        /// <summary>
        /// One-shot window for double taps. _doubleTap is true from the first tap until the timer
        /// elapses, and a tap inside that window raises the double click.
        /// </summary>
        System.Timers.Timer _doubleTapTimer = new System.Timers.Timer();
        bool _doubleTap;

        public CameraGridObjectView()
        {
            InitializeComponent();

            // The mode flags and the zoom-switch subscription follow whichever view model is
            // attached.
            this.DataContextChanged  += OnDataContextChanged;

            _doubleTapTimer.Elapsed += DoubleTapTimerElapsed;
            // With AutoReset off, each Start gives exactly one 250 ms window.
            _doubleTapTimer.AutoReset = false;
            _doubleTapTimer.Interval = 250;
        }

        #region MouseEvents

        /// <summary>
        /// Checks modes in a fixed priority: virtual PTZ, then digital zoom, then continuous PTZ.
        /// Handled is left false on every path, so the wheel event keeps routing.
        /// </summary>
        private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var vm = DataContext as CameraGridObjectViewModel;
            if (DataContext == null || vm == null)
            {
                e.Handled = false;
                return;
            }

            if (_virtualPtZmode)
            {
                if (vm.CameraGridObject != null)
                {
                    // Each wheel step in virtual PTZ clears the view model's current preset before
                    // moving, then tells the surrounding layer that the position changed.
                    vm.ClearCurrentPreset();
                    vm.CameraGridObject.MouseWheel(e.Delta);
                    vm.SurroundingGridLayer?.DigitalPTZPositionChanged?.Invoke();
                }
                e.Handled = false;
                return;
            }

            if (_digitalZoomEnabled)
            {
                if (vm.CameraGridObject != null && vm.CameraGridObject.IsSelected)
                {
                    if (vm.IsDigitalZoomEnabled)
                    {
                        // The cursor position is taken relative to RenderView, and it is passed to
                        // ZoomToPoint as the zoom point.
                        var mousePosIn = e.MouseDevice.GetPosition(vm.RenderView);
                        // Only the sign of the delta matters. A delta of +120 or +240 both give
                        // 1.1, while any delta of zero or below gives 0.9.
                        var zoomMultiplicator = e.Delta > 0 ? 1.1 : 0.9;

                        vm.ZoomToPoint(mousePosIn, zoomMultiplicator);
                        vm.SurroundingGridLayer?.DigitalPTZPositionChanged?.Invoke();
                    }
                    else if (vm.IsPTZContinousModeActivated || vm.IsOpticalZoomEnabled)
                    {
                        vm.MouseWheel(e.Delta);
                    }
                }
                e.Handled = false;
                return;
            }

            // Outside both special modes, only continuous PTZ reacts to the wheel.
            if (vm.IsPTZContinousModeActivated)
            {
                vm.MouseWheel(e.Delta);
            }

            e.Handled = false;
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext != null)
            {
                var vm = DataContext as CameraGridObjectViewModel;
                if ((vm == null) || (vm.CameraGridObject == null))
                {
                    Log.Info("UserControl_MouseDown", "DataContext == null, vm.ICameraGridObject == null");
                    e.Handled = false;
                    return;
                }

                // A double click returns before any mode handling and leaves Handled as it was.
                if (e.ClickCount == 2)
                {
                    //Fullscreen von Gridobject ist deaktiviert
                    return;
                }

                if (_virtualPtZmode)
                {
                    // Virtual PTZ gets the press in video pixel coordinates plus a left-button
                    // flag. Handled is set to true so the press stops routing here.
                    var vcp = GetPointInVideoImage(e);
                    vm.CameraGridObject.MouseDown((e.LeftButton == MouseButtonState.Pressed), vcp);
                    e.Handled = true;
                    return;
                }

                // A true result consumes the press. A false result falls through to the continuous
                // PTZ handling below.
                if (_digitalZoomEnabled && IsDigitalZoomPerformed(e, vm))
                {
                    return;
                }

                if (vm.CameraGridObject.IsSelected)
                {
                    if ((vm.RenderView != null) && vm.IsPTZContinousModeActivated)
                    {
                        var button = e.LeftButton == MouseButtonState.Pressed;

                        // Passes the cursor position in RenderView together with RenderView's
                        // actual width and height.
                        vm.UserControl_MouseDown(button, e.MouseDevice.GetPosition(vm.RenderView), vm.RenderView.ActualWidth,
                            vm.RenderView.ActualHeight);
                    }
                }

                e.Handled = false;
            }
        }
        /// <summary>
        /// The middle button is checked first, so a press with both middle and left down takes the
        /// pan path. That path records the pan snapshot and lets the event route on. A left press
        /// alone is swallowed with Handled true. Any other button returns false.
        /// </summary>
        private bool IsDigitalZoomPerformed(MouseButtonEventArgs e, CameraGridObjectViewModel vm)
        {
            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                _start = e.GetPosition(TransformBorder);
                _origin.X = vm.RenderView.MediaElementContainer.RenderTransform.Value.OffsetX;
                _origin.Y = vm.RenderView.MediaElementContainer.RenderTransform.Value.OffsetY;
                _startRect = vm.RenderWindowViewModel.GetAbsoluteZoomRect();
                e.Handled = false;
                return true;
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                e.Handled = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Branches in this order: virtual PTZ, then a left-button drag for continuous PTZ, then a
        /// middle-button drag for panning in digital zoom. In virtual PTZ with no CameraGridObject,
        /// none of the later branches run.
        /// </summary>
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (DataContext == null)
            {
                e.Handled = false;
                return;
            }

            var vm = DataContext as CameraGridObjectViewModel;
            if (vm == null)
            {
                e.Handled = false;
                return;
            }

            if (_virtualPtZmode)
            {
                if (vm.CameraGridObject != null)
                {
                    var vcp = GetPointInVideoImage(e);

                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        // Only a left-button drag clears the preset and notifies the layer. A
                        // plain hover still forwards the move, with pressed set to false.
                        vm.ClearCurrentPreset();
                        vm.SurroundingGridLayer?.DigitalPTZPositionChanged?.Invoke();
                    }

                    vm.CameraGridObject.MouseMove((e.LeftButton == MouseButtonState.Pressed), vcp);
                    e.Handled = true;
                    return;
                }
            }
            else if (e.LeftButton == MouseButtonState.Pressed && vm.IsPTZContinousModeActivated)
            {
                vm.SetContinuousPTZ(e.MouseDevice.GetPosition(vm.RenderView), vm.RenderView.ActualWidth,
                    vm.RenderView.ActualHeight);
            }
            else if (_digitalZoomEnabled && e.MouseDevice.MiddleButton == MouseButtonState.Pressed)
            {
                var curr = e.MouseDevice.GetPosition(TransformBorder);
                // The target offset is the snapshot offset plus the pointer travel. Example:
                // offset (10,0), press at (100,50), pointer now at (130,40) gives a pan target of
                // (40,-10).
                var dx = _origin.X + (curr.X - _start.X);
                var dy = _origin.Y + (curr.Y - _start.Y);

                vm.PanToPoint(new Point(dx, dy), _startRect);
            }

            e.Handled = false;
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var vm = DataContext as CameraGridObjectViewModel;
            // The view model's mouse-up runs in every mode, before the virtual PTZ release below.
            vm?.UserControl_MouseUp();

            if (_virtualPtZmode && vm?.CameraGridObject != null)
            {
                var vcp = GetPointInVideoImage(e);
                vm.CameraGridObject.MouseUp(vcp);
            }
            e.Handled = false;
        }

        /// <summary>
        /// Point
        /// </summary>
        /// <param name="e">InputEventArgs</param>
        /// <returns>The Point inside the video image</returns>
        private Point GetPointInVideoImage(InputEventArgs e)
        {
            var vcp = new Point();

            // Both mouse and touch positions are read relative to RenderFacadeWindow. Any other
            // InputEventArgs starts from (0,0).
            if (e is MouseEventArgs)
            {
                vcp = (e as MouseEventArgs).GetPosition(RenderFacadeWindow);
            }
            if (e is TouchEventArgs)
            {
                vcp = (e as TouchEventArgs).GetTouchPoint(RenderFacadeWindow).Position;
            }

            var vm = DataContext as CameraGridObjectViewModel;
            // With no view model, the raw control position is returned unmapped.
            if (vm == null) return vcp;

            // Treats the video image as centred in this control, so half of the spare width and
            // height is a border. Example: ActualWidth 800 with VideoImageWidth 600 gives a border
            // of 100. The scale is then 600/1920 = 0.3125, so x 400 becomes 300 and then 960 video
            // pixels.
            double borderW = (ActualWidth - vm.VideoImageWidth) / 2;
            double borderH = (ActualHeight - vm.VideoImageHeight) / 2;

            vcp.X -= borderW;
            vcp.Y -= borderH;

            double scaleW = vm.VideoImageWidth / vm.VideoWidth;
            double scaleH = vm.VideoImageHeight / vm.VideoHeight;

            vcp.X /= scaleW;
            vcp.Y /= scaleH;
            return vcp;
        }

        /// <summary>
        /// Treats leaving the control as a mouse-up on the view model, but without the virtual PTZ
        /// release that MouseUp sends.
        /// </summary>
        private void TheCameraGridObjectViewMouseLeave(object sender, MouseEventArgs e)
        {
            var vm = DataContext as CameraGridObjectViewModel;
            if (vm != null)
            {
                vm.UserControl_MouseUp();
                e.Handled = false;
            }
        }

        #endregion

        #region TouchEvents

        private void TheCameraGridObjectViewTouchDown(object sender, TouchEventArgs e)
        {
            // PreviewTouchDown tunnels before this handler, so _touchDeviceID already holds the
            // first finger. Any other finger, or any finger during a pinch, is ignored here.
            if (_zoomTouch)
            {
                return;
            }

            if(_touchDeviceID != e.TouchDevice.Id)
            {
                return;
            }

            var vm = DataContext as CameraGridObjectViewModel;
            if (DataContext == null || vm == null || vm.CameraGridObject == null)
            {
                e.Handled = false;
                return;
            }

            // In virtual PTZ a touch press is swallowed and nothing is forwarded. Moves and the
            // release reach the camera object from TouchMove and TouchUp instead.
            if (_virtualPtZmode)
            {
                e.Handled = true;
                return;
            }

            if (_digitalZoomEnabled)
            {
                // Takes the same pan snapshot as a middle-button press, so a finger drag pans the
                // same way a middle-button drag does.
                _start = e.TouchDevice.GetTouchPoint(TransformBorder).Position;
                _origin.X = vm.RenderView.MediaElementContainer.RenderTransform.Value.OffsetX;
                _origin.Y = vm.RenderView.MediaElementContainer.RenderTransform.Value.OffsetY;
                _startRect = vm.RenderWindowViewModel.GetAbsoluteZoomRect();
                e.Handled = false;
            }

            if (vm.CameraGridObject.IsSelected && vm.RenderView != null)
            {
                e.Handled = false;
            }

            e.Handled = false;
        }

        /// <summary>
        /// Unlike TouchDown, this handler does not filter by device id. It checks the same mode
        /// order: virtual PTZ, then continuous PTZ, then digital zoom panning.
        /// </summary>
        private void TheCameraGridObjectViewTouchMove(object sender, TouchEventArgs e)
        {
            if (_zoomTouch)
            {
                return;
            }

            if (_twoFingersOnScreen)
            {
                return;
            }

            var vm = DataContext as CameraGridObjectViewModel;
            if (DataContext == null || vm == null)
                return;

            if (_virtualPtZmode)
            {
                if (vm.CameraGridObject != null)
                {
                    var vcp = GetPointInVideoImage(e);
                    // A touch move is always forwarded as a move with the button pressed.
                    vm.CameraGridObject.MouseMove(true, vcp);
                }
                e.Handled = true;
                return;
            }

            if (vm.IsPTZContinousModeActivated)
            {
                vm.SetContinuousPTZ(e.TouchDevice.GetTouchPoint(vm.RenderView).Position, vm.RenderView.ActualWidth, vm.RenderView.ActualHeight);
                e.Handled = true;
                return;
            }
            
            if (_digitalZoomEnabled)
            {
                var curr = e.TouchDevice.GetTouchPoint(TransformBorder).Position;
                var dx = _origin.X + (curr.X - _start.X);
                var dy = _origin.Y + (curr.Y - _start.Y);

                vm.PanToPoint(new Point(dx, dy), _startRect);
            }
            e.Handled = false;
        }

        private void TheCameraGridObjectViewManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            var vm = DataContext as CameraGridObjectViewModel;

            // With one manipulator, _touchStart is that finger's position. With two or more, it is
            // the midpoint of the first two. Example: (100,200) and (300,400) give (200,300). With
            // several fingers but no view model, it becomes (0,0).
            var m = e.Manipulators.ToList();

            if (m.Count == 1)
            {
                if (vm != null) _touchStart = m[0].GetPosition(vm.RenderView);
                return;
            }

            Point t1 = new Point(), t2 = new Point();

            if (m.Count > 1 && vm != null)
            {
                t1 = m[0].GetPosition(vm.RenderView);
                t2 = m[1].GetPosition(vm.RenderView);
            }

            _touchStart.X = (t1.X + t2.X) / 2;
            _touchStart.Y = (t1.Y + t2.Y) / 2;
        }

        private void TheCameraGridObjectViewManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var m = e.Manipulators.ToList();

            // Single-finger deltas return early, so one-finger drags are left to the touch
            // handlers.
            if (m.Count == 1)
            {
                return;
            }

            // Set before the view model checks, so the touch handlers pause even when no camera
            // object is attached.
            _zoomTouch = true;

            var vm = DataContext as CameraGridObjectViewModel;
            if (DataContext == null || vm == null || vm.CameraGridObject == null)
            {
                e.Handled = false;
                return;
            }

            if (_virtualPtZmode)
            {
                if (vm.CameraGridObject != null)
                {
                    // Only the direction of the scale ratio is used: spreading sends one wheel
                    // notch in, pinching one notch out, and exactly 1 sends nothing.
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
                        if (e.Source is FrameworkElement)
                        {
                            var delta = e.DeltaManipulation;
                            // The factor is this delta's incremental scale, centred on
                            // _touchStart. A delta scale of 1.05 therefore zooms in by another 5
                            // percent.
                            vm.ZoomToPoint(_touchStart, delta.Scale.X);
                            e.Handled = true;
                            return;
                        }
                        else
                        {
                            e.Handled = false;
                        }
                    }
                    else if (vm.IsPTZContinousModeActivated)
                    {
                        // Continuous PTZ gets only the pinch direction as ±1, not a full wheel
                        // notch. A scale of 1.02 sends 1, 0.97 sends -1, and exactly 1 sends
                        // nothing.
                        var i = (e.DeltaManipulation.Scale.X > 1) ? 1 : -1;
                        if (e.DeltaManipulation.Scale.X != 1)
                        {
                            vm.MouseWheel(i);
                        }
                        e.Handled = true;
                        return;
                    }
                }
                e.Handled = false;
                return;
            }

            // Outside the zoom modes, a pinch maps to continuous PTZ steps in the same ±1 way.
            if (vm.IsPTZContinousModeActivated)
            {
                var i = (e.DeltaManipulation.Scale.X > 1) ? 1 : -1;
                if (e.DeltaManipulation.Scale.X != 1)
                {
                    vm.MouseWheel(i);
                }
            }

            e.Handled = false;
        }

        private void TheCameraGridObjectViewTouchUp(object sender, TouchEventArgs e)
        {
            var vm = DataContext as CameraGridObjectViewModel;
            if (vm == null)
            {
                return;
            }

            // The view model's mouse-up runs for every lifted finger, tracked or not.
            vm.UserControl_MouseUp();

            if (_touchDeviceID == e.TouchDevice.Id)
            {
                _touchDeviceID = -1;
            }
            if (_previousTouchDeviceID == e.TouchDevice.Id)
            {
                _previousTouchDeviceID = -1;
            }

            // Example: the first finger has id 5 and the second id 7. Lifting 7 frees the second
            // slot and clears the flag while 5 is still tracked, so TouchMove resumes for the
            // remaining finger.
            if(_previousTouchDeviceID == -1 || _touchDeviceID == -1)
            {
                _twoFingersOnScreen = false;
            }

            if (_virtualPtZmode && vm.CameraGridObject != null)
            {
                var vcp = GetPointInVideoImage(e);
                vm.CameraGridObject.MouseUp(vcp);
                e.Handled = true;
                return;
            }

            e.Handled = false;
        }

        private void TheCameraGridObjectViewManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // The only place where the pinch flag is cleared.
            _zoomTouch = false;
        }

        private void TheCameraGridObjectViewPreviewTouchDown(object sender, TouchEventArgs e)
        {
            // Claims the first finger before the bubbling TouchDown checks its id.
            if (_touchDeviceID == -1)
                _touchDeviceID = e.TouchDevice.Id;

            var vm = DataContext as CameraGridObjectViewModel;
            if(vm == null)
            {
                return;
            }

            // Only one second finger is tracked. A third finger leaves both slots unchanged.
            if (_previousTouchDeviceID == -1 && e.TouchDevice.Id != _touchDeviceID)
            {
                _previousTouchDeviceID = e.TouchDevice.Id;
                _twoFingersOnScreen = true;
                vm.StopContinuesPTZ();
            }

            // Double-tap detection is skipped during a pinch, in digital zoom, and while the
            // continuous PTZ crosshair is visible.
            if (_zoomTouch || _digitalZoomEnabled || vm.PTZContinuousModeCrosshairVisibility)
            {
                return;
            }

            if (_doubleTap)
            {
                // _doubleTap is not reset here, so every further tap before the timer elapses also
                // raises a double click.
                vm.OnMouseDoubleClick();
                return;
            }
            // Stopping before starting restarts the 250 ms window from this tap.
            _doubleTapTimer.Stop();
            _doubleTapTimer.Start();
            _doubleTap = true;
        }

        private void DoubleTapTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _doubleTap = false;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Detaches the event handlers and releases the resources of this view
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches the event handlers and releases the resources of this view
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so the detach steps below run once.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                //Disconnect events etc
                DataContextChanged -= OnDataContextChanged;

                // Removes the view model's handler, which references this view, so the view model
                // no longer calls into a disposed view.
                if (DataContext != null)
                {
                    var vm = DataContext as CameraGridObjectViewModel;
                    if (vm != null)
                    {
                        vm.DigitalZoomModeSwitchedEvent -= OnDigitalZoomSwitched;
                    }
                }

                // Stops the double-tap timer and detaches its handler, so no late Elapsed call
                // changes _doubleTap.
                if (_doubleTapTimer != null)
                {
                    _doubleTapTimer.Stop();
                    _doubleTapTimer.Elapsed -= DoubleTapTimerElapsed;
                }

                BackgroundImageWaiting?.Dispose();
            }
            _disposed = true;
        }

        #endregion

        #region Databinding

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Moves the zoom-switch subscription from the old view model to the new one. A context
            // that is not a view model leaves the mode flags as they were.
            if(e.OldValue is CameraGridObjectViewModel)
            {
                var oldVm = e.OldValue as CameraGridObjectViewModel;
                oldVm.DigitalZoomModeSwitchedEvent -= OnDigitalZoomSwitched;
            }

            if (e.NewValue is CameraGridObjectViewModel)
            {
                var vm = e.NewValue as CameraGridObjectViewModel;
                vm.DigitalZoomModeSwitchedEvent += OnDigitalZoomSwitched;

                // The modes follow the attached view model's zoom state, as a switch event would,
                // so none stays set from the previous one.
                OnDigitalZoomSwitched(vm.IsDigitalZoomEnabled || vm.IsOpticalZoomEnabled);
            }
        }

        /// <summary>
        /// switchState is applied to whichever mode fits the camera. Example: a VirtualPTZ camera
        /// with state true turns virtual PTZ on and digital zoom off. Any other camera gets digital
        /// zoom set to the state and virtual PTZ off. A null or foreign DataContext leaves both
        /// flags unchanged.
        /// </summary>
        private void OnDigitalZoomSwitched(bool switchState)
        {
            if (DataContext == null)
            {
                return;
            }

            var vm = DataContext as CameraGridObjectViewModel;
                if (vm != null)
                {
                    if (vm.CameraGridObject != null && vm.CameraGridObject.VirtualPTZ)
                    {
                        _virtualPtZmode = switchState;
                        _digitalZoomEnabled = false;
                        return;
                    }
                    
                    _virtualPtZmode = false;
                    _digitalZoomEnabled = switchState;
                }
        }

        #endregion Databinding
    }
}
