namespace SolneDor.Controls {
    
    
    /// <summary>
    /// CameraGridObjectViewOld
    /// </summary>
    public class CameraGridObjectViewOld : System.Windows.Controls.UserControl, System.IDisposable, System.Windows.Markup.IComponentConnector {
        
        #region Fields
        
        private bool _contentLoaded;
        private bool disposed = false;
        private bool DigitalZoomEnabled = false;
        private bool VirtualPTZmode = false;
        
        private System.Windows.Point TouchStart = new System.Windows.Point();
        
        private bool TwoFingersOnScreen = false;
        private int TouchDeviceID = -1;
        private int PreviousTouchDeviceID = -1;
        private bool ZoomTouch = false;
        private bool DoubleTap = false;
        private System.Timers.Timer DoubleTapTimer = new System.Timers.Timer();
        public System.Windows.Input.ICommand SelectObjectCommand;
        public System.Windows.Input.ICommand DeselectObjectCommand;
        public bool SetFocusOnClick = true;
        
        private System.Windows.Point origin;
        private System.Windows.Point start;
        
        internal CameraGridObjectViewOld TheCameraGridObjectViewOld;
        internal System.Windows.Controls.Grid RootGrid;
        internal System.Windows.Controls.Grid PlayerContent;
        internal BackgroundImageWaiting BackgroundImageWaiting;
        internal System.Windows.Controls.Border TransformBorder;
        internal System.Windows.Controls.ContentControl RenderFacadeWindow;
        internal System.Windows.Controls.ContentControl ErrorOverlayWindow;
        internal PTZContinuesMove PTZControlLayer;
        internal ShapeDrawingControl ISearchControl;
        internal ShapeDrawingControl ZoomControl;
        
        private static SolneDor.Base.Logger Log = SolneDor.Base.LoggerFactory.GetLogger(typeof(CameraGridObjectViewOld));
        
        #endregion
        
        #region Public Methods
        
        public CameraGridObjectViewOld() {
            InitializeComponent();
            // DataContext Changed event
            DataContextChanged += new System.Windows.DependencyPropertyChangedEventHandler(OnDataContextChanged);
            // DoubleTap timer
            DoubleTapTimer.Elapsed += new System.Timers.ElapsedEventHandler(DoubleTapTimer_Elapsed);
            DoubleTapTimer.AutoReset = false;
            DoubleTapTimer.Interval = 250;
        }
        
        ~CameraGridObjectViewOld() {
            Dispose(false);
        }
        
        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        protected virtual void Dispose(bool disposing) {
            if (!this.disposed) {
                this.disposed = true;
                if (disposing) {
                    DataContextChanged -= new System.Windows.DependencyPropertyChangedEventHandler(OnDataContextChanged);
                    if (null != DataContext) {
                        CameraGridObjectViewModel vm = DataContext as CameraGridObjectViewModel;
                        if (vm != null) {
                            vm.DigitalZoomModeSwitchedEvent -= DigitalZoomSwitched;
                        }
                    }
                    if (DoubleTapTimer != null) {
                        DoubleTapTimer.Stop();
                        DoubleTapTimer.Elapsed -= DoubleTapTimer_Elapsed;
                    }
                }
                if (BackgroundImageWaiting != null) {
                    BackgroundImageWaiting.Dispose();
                }
            }
        }
        
        #endregion
        
        #region Private Methods
        
        /// <summary>
        /// Handler for DataContextChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            GridObjectViewModel vm = DataContext as GridObjectViewModel;
            if (null != vm) {
                SelectObjectCommand = vm.SelectObjectCommand;
                DeselectObjectCommand = vm.DeselectObjectCommand;
            }
            CameraGridObjectViewModel oldVm = e.OldValue as CameraGridObjectViewModel;
            if (oldVm != null) {
                oldVm.DigitalZoomModeSwitchedEvent -= DigitalZoomSwitched;
            }
            CameraGridObjectViewModel newVm = e.NewValue as CameraGridObjectViewModel;
            if (newVm != null) {
                newVm.DigitalZoomModeSwitchedEvent += DigitalZoomSwitched;
                DigitalZoomSwitched(newVm.IsDigitalZoomEnabled || newVm.IsOpticalZoomEnabled);
            }
        }
        
        #region Masken Hooks and Handlers
        
