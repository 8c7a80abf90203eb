/*
 * Code-behind for the advanced map view. It turns raw mouse and touch input on the map canvas, its
 * grid and its item containers into calls on the AdvancedMapViewModel held in the DataContext,
 * which OnDataContextChanged also caches in _mapViewModelInstance. The mouse-down handlers set
 * _mouseButtonWasPressed and left-button-up clears it, so OnMouseLeave can tell a press that
 * leaves the canvas from an ordinary leave of an icon or polygon. In drawing mode, single presses
 * and moves go to the view model's MouseHandler as positions, and a double press finishes the
 * selected object's polygon. When configuration allows, preview mouse and touch moves over a
 * camera icon drive the application's preview window.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Base.Configuration;
using SolneDor.Controls.ViewModels.Map;
using SolneDor.Controls.ViewModels.Map.Advanced;

namespace SolneDor.Controls.Map
{
    /// <summary>
    ///     Interaction logic for AdvancedMapView.xaml
    /// </summary>
    public partial class AdvancedMapView : UserControl, IDisposable
    {
        /// <summary>
        /// Guards Dispose so that the DataContextChanged handler is removed only once.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Holds the DataContext when it is an AdvancedMapViewModel and null otherwise; it is used
        /// when an item is pressed, to report which map object got focus.
        /// </summary>
        private AdvancedMapViewModel _mapViewModelInstance;
        /// <summary>
        /// True from a mouse press on the map until the left button is released or the pointer
        /// leaves the map canvas; only OnMouseLeave reads it.
        /// </summary>
        private bool _mouseButtonWasPressed;

        public AdvancedMapView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only unhooks DataContextChanged; later calls return early at the _disposed check.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                DataContextChanged -= OnDataContextChanged;
            }

            _disposed = true;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var mapVm = e.NewValue as AdvancedMapViewModel;
            _mapViewModelInstance = mapVm;
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            var iconVm = (sender as FrameworkElement)?.DataContext as IconViewModel;
            iconVm?.AdvancedMapObjectViewModel?.AdvancedMapViewModel?.OnMouseEnterIcon(iconVm.AdvancedMapObjectViewModel);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // While a button is held, leaving a canvas only clears the pressed flag and skips the
            // icon and polygon leave notifications below.
            if (sender is Canvas && _mouseButtonWasPressed)
            {
                OnMouseLeaveCanvas(sender);
                return;
            }

            // The sender's DataContext decides which leave notification runs: an icon reports its
            // map object to the map view model, a polygon view model is told directly, and any
            // other type is ignored.
            object dataContext = (sender as FrameworkElement)?.DataContext;
            (dataContext as IconViewModel)?.AdvancedMapObjectViewModel?.AdvancedMapViewModel?.OnMouseLeaveIcon((dataContext as IconViewModel).AdvancedMapObjectViewModel);
            (dataContext as PolygonViewModel)?.OnMouseLeave();
        }

        private void OnMouseLeaveCanvas(object sender)
        {
            var canvas = sender as Canvas;

            if (canvas == null)
            {
                return;
            }

            // The flag is cleared only for the canvas bound to the map view model itself.
            if (canvas.DataContext is AdvancedMapViewModel)
            {
                _mouseButtonWasPressed = false;
            }
        }

        /// <summary>
        /// Returns the sender only while the left button is down, so other buttons stop the
        /// mouse-down handlers after they have already set focus and the pressed flag.
        /// </summary>
        private FrameworkElement GetControlFromMouseEvent(object sender, MouseButtonEventArgs mouseEvent)
        {
            if (mouseEvent.MouseDevice.LeftButton != MouseButtonState.Pressed)
            {
                return null;
            }

            return sender as FrameworkElement;
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs mouseEvent)
        {
            Focus();
            _mouseButtonWasPressed = true;
            var element = GetControlFromMouseEvent(sender, mouseEvent);

            if (element == null)
            {
                return;
            }

            var mapVm = (AdvancedMapViewModel)DataContext;

            // A second press (ClickCount 2 or more) in drawing mode finishes the polygon; marking
            // it handled keeps the bubbling MouseDown from also seeing this press.
            if (mouseEvent.ClickCount >= 2 && mapVm.IsDrawingModeEnabled)
            {
                OnLeftMouseButtonDoubleClick(mapVm);
                mouseEvent.Handled = true;
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs mouseEvent)
        {
            Focus();
            _mouseButtonWasPressed = true;
            var element = GetControlFromMouseEvent(sender, mouseEvent);

            if (element == null)
            {
                return;
            }

            var mapVm = (AdvancedMapViewModel)DataContext;

            // Only the first press of a click sequence reaches the MouseHandler, with its position
            // relative to the pressed element; the second press of a double click is left to the
            // preview handler.
            if(mouseEvent.ClickCount == 1)
            {
                mapVm.MouseHandler.OnMouseDown(mouseEvent.GetPosition(element));
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Marked handled before any check, so ancestors never receive the move, even when the
            // sender is rejected below.
            e.Handled = true;
            IInputElement inputElement = GetInputElement(sender);

            if (inputElement == null)
            {
                return;
            }

            var mapVm = (AdvancedMapViewModel)DataContext;
            if ( mapVm.IsDrawingModeEnabled)
            {
                mapVm.MouseHandler.OnMouseMove(e.GetPosition(inputElement));
            }
            // The cursor is a cross while drawing and an arrow otherwise; it is not updated when
            // the sender was rejected.
            Cursor = mapVm.IsDrawingModeEnabled ? Cursors.Cross : Cursors.Arrow;
        }
        /// <summary>
        /// Accepts only a Canvas or Grid sender whose DataContext is not the disconnected-item
        /// placeholder; the element returned is the one positions are measured against.
        /// </summary>
        private IInputElement GetInputElement(object sender)
        {
            var canvas = sender as Canvas;
            
            if (canvas != null && !IsItemDisconnected(canvas.DataContext))
            {
                return canvas;
            }
            
            var grid = sender as Grid;
            
            if (grid != null && !IsItemDisconnected(grid.DataContext))
            {
                return grid;
            }
            
            return null;
        }

        private bool IsItemDisconnected(object item)
        {
            // WPF uses this internal placeholder type as the DataContext of an item container that
            // has been removed from its items control; comparing the type name avoids referring to
            // the internal type.
            var type = item.GetType();
            return type.FullName != null && type.FullName.Equals("MS.Internal.NamedObject");
        }

        private static void OnLeftMouseButtonDoubleClick(AdvancedMapViewModel mapVm)
        {
            // Nothing changes unless the first selected object already has a polygon, so drawing
            // mode otherwise stays on.
            if (!mapVm.FirstSelectedObject.HasPolygon)
            {
                return;
            }

            // Drawing mode is switched off before the object is told its polygon is finished.
            mapVm.IsDrawingModeEnabled = false;
            mapVm.FirstSelectedObject.OnPolygonFinished();
        }

        private void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            Focus();
            _mouseButtonWasPressed = false;
        }

        private void OnItemPreviewMouseDown(object sender, MouseButtonEventArgs mouseEvent)
        {
            // Left unhandled so the press still reaches the map's own mouse-down handlers after
            // the focus change.
            mouseEvent.Handled = false;

            var element = sender as FrameworkElement;

            if (element == null)
            {
                return;
            }

            var canvasVm = (AdvancedMapViewModel)DataContext;
            // Focus changes only on a single press outside drawing mode; presses in drawing mode
            // leave the focused object as it is.
            if (mouseEvent.ClickCount == 1 && !canvasVm.IsDrawingModeEnabled)
            {
                var iconVm = element.DataContext as IconViewModel;

                if (iconVm != null)
                {
                    _mapViewModelInstance.OnObjectGotFocus(iconVm.AdvancedMapObjectViewModel);
                }

                var polygonVm = element.DataContext as PolygonViewModel;

                if (polygonVm != null)
                {
                    // Every map object is scanned, and each one whose PolygonViewModel is this
                    // exact instance gets focus, so several matches cause several OnObjectGotFocus
                    // calls.
                    foreach (var obj in _mapViewModelInstance.MapObjectViewModels)
                    {
                        if (obj.PolygonViewModel == polygonVm)
                        {
                            _mapViewModelInstance.OnObjectGotFocus(obj);
                        }
                    }
                }
            }
        }

        private void MainGrid_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            // The camera preview on hover is switched on or off by configuration.
            if (!ConfigurationManager.Conf.EnablePreviewCameraGridObjectsInMaps)
            {
                return;
            }

            // DirectlyOver is the innermost element under the touch point; only an element whose
            // DataContext is an IconViewModel leads to a preview.
            IInputElement element = e.TouchDevice.DirectlyOver;

            if (element == null)
            {
                return;
            }

            IconViewModel iconViewModel = GetDataContextFromElement(element);

            if (iconViewModel == null)
            {
                return;
            }

            // The touch position is taken relative to AdvancedMapUserControl, as on the mouse
            // path.
            PreviewWindowMouseMove(iconViewModel.MapObjectViewModel, e.TouchDevice.GetTouchPoint(AdvancedMapUserControl).Position);
        }

        private IconViewModel GetDataContextFromElement(IInputElement element)
        {
            IconViewModel dataContext = null;
            FrameworkElement frameworkElement = element as FrameworkElement;

            if (frameworkElement != null)
            {
                dataContext = frameworkElement.DataContext as IconViewModel;
            }

            return dataContext;
        }

        private void MainGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!ConfigurationManager.Conf.EnablePreviewCameraGridObjectsInMaps)
            {
                return;
            }

            IInputElement element = e.MouseDevice.DirectlyOver;

            if (element == null)
            {
                return;
            }

            IconViewModel iconViewModel = GetDataContextFromElement(element);

            if (iconViewModel == null)
            {
                return;
            }

            // No preview is driven while the left button is held, as during a drag.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                PreviewWindowMouseMove(iconViewModel.AdvancedMapObjectViewModel, e.GetPosition(AdvancedMapUserControl));
            }
        }

        /// <summary>
        /// Drives the preview only for map objects whose icon is a camera. It passes a live
        /// playback setting built from the object's entity as a VideoSourceEntity, together with
        /// the pointer position and this view.
        /// </summary>
        private void PreviewWindowMouseMove(IMapObjectViewModel advancedMapObjectViewModel, Point mousePosition)
        {
            if (advancedMapObjectViewModel != null)
            {
                if (advancedMapObjectViewModel.IconViewModel.IsCamera == true)
                {
                    ApplicationViewModel.ViewModel.PreviewWindowHandling.PreviewWindowMouseMove(new BusinessLogic.PlaybackSetting(advancedMapObjectViewModel.MapObject.Entity as BusinessLogic.HeavyweightEntities.VideoSourceEntity, Base.StreamMode.Live, 0f, 0, 0), mousePosition, this);
                }
            }
        }
    }
}
