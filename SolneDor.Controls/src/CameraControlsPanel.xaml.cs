/*
 * A WPF panel of camera controls that turns clicks, touches and size changes into calls on the
 * camera and grid view models found in its DataContext. A popup is kept in place by nudging its
 * horizontal offset whenever layout, size, focus, manipulation or window mouse movement changes.
 * When the width is at or below a configured threshold, the layout switches to a condensed set of
 * buttons and a responsive context menu. Two timers close submenus automatically: a dispatcher
 * timer for the eye menu after the mouse leaves the menu, and a 3-second timer for the manual
 * alarm submenu after recording is toggled.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using Timer = System.Timers.Timer;

namespace SolneDor.Controls
{
    using Menu = System.Windows.Controls.Menu;

    /// <summary>
    /// Interaction logic for CameraControlsPanel.xaml
    /// </summary>
    public partial class CameraControlsPanel : UserControl, IDisposable
    {
        static readonly ILogger Log = LoggerFactory.GetLogger(typeof (CameraControlsPanel));

        /// <summary>
        /// Closes the EyeMenuButton submenu when it ticks; InitTimer recreates it on each mouse
        /// leave and Dispose stops and detaches it.
        /// </summary>
        private DispatcherTimer _timer;
        private bool _disposed = false;
        /// <summary>
        /// Window whose MouseMove was subscribed in Loaded, kept so that Unloaded can detach that
        /// same window.
        /// </summary>
        private Window _mouseMoveWindow;

        /// <summary>
        /// Timer for hiding "Manual alarm & Recording" video control comment after some seconds since displaying.
        /// </summary>
        private Timer _manualAlarmRecordingCommentTimer;

        public CameraControlsPanel()
        {
            InitializeComponent();
            // Every layout pass re-nudges the popup; Dispose removes this subscription.
            this.LayoutUpdated += OnLayoutUpdated;
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops.
            if (!_disposed)
            {
                _disposed = true;
                this.LayoutUpdated -= OnLayoutUpdated;
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer.Tick -= Timer_Tick;
                    _timer = null;
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            // Layout passes can move the panel, so the popup is repositioned each time.
            ResetPopUp();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Tick runs on the UI thread, so the submenu can be closed directly.
            this.EyeMenuButton.IsSubmenuOpen = false;
        }

        /// <summary>
        /// Handles the PreviewMouseDoubleClick event of the UserControl.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void UserControl_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The double click is marked handled in the tunnelling phase, so it is not routed
            // further to the panel's children.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the IsearchMenuButton preview mouse down event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void IsearchMenuButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Finds the MenuItem that contains the clicked element; when there is none, the click
            // landed on a MenuItem itself or elsewhere.
            var ancestor = (e.Source as FrameworkElement).GetVisualAncestor<System.Windows.Controls.MenuItem>();
            var cameraGridObjectViewModel = DataContext as CameraGridObjectViewModel;
            var gridObjectViewModel = DataContext as GridObjectViewModel;
            if (cameraGridObjectViewModel == null)
            {
                Log.Warn(nameof(IsearchMenuButton_PreviewMouseDown), @"Grid view model was null.");
                return;
            }
            if (ancestor != null)
            {
                if (ancestor.Parent is System.Windows.Controls.Menu)
                {
                    // Only the top-level item, whose parent is the Menu, toggles iSearch; a nested
                    // item just resynchronises the activation state below.
                    cameraGridObjectViewModel.ToggleISearchCommandHandler();
                }
                cameraGridObjectViewModel.SetISearchActivationState(cameraGridObjectViewModel.ISearch.IsISearchEnabled);
                gridObjectViewModel.IsIsearch = true;
            }
            else if (e.Source is System.Windows.Controls.MenuItem)
            {
                // Any submenu item other than DisableIsearchMenuItem turns iSearch on, while the
                // disable item runs its own command and clears the grid flag.
                if (sender != DisableIsearchMenuItem && e.Source != DisableIsearchMenuItem)
                {
                    cameraGridObjectViewModel.IsIsearch = true;
                    cameraGridObjectViewModel.ToggleISearchCommandHandler();
                }
                else
                {
                    if (DisableIsearchMenuItem != null)
                    {
                        DisableIsearchMenuItem.Command.Execute(null);
                    }
                    cameraGridObjectViewModel.SetISearchActivationState(cameraGridObjectViewModel.ISearch.IsISearchEnabled);
                    gridObjectViewModel.IsIsearch = false;
                }
            }
            // Whichever branch ran, an unchecked button leaves the grid's iSearch flag false.
            if (!this.IsearchMenuButton.IsChecked)
            {
                gridObjectViewModel.IsIsearch = false;
            }
        }

        private void ResetPopUp()
        {
            if (MiniArchivePopup.IsEnabled && MiniArchivePopup.IsOpen)
            {
                // Changing HorizontalOffset makes WPF recompute the popup's placement, so it
                // follows the panel; adding and then subtracting 1.0 leaves the net offset
                // unchanged.
                MiniArchivePopup.HorizontalOffset += 1.0;
                MiniArchivePopup.HorizontalOffset -= 1.0;
            }
        }

        /// <summary>
        /// Handles the SizeChanged event of the UserControl.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs" /> instance containing the event data.</param>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ResetPopUp();
            // The cast truncates the width, so 600.9 is treated as 600.
            UpdateButtonVisibility((int)this.ActualWidth);
        }

        /// <summary>
        /// Updates the visibility of the buttons based on the given width.
        /// </summary>
        /// <param name="actualWidth">The actual width.</param>
        internal void UpdateButtonVisibility(int actualWidth)
        {
            // The comparison is inclusive. If the threshold were 400, a width of 400 would be
            // condensed and a width of 401 would not.
            var isCondensedMode = actualWidth <= ConfigurationManager.Conf.ControlsPanelCondensedWidth;

            this.DefaultButtonsRight.Visibility = Visibility.Visible;
            this.DefaultButtonsLeft.Visibility = isCondensedMode ? Visibility.Collapsed : Visibility.Visible;
            this.PresetListGrid.Visibility = isCondensedMode ? Visibility.Collapsed : Visibility.Visible;
            this.PTZPriorityGrid.Visibility = isCondensedMode ? Visibility.Collapsed : Visibility.Visible;
            this.ResponsiveContextMenu.Visibility = isCondensedMode ? Visibility.Visible : Visibility.Collapsed;
            // The iSearch menu shows only in archive mode, outside the LiveVideoPlayer display
            // mode, and when wider than 600; at exactly 600 it stays collapsed.
            this.ISearchMenu.Visibility = (DataContext as CameraGridObjectViewModel)?.IsArchiveMode == true
                                            && ApplicationViewModel.ViewModel.CurrentDisplayMode != DisplayMode.LiveVideoPlayer
                                          ? (this.ActualWidth <= 600 ? Visibility.Collapsed : Visibility.Visible)
                                          : Visibility.Collapsed;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // While loaded, the window's mouse moves call the popup reposition.
            var win = Window.GetWindow(this);
            if (win != null)
            {
                // Removing the handler before adding it keeps a repeated Loaded event from
                // attaching it twice.
                win.MouseMove -= CameraControlsPanel_MouseMove;
                win.MouseMove += CameraControlsPanel_MouseMove;
                _mouseMoveWindow = win;
            }

            var app = ApplicationViewModel.ViewModel;
            if (app != null)
            {
                //  manual alarm recording should be disabled in live view
                if (app.CurrentDisplayMode == DisplayMode.LiveVideo
                    || app.CurrentDisplayMode == DisplayMode.LiveVideoPlayer)
                {
                    // Only disabling happens here; nothing in this handler enables the item again
                    // in other modes.
                    this.ManualAlarm.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Handles the Unloaded event of the UserControl.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // On unload the window-level mouse handler is removed, and the
            // comment timer is disposed so it cannot fire on a detached panel.
            if (_mouseMoveWindow != null)
            {
                _mouseMoveWindow.MouseMove -= CameraControlsPanel_MouseMove;
                _mouseMoveWindow = null;
            }
            this.DisposeManualAlarmRecordingCommentTimer();
        }

        /// <summary>
        /// Handles the SubmenuOpened event of the TrackingDataMenuItem.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void TrackingDataMenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            var trackingDataViewModel = this.DataContext as CameraGridObjectViewModel;
            if (trackingDataViewModel != null)
            {
                // Bindings are refreshed as the submenu opens, so it shows current tracking data.
                trackingDataViewModel.UpdateTrackingDataBindings();
            }
        }

        private void ArchiveMenuButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a press on the archive button itself, not one routed from its submenu items,
            // switches archive off.
            if (sender != ArchiveMenuButton) return;

            var grid = DataContext as GridObjectViewModel;
            if (ArchiveMenuButton != null && grid != null && ArchiveMenuButton.IsChecked)
            {
                grid.IsArchive = false;
                ArchiveMenuButton.IsChecked = false;
                if (sender == ArchiveMenuButton)
                {
                    // The button's command runs after the flags are cleared, and marking the event
                    // handled stops normal menu handling of this press.
                    ArchiveMenuButton.Command.Execute(null);
                    e.Handled = true;
                }
            }
        }

        private void ArchiveSubMenuButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // This blocks the UI thread for 150 ms before the archive flags are set.
            Thread.Sleep(150);

            var grid = DataContext as GridObjectViewModel;
            if (grid != null)
            {
                grid.IsArchive = true;
                ArchiveMenuButton.IsChecked = true;
            }
        }

        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            var menuItemsViewModel = this.DataContext as CameraGridObjectViewModel;
            if (menuItemsViewModel != null)
            {
                // The view model refreshes the menu item bindings just before the submenu is
                // shown.
                menuItemsViewModel.UpdateMenuItemsDataBindings();
            }
        }

        /// <summary>
        /// Handles the MouseMove event of the UserControl.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Mouse moves inside the panel are marked handled and are not routed further.
            e.Handled = true;
        }

        /// <summary>
        /// Disposes the manual alarm/recording comment remover timer.
        /// </summary>
        private void DisposeManualAlarmRecordingCommentTimer()
        {
            if (_manualAlarmRecordingCommentTimer != null)
            {
                _manualAlarmRecordingCommentTimer.Stop();
                _manualAlarmRecordingCommentTimer.Dispose();
                // Clearing the field lets ManualAlarmButton_Click and the Elapsed handler test for
                // a live timer.
                _manualAlarmRecordingCommentTimer = null;
            }
        }

        private void ManualAlarmButton_Click(object sender, RoutedEventArgs e)
        {
            // A click coming from the comment button inside the submenu must not toggle recording.
            if (e.Source == ManualAlarmCommentButton)
            {
                return;
            }

            var cameraGridObjectViewModel = DataContext as CameraGridObjectViewModel;
            if (cameraGridObjectViewModel == null)
            {
                // hide menu item
                ManualAlarmButton.IsSubmenuOpen = false;
                return;
            }

            cameraGridObjectViewModel.ToggleAlarmRecording();
            // Any earlier timer is disposed first, so a repeated click restarts the 3-second
            // countdown instead of leaving two timers running.
            this.DisposeManualAlarmRecordingCommentTimer();
            _manualAlarmRecordingCommentTimer = new Timer(3000);
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the submenu is closed
            // through the Dispatcher and the timer then disposes itself.
            _manualAlarmRecordingCommentTimer.Elapsed += (obj, evt) =>
            {
                //  hide menu item
                this.Dispatcher.Invoke(() => this.ManualAlarmButton.IsSubmenuOpen = false);
                this.DisposeManualAlarmRecordingCommentTimer();
            };
            _manualAlarmRecordingCommentTimer.Start();
        }

        private void CameraControlsPanel_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            ResetPopUp();
        }

        private void CameraControlsPanel_LayoutUpdated(object sender, EventArgs e)
        {
            ResetPopUp();
        }

        private void CameraControlsPanel_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            ResetPopUp();
        }

        private void CameraControlsPanel_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            ResetPopUp();
        }

        private void CameraControlsPanel_MouseMove(object sender, MouseEventArgs e)
        {
            ResetPopUp();
        }

        private void CameraControlsPanel_GotFocus(object sender, RoutedEventArgs e)
        {
            ResetPopUp();
        }

        private void Menu_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the menu starts a fresh countdown of 5 s when tracking data is shown and 2 s
            // otherwise; entering the menu again stops it, so the submenu stays open.
            InitTimer();
            _timer.Start();
        }

        private void Menu_MouseEnter(object sender, MouseEventArgs e)
        {
            if(_timer!= null)
            {
                _timer.Stop();
            }
        }

        private void InitTimer()
        {
            // The old timer is stopped and detached, so only the newest instance can close the
            // submenu.
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Tick -= Timer_Tick;
            }
            _timer = new DispatcherTimer();
            _timer.Tick += Timer_Tick;
            var trackingDataViewModel = DataContext as CameraGridObjectViewModel;
            if (trackingDataViewModel != null && trackingDataViewModel.TrackingDataShow)
            {
                _timer.Interval = new TimeSpan(0, 0, 5);
            }
            else
            {
                _timer.Interval = new TimeSpan(0, 0, 2);
            }
        }


        private void Button_TouchDown(object sender, TouchEventArgs e)
        { 
            // The handler is shared, so the sender is checked to be a FrameworkElement.
            var element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            // Hidden elements are skipped, and the touch keeps routing normally.
            if (!element.IsVisible)
            {
                return;
            }
            // Capturing the touch device routes later touch events for this contact to the element
            // even when the finger moves off it.
            element.CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }
    }
}