        /// <summary>
        /// The users has clicked to select an object
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (SetFocusOnClick) {
                Focus();
            }
            if (SelectObjectCommand != null)
                SelectObjectCommand.Execute(this);
        }
        
        /// <summary>
        /// The users has clicked to deselect an object
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (SetFocusOnClick) {
                Focus();
            }
            if (DeselectObjectCommand != null)
                DeselectObjectCommand.Execute(this);
        }
        
        /// <summary>
        /// Handler for the DigitalZoomModeSwitched event
        /// </summary>
        /// <param name="switchState"></param>
        private void DigitalZoomSwitched(bool switchState) {
            if (null != DataContext) {
                CameraGridObjectViewModel vm = DataContext as CameraGridObjectViewModel;
                if (vm != null) {
                    if (null != vm.CameraGridObject && vm.CameraGridObject.VirtualPTZ) {
                        VirtualPTZmode = switchState;
                        DigitalZoomEnabled = false;
                    } else {
                        VirtualPTZmode = false;
                        DigitalZoomEnabled = switchState;
                    }
                }
            }
        }
        
        #endregion
        
        #region MouseMethods
        
        /// <summary>
        /// Mouse Scroll Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e) {
            if (null != DataContext) {
                CameraGridObjectViewModel vm = DataContext as CameraGridObjectViewModel;
                if (vm == null) {
                    e.Handled = false;
                    return;
                }
                if (VirtualPTZmode) {
                    if (vm != null && vm.CameraGridObject != null) {
                        vm.CameraGridObject.MouseWheel(e.Delta);
                    }
                } else if (DigitalZoomEnabled) {
                    if ((vm != null) && (vm.CameraGridObject != null) && (vm.CameraGridObject.IsSelected)) {
                        if (vm.IsDigitalZoomEnabled) {
                            System.Windows.Point p = e.MouseDevice.GetPosition( vm.RenderView );

                            double scale = 1.0;
                            if (e.Delta > 0) {
                                scale = 1.1;
                            } else {
                                scale = 0.9;
                            }
                            vm.ZoomToPoint(p, scale);
                        } else if (vm.IsPTZContinousModeActivated || vm.IsOpticalZoomEnabled) {
                            vm.MouseWeel(sender, e.Delta, e.MouseDevice.GetPosition(TransformBorder));
                        }
                    }
                } else if (vm.IsPTZContinousModeActivated) {
                    vm.MouseWeel(sender, e.Delta, e.MouseDevice.GetPosition(TransformBorder));
                }
            }
            e.Handled = false;
        }
        
        /// <summary>
        /// Mouse Down Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (null != DataContext) {
                CameraGridObjectViewModel vm = DataContext as CameraGridObjectViewModel;
                if (vm == null || vm.CameraGridObject == null) {
                    Log.Info("UserControl_MouseDown", "DataContext == null, vm.CameraGridObject == null");
                    e.Handled = false;
                    return;
                }
                if (vm == null) {
                    e.Handled = false;
                    return;
                }
                if (VirtualPTZmode) {
                    System.Windows.Point p = GetPointInVideoImage(e);
                    vm.CameraGridObject.MouseDown(e.LeftButton == System.Windows.Input.MouseButtonState.Pressed, p);
                    e.Handled = true;
                    return;
                } else if (DigitalZoomEnabled) { // Zoom connected
                    if (e.MiddleButton == System.Windows.Input.MouseButtonState.Pressed) { // move image
                        start = e.GetPosition(TransformBorder);
                        origin.X = vm.RenderView.RenderTransform.Value.OffsetX;
                        origin.Y = vm.RenderView.RenderTransform.Value.OffsetY;
                    } else if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) {
                        vm.StartRectangleForZoom();
                        e.Handled = true;
                    }
                } else if (vm.CameraGridObject.IsSelected && vm.RenderView != null) { // PTZ possible
                    if (vm.IsPTZContinousModeActivated) { // PTZ connected
                        bool leftButtonPressed = (e != null) ? (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) : false;
                        vm.UserControl_MouseDown(sender, leftButtonPressed, e.MouseDevice.GetPosition(vm.RenderView), vm.RenderView.ActualWidth, vm.RenderView.ActualHeight);
                    }
                }
                e.Handled = false;
            }
        }
        
        /// <summary>
        /// Mouse Move Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
            if (null != DataContext) {
                CameraGridObjectViewModel vm = DataContext as CameraGridObjectViewModel;
                if (vm == null) {
                    return;
                }
                if (VirtualPTZmode) {
                    if (vm.CameraGridObject != null) {
                        System.Windows.Point p = GetPointInVideoImage(e);
                        vm.CameraGridObject.MouseMove(e.LeftButton == System.Windows.Input.MouseButtonState.Pressed, p);
                        e.Handled = true;
                        return;
                    }
                } else if ((e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) && vm.IsPTZContinousModeActivated) {
                    vm.SetContinuousPTZ(e.MouseDevice.GetPosition(vm.RenderView), vm.RenderView.ActualWidth, vm.RenderView.ActualHeight);
                } else if (DigitalZoomEnabled && e.MouseDevice.MiddleButton == System.Windows.Input.MouseButtonState.Pressed) {
                    System.Windows.Point p = e.MouseDevice.GetPosition(TransformBorder);
                    double xnew = origin.X + (p.X - start.X);
                    double ynew = origin.Y + (p.Y - start.Y);
                    vm.PanToPoint(new System.Windows.Point(xnew, ynew), new System.Windows.Rect(0, 0, 1, 1));
                }
            }
            e.Handled = false;
        }
        
        /// <summary>
        /// Mouse Up Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            CameraGridObjectViewModel vm = DataContext as CameraGridObjectViewModel;
            if (vm != null) {
                vm.UserControl_MouseUp(sender);
            }
            if (VirtualPTZmode && vm != null && vm.CameraGridObject != null) {
                System.Windows.Point p = GetPointInVideoImage(e);
                vm.CameraGridObject.MouseUp(p);
                e.Handled = true;
            } else {
                e.Handled = false;
            }
        }
        
        /// <summary>
        /// Calculate position in image independent of size
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private System.Windows.Point GetPointInVideoImage(System.Windows.Input.InputEventArgs e) {
            System.Windows.Point currentPosition = new System.Windows.Point();
            CameraGridObjectViewModel vm = DataContext as CameraGridObjectViewModel;
            if (e is System.Windows.Input.MouseEventArgs) {
                System.Windows.Input.MouseEventArgs ev = e as System.Windows.Input.MouseEventArgs;
                currentPosition = ev.GetPosition(RenderFacadeWindow);
            }
            if (e is System.Windows.Input.TouchEventArgs) {
                System.Windows.Input.TouchEventArgs ev = e as System.Windows.Input.TouchEventArgs;
                currentPosition = ev.GetTouchPoint(RenderFacadeWindow).Position;
            }
            //Point border
            double x_border_start = (ActualWidth - vm.VideoImageWidth) / 2;
            double y_border_start = (ActualHeight - vm.VideoImageHeight) / 2;
            currentPosition.X -= x_border_start;
            currentPosition.Y -= y_border_start;
            //New point
            double x_scale = (double)vm.VideoImageWidth / vm.VideoWidth;
            double y_scale = (double)vm.VideoImageHeight / vm.VideoHeight;
            currentPosition.X = currentPosition.X / x_scale;
            currentPosition.Y = currentPosition.Y / y_scale;
            return currentPosition;
        }

        private void TheCameraGridObjectView_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            var vm = DataContext as CameraGridObjectViewModel;
            if (vm != null) {
                vm.UserControl_MouseUp(sender);
                e.Handled = false;
            }
        }
        
        #endregion
        
        #region TouchScreen
        
        /// <summary>
        /// Touch down Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TheCameraGridObjectView_TouchDown(object sender, System.Windows.Input.TouchEventArgs e) {
            if (ZoomTouch) {
                return;
            }
            if (TouchDeviceID != e.TouchDevice.Id) {
                return;
            }
            if (null != DataContext) {
                CameraGridObjectViewModel vm = DataContext as CameraGridObjectViewModel;
                if (vm == null || vm.CameraGridObject == null) {
                    e.Handled = false;
                    return;
                }
                if (vm == null) {
                    e.Handled = false;
                    return;
                }
                if (VirtualPTZmode) {
                    e.Handled = true;
                    return;
                } else if (DigitalZoomEnabled) { // Zoom connected
                    start = e.TouchDevice.GetTouchPoint(TransformBorder).Position;
                    origin.X = vm.RenderView.RenderTransform.Value.OffsetX;
                    origin.Y = vm.RenderView.RenderTransform.Value.OffsetY;
                } else if (vm.CameraGridObject.IsSelected && vm.RenderView != null) { // PTZ possible
                    if (vm.IsPTZContinousModeActivated) { // PTZ connected
                        // touch ptz do nothing
                        e.Handled = false;
                        return;
                    }
                }
                e.Handled = false;
            }
        }
        
        /// <summary>
        /// Touch Move Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TheCameraGridObjectView_TouchMove(object sender, System.Windows.Input.TouchEventArgs e) {
            if (ZoomTouch) {
                return;
            }
            if (TwoFingersOnScreen) {
                return;
            }
            if (null != DataContext) {
                CameraGridObjectViewModel vm = DataContext as CameraGridObjectViewModel;
                if (vm == null) {
                    return;
                }
                if (VirtualPTZmode) {
                    if (vm.CameraGridObject != null) {
                        System.Windows.Point p = GetPointInVideoImage(e);
                        vm.CameraGridObject.MouseMove(true, p);
                        e.Handled = true;
                        return;
                    }
                } else {
                    if (vm.IsPTZContinousModeActivated) {
                        vm.SetContinuousPTZ(e.TouchDevice.GetTouchPoint(vm.RenderView).Position, vm.RenderView.ActualWidth, vm.RenderView.ActualHeight);
                        e.Handled = true;
                        return;
                    } else if (DigitalZoomEnabled) {
                        System.Windows.Point p = e.TouchDevice.GetTouchPoint(TransformBorder).Position;
                        double xnew = origin.X + (p.X - start.X);
                        double ynew = origin.Y + (p.Y - start.Y);
                        vm.PanToPoint(new System.Windows.Point(xnew, ynew), new System.Windows.Rect(0, 0, 1, 1));
                    }
                }
            }
            e.Handled = false;
        }
        
        /// <summary>
        /// Touch Manipulation Start Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TheCameraGridObjectView_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e) {
            CameraGridObjectViewModel vm = DataContext as CameraGridObjectViewModel;
            System.Collections.Generic.List<System.Windows.Input.IManipulator> manipulators = System.Linq.Enumerable.ToList<System.Windows.Input.IManipulator>(e.Manipulators);
            System.Windows.Point p1 = new System.Windows.Point();
            System.Windows.Point p2 = new System.Windows.Point();
            if (manipulators.Count == 1) {
                TouchStart = manipulators[0].GetPosition(vm.RenderView);
                return;
            }
            if (manipulators.Count > 1) {
                p1 = manipulators[0].GetPosition(vm.RenderView);
                p2 = manipulators[1].GetPosition(vm.RenderView);
            }
            TouchStart.X = (p1.X + p2.X) / 2;
            TouchStart.Y = (p1.Y + p2.Y) / 2;
        }
        
        /// <summary>
        /// Touch Movement Delta Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TheCameraGridObjectView_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e) {
            System.Collections.Generic.List<System.Windows.Input.IManipulator> manipulators = System.Linq.Enumerable.ToList<System.Windows.Input.IManipulator>(e.Manipulators);
            if (manipulators.Count == 1) { // single touch -> do nothing
                return;
            }
            ZoomTouch = true;
            if (null != DataContext) {
                CameraGridObjectViewModel vm = DataContext as CameraGridObjectViewModel;
                if (vm == null) {
                    e.Handled = false;
                    return;
                }
                if (VirtualPTZmode) {
                    if (vm != null && vm.CameraGridObject != null) {
                        if (e.DeltaManipulation.Scale.X != 1) {
                            vm.CameraGridObject.MouseWheel(e.DeltaManipulation.Scale.X > 1 ? System.Windows.Input.Mouse.MouseWheelDeltaForOneLine : -System.Windows.Input.Mouse.MouseWheelDeltaForOneLine);
                        }
                    }
                    e.Handled = true;
                    return;
                } else if (DigitalZoomEnabled) { // Zoom connected
                    if ((vm != null) && (vm.CameraGridObject != null) && (vm.CameraGridObject.IsSelected)) {
                        if (vm.IsDigitalZoomEnabled) {
                            System.Windows.FrameworkElement element = e.Source as System.Windows.FrameworkElement;
                            if (element != null) {
                                System.Windows.Input.ManipulationDelta manipulationDelta = e.DeltaManipulation;
                                vm.ZoomToPoint(TouchStart, manipulationDelta.Scale.X);
                                e.Handled = true;
                                return;
                            }
                        } else if (vm.IsPTZContinousModeActivated) { // PTZ connected
                            //Fire PTZ
                            double z = 0.0;
                            if (e.DeltaManipulation.Scale.X > 1) {
                                z = 1;
                            } else {
                                z = -1;
                            }
                            if (e.DeltaManipulation.Scale.X != 1) {
                                vm.MouseWeel(sender, z, TouchStart);
                            }
                            e.Handled = true;
                            return;
                        }
                    }
                } else if (vm.IsPTZContinousModeActivated) { // PTZ connected
                    //Fire PTZ
                    double z = 0.0;
                    if (e.DeltaManipulation.Scale.X > 1) {
                        z = 1;
                    } else {
                        z = -1;
                    }
                    if (e.DeltaManipulation.Scale.X != 1) {
                        vm.MouseWeel(sender, z, TouchStart);
                    }
                }
            }
            e.Handled = false;
        }
        
        /// <summary>
        /// Touch Up Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TheCameraGridObjectView_TouchUp(object sender, System.Windows.Input.TouchEventArgs e) {
            CameraGridObjectViewModel vm = DataContext as CameraGridObjectViewModel;
            if (vm != null) {
                vm.UserControl_MouseUp(sender);
            }
            if (TouchDeviceID == e.TouchDevice.Id) {
                TouchDeviceID = -1;
            }
            if (PreviousTouchDeviceID == e.TouchDevice.Id) {
                PreviousTouchDeviceID = -1;
            }
            if ((PreviousTouchDeviceID == -1) || (TouchDeviceID == -1)) {
                TwoFingersOnScreen = false;
            }
            if (VirtualPTZmode && vm != null && vm.CameraGridObject != null) {
                System.Windows.Point p = GetPointInVideoImage(e);
                vm.CameraGridObject.MouseUp(p);
                e.Handled = true;
            } else {
                e.Handled = false;
            }
        }
        
        /// <summary>
        /// Manipulation completed Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TheCameraGridObjectView_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e) {
            ZoomTouch = false;
        }
        
        #region Double Tab
        
        /// <summary>
        /// Preview Touch down Handler
        /// Catch double Tap
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TheCameraGridObjectView_PreviewTouchDown(object sender, System.Windows.Input.TouchEventArgs e) {
            if (TouchDeviceID == -1) {
                TouchDeviceID = e.TouchDevice.Id;
            }
            CameraGridObjectViewModel cameraGridObjectVm = DataContext as CameraGridObjectViewModel;
            if (cameraGridObjectVm != null) {
                if ((PreviousTouchDeviceID == -1) && (e.TouchDevice.Id != TouchDeviceID)) {
                    PreviousTouchDeviceID = e.TouchDevice.Id;
                    TwoFingersOnScreen = true;
                    cameraGridObjectVm.StopContinuesPTZ();
                }
                // Logic Double Tap
                // Disable Double Tap for zoom
                if (ZoomTouch || DigitalZoomEnabled || cameraGridObjectVm.PTZContinuousModeCrosshairVisibility) {
                    return;
                }
                if (DoubleTap) {
                    cameraGridObjectVm.OnMouseDoubleClick();
                } else {
                    DoubleTapTimer.Stop();
                    DoubleTapTimer.Start();
                    DoubleTap = true;
                }
            }
        }
        
        /// <summary>
        /// Double tap done
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoubleTapTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
            DoubleTap = false;
        }
        
        #endregion
        
        #endregion
        
        #endregion
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/SolneDor.Controls;component/gridobjects/cameragridobjectviewold.xaml", System.UriKind.Relative);

            #line 1 "..\..\..\GridObjects\CameraGridObjectViewOld.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);

            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.TheCameraGridObjectViewOld = ((SolneDor.Controls.CameraGridObjectViewOld)(target));

            #line 18 "..\..\..\GridObjects\CameraGridObjectViewOld.xaml"
            ((SolneDor.Controls.CameraGridObjectViewOld)(target)).MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.UserControl_MouseWheel);

            #line default
            #line hidden

            #line 19 "..\..\..\GridObjects\CameraGridObjectViewOld.xaml"
            ((SolneDor.Controls.CameraGridObjectViewOld)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.UserControl_MouseDown);

            #line default
            #line hidden

            #line 20 "..\..\..\GridObjects\CameraGridObjectViewOld.xaml"
            ((SolneDor.Controls.CameraGridObjectViewOld)(target)).MouseMove += new System.Windows.Input.MouseEventHandler(this.UserControl_MouseMove);

            #line default
            #line hidden

            #line 21 "..\..\..\GridObjects\CameraGridObjectViewOld.xaml"
            ((SolneDor.Controls.CameraGridObjectViewOld)(target)).MouseUp += new System.Windows.Input.MouseButtonEventHandler(this.UserControl_MouseUp);

            #line default
            #line hidden

            #line 22 "..\..\..\GridObjects\CameraGridObjectViewOld.xaml"
            ((SolneDor.Controls.CameraGridObjectViewOld)(target)).MouseLeave += new System.Windows.Input.MouseEventHandler(this.TheCameraGridObjectView_MouseLeave);

            #line default
            #line hidden

            #line 24 "..\..\..\GridObjects\CameraGridObjectViewOld.xaml"
            ((SolneDor.Controls.CameraGridObjectViewOld)(target)).TouchDown += new System.EventHandler<System.Windows.Input.TouchEventArgs>(this.TheCameraGridObjectView_TouchDown);

            #line default
            #line hidden

            #line 25 "..\..\..\GridObjects\CameraGridObjectViewOld.xaml"
            ((SolneDor.Controls.CameraGridObjectViewOld)(target)).ManipulationStarted += new System.EventHandler<System.Windows.Input.ManipulationStartedEventArgs>(this.TheCameraGridObjectView_ManipulationStarted);

            #line default
            #line hidden

            #line 26 "..\..\..\GridObjects\CameraGridObjectViewOld.xaml"
            ((SolneDor.Controls.CameraGridObjectViewOld)(target)).ManipulationDelta += new System.EventHandler<System.Windows.Input.ManipulationDeltaEventArgs>(this.TheCameraGridObjectView_ManipulationDelta);

            #line default
            #line hidden

            #line 27 "..\..\..\GridObjects\CameraGridObjectViewOld.xaml"
            ((SolneDor.Controls.CameraGridObjectViewOld)(target)).TouchMove += new System.EventHandler<System.Windows.Input.TouchEventArgs>(this.TheCameraGridObjectView_TouchMove);

            #line default
            #line hidden

            #line 28 "..\..\..\GridObjects\CameraGridObjectViewOld.xaml"
            ((SolneDor.Controls.CameraGridObjectViewOld)(target)).TouchUp += new System.EventHandler<System.Windows.Input.TouchEventArgs>(this.TheCameraGridObjectView_TouchUp);

            #line default
            #line hidden

            #line 29 "..\..\..\GridObjects\CameraGridObjectViewOld.xaml"
            ((SolneDor.Controls.CameraGridObjectViewOld)(target)).ManipulationCompleted += new System.EventHandler<System.Windows.Input.ManipulationCompletedEventArgs>(this.TheCameraGridObjectView_ManipulationCompleted);

            #line default
            #line hidden

            #line 31 "..\..\..\GridObjects\CameraGridObjectViewOld.xaml"
            ((SolneDor.Controls.CameraGridObjectViewOld)(target)).PreviewTouchDown += new System.EventHandler<System.Windows.Input.TouchEventArgs>(this.TheCameraGridObjectView_PreviewTouchDown);

            #line default
            #line hidden
            return;
            case 2:
            this.RootGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.PlayerContent = ((System.Windows.Controls.Grid)(target));
            return;
            case 4:
            this.BackgroundImageWaiting = ((SolneDor.Controls.BackgroundImageWaiting)(target));
            return;
            case 5:
            this.TransformBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 6:
            this.RenderFacadeWindow = ((System.Windows.Controls.ContentControl)(target));
            return;
            case 7:
            this.ErrorOverlayWindow = ((System.Windows.Controls.ContentControl)(target));
            return;
            case 8:
            this.PTZControlLayer = ((SolneDor.Controls.PTZContinuesMove)(target));
            return;
            case 9:
            this.ISearchControl = ((SolneDor.Controls.ShapeDrawingControl)(target));
            return;
            case 10:
            this.ZoomControl = ((SolneDor.Controls.ShapeDrawingControl)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
