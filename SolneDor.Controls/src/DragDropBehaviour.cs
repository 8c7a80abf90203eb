/*
 * Attaches WPF drag-and-drop behaviour to any UIElement through attached properties. Setting
 * IsDragSource wires press, release and move handlers: a press stores a DragInfo in one static
 * field, and a move past the system minimum drag distance asks the element's DragHandler (or a
 * DefaultDragHandler) to fill it, then runs DoDragDrop with the data under a custom format.
 * Setting IsDropTarget wires enter, over and drop handlers that build a DropInfo and pass it to
 * the DropHandler or a DefaultDropHandler. ScrollOnDragDrop scrolls an inner ScrollViewer when a
 * drag nears the element's top or bottom edge. All state is static, so only one pending drag is
 * tracked at a time.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Map;
using Configuration = SolneDor.Base.Configuration;

namespace SolneDor.Controls
{
    /// <summary>
    /// Contains all of the attached DependencyProperties the enable drag and drop behaviour.  Use of this
    /// class requires the definition of a XAML namespace such as:
    ///   xmlns:hlp="clr-namespace:SolneDor.Controls;assembly=SolneDor.Controls"
    /// Example of defining an item as a drop target and registering a drop handler:
    /// 	<ListView hlp:DragDropBehaviour.IsDropTarget="True" hlp:DragDropBehaviour.DropHandler="{Binding}"/>
    /// Example of defining an item as a drag source using a custom drag handler:
    /// 	<ListViewItem hlp:DragDropBehaviour.IsDragSource="True" hlp:DragDropBehaviour.DragHandler="{Binding}"/>
    /// </summary>
    public static class DragDropBehaviour
    {
        #region Private members

        /// <summary>
        /// Used only by GetPositionFromMouseEvent to log a warning when the screen-position
        /// conversion fails.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Inside the 10 units nearest the top or bottom edge the scroll speed doubles. Between 10
        /// and ScrollTolerance (30) units it halves. Anywhere within 30 units the list scrolls.
        /// </summary>
        private static readonly double ScrollToleranceIncreaseSpeed = 10;
        private static readonly double ScrollTolerance = 30;
        /// <summary>
        /// Speed starts at 10. Doubling gives 20, 40, 80 and is then clamped to 100. Halving never
        /// goes below 10.
        /// </summary>
        private static readonly double DefaultScrollSpeed = 10;
        private static readonly double MaxScrollSpeed = 100;
        private static readonly double MinScrollSpeed = 10;
        /// <summary>
        /// The speed changes at most once per this interval. This keeps a drag held at the edge
        /// from reaching the maximum within a few DragOver events.
        /// </summary>
        private static readonly TimeSpan ScrollSpeedChangeRate = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Shared by every element with ScrollOnDragDrop, and reset whenever a DragOver does not
        /// scroll.
        /// </summary>
        private static double ScrollSpeed = DefaultScrollSpeed;
        private static DateTime LastScrollSpeedUpdate;
        /// <summary>
        /// Stamped when the drag source's render size differs from the size seen on the previous
        /// press. Desktop drags are ignored for 500 ms afterwards. MinValue means no change has
        /// been recorded yet.
        /// </summary>
        private static DateTime LastSizeChange = DateTime.MinValue;
        /// <summary>
        /// RenderSize seen on the previous press. Size.Empty means no press has happened yet. The
        /// value is shared by all drag sources, so pressing on two elements of different sizes in
        /// turn also stamps a change.
        /// </summary>
        private static Size LastRenderSize = Size.Empty;

        /// <summary>
        /// The pending drag. It is set on press and cleared on release, by a mouse move with the
        /// button up, or after DoDragDrop returns. It is also handed to every DropInfo, so drop
        /// targets see it while a drag from this process is running.
        /// </summary>
        private static DragInfo DragInfo = null;
        /// <summary>
        /// Named data format registered with DataFormats. Dragged data is wrapped under this name,
        /// and drop targets use it whenever no text format is offered.
        /// </summary>
        private static readonly DataFormat Format = DataFormats.GetDataFormat("Solnedor6.DragDropExchangeFormat");
        #endregion Private members

        #region Public attached properties

        /// <summary>
        /// Picks the tunnelling PreviewMouseMove/PreviewTouchMove events over the bubbling
        /// MouseMove/TouchMove events for detecting a drag. It has no effect unless IsDragSource is
        /// also true.
        /// </summary>
        public static readonly DependencyProperty UsePreviewMouseMoveProperty =
            DependencyProperty.RegisterAttached("UsePreviewMouseMove",
            typeof(bool), typeof(DragDropBehaviour), new UIPropertyMetadata(false, UsePreviewMouseMoveChanged));

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource",
            typeof(bool), typeof(DragDropBehaviour), new UIPropertyMetadata(false, IsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget",
            typeof(bool), typeof(DragDropBehaviour), new UIPropertyMetadata(false, IsDropTargetChanged));

        /// <summary>
        /// Has no change callback. It is read from DragInfo.VisualSource only at the moment a drag
        /// starts.
        /// </summary>
        public static readonly DependencyProperty DragHandlerProperty =
            DependencyProperty.RegisterAttached("DragHandler", typeof(DragSource), typeof(DragDropBehaviour));

        /// <summary>
        /// Read from the sender of each drag event, so the handler on the element whose event fires
        /// decides the effects.
        /// </summary>
        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(DropTarget), typeof(DragDropBehaviour));


        public static bool GetIsDropTarget(UIElement target)
        {
            return (bool)target.GetValue(IsDropTargetProperty);
        }

        public static void SetUsePreviewMouseMove(UIElement target, bool value)
        {
            target.SetValue(UsePreviewMouseMoveProperty, value);
        }

        public static bool GetUsePreviewMouseMove(UIElement target)
        {
            return (bool)target.GetValue(UsePreviewMouseMoveProperty);
        }

        #endregion Public attached properties

        #region Accessor methods

        public static void SetIsDropTarget(UIElement target, bool value)
        {
            target.SetValue(IsDropTargetProperty, value);
        }

        public static bool GetIsDragSource(UIElement target)
        {
            return (bool)target.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(UIElement target, bool value)
        {
            target.SetValue(IsDragSourceProperty, value);
        }

        public static void SetDropHandler(UIElement target, DropTarget value)
        {
            target.SetValue(DropHandlerProperty, value);
        }

        public static void SetDragHandler(UIElement target, DragSource value)
        {
            target.SetValue(DragHandlerProperty, value);
        }

        #endregion Accessor methods

        #region Event handlers

        /// <summary>
        /// Combines the new value with the current UsePreviewMouseMove, so both property callbacks
        /// produce the same wiring for the same pair of values.
        /// </summary>
        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = d as UIElement;
            HandleDragSource(uiElement, (bool)e.NewValue, (bool)uiElement.GetValue(UsePreviewMouseMoveProperty));
        }

        /// <summary>
        /// Mirror of IsDragSourceChanged, reading IsDragSource instead.
        /// </summary>
        private static void UsePreviewMouseMoveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = d as UIElement;
            HandleDragSource(uiElement, (bool)uiElement.GetValue(IsDragSourceProperty), (bool)e.NewValue);
        }

        /// <summary>
        /// Always strips every handler first, so toggling either property any number of times never
        /// subscribes twice. For example, with IsDragSource true, switching UsePreviewMouseMove to
        /// true removes the bubbling MouseMove/TouchMove handlers and attaches the preview ones.
        /// When isDragSource is false, the element is left with no drag handlers at all.
        /// </summary>
        private static void HandleDragSource(UIElement uiElement, bool isDragSource, bool usePreviewMouseMove)
        {
            DeregisterAllHandlers(uiElement);
            if (isDragSource)
            {
                RegisterHandlers(uiElement);

                if (usePreviewMouseMove)
                {
                    RegisterPreviewHandlers(uiElement);
                }
                else
                {
                    RegisterDefaultHandlers(uiElement);
                }
            }
        }

        /// <summary>
        /// Press and release are always watched through tunnelling events. A child that handles the
        /// bubbling button events therefore cannot hide a press from drag detection.
        /// </summary>
        private static void RegisterHandlers(UIElement uiElement)
        {
            uiElement.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DragSource_PreviewMouseLeftButtonDown);
            uiElement.PreviewTouchDown += new EventHandler<TouchEventArgs>(DragSource_PreviewTouchDown);
            uiElement.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(DragSource_PreviewMouseLeftButtonUp);
            uiElement.PreviewTouchUp += new EventHandler<TouchEventArgs>(DragSource_PreviewTouchUp);
        }

        private static void RegisterPreviewHandlers(UIElement uiElement)
        {
            uiElement.PreviewMouseMove += new MouseEventHandler(DragSource_PreviewMouseMove);
            uiElement.PreviewTouchMove += new EventHandler<TouchEventArgs>(DragSource_PreviewTouchMove);
        }

        /// <summary>
        /// Uses the same move handlers on bubbling events, so a child that marks the move handled
        /// prevents a drag from starting here.
        /// </summary>
        private static void RegisterDefaultHandlers(UIElement uiElement)
        {
            uiElement.MouseMove += new MouseEventHandler(DragSource_PreviewMouseMove);
            uiElement.TouchMove += new EventHandler<TouchEventArgs>(DragSource_PreviewTouchMove);
        }

        /// <summary>
        /// Removes both the preview and the bubbling move handlers because only one pair was
        /// attached and which one is not tracked. Removing a handler that is not attached does
        /// nothing.
        /// </summary>
        private static void DeregisterAllHandlers(UIElement uiElement)
        {
            uiElement.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
            uiElement.PreviewTouchDown -= DragSource_PreviewTouchDown;
            uiElement.PreviewMouseLeftButtonUp -= DragSource_PreviewMouseLeftButtonUp;
            uiElement.PreviewTouchUp -= DragSource_PreviewTouchUp;

            uiElement.PreviewMouseMove -= DragSource_PreviewMouseMove;
            uiElement.PreviewTouchMove -= DragSource_PreviewTouchMove;

            uiElement.MouseMove -= DragSource_PreviewMouseMove;
            uiElement.TouchMove -= DragSource_PreviewTouchMove;
        }

        /// <summary>
        /// Ties AllowDrop to the handlers. PreviewDragEnter tunnels, but DragOver and Drop bubble,
        /// so a child drop target that handles them stops this element from seeing them.
        /// </summary>
        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = d as UIElement;
            if ((bool)e.NewValue == true)
            {
                uiElement.AllowDrop = true;
                uiElement.PreviewDragEnter += new DragEventHandler(DropTarget_PreviewDragEnter);
                uiElement.DragOver += new DragEventHandler(DropTarget_PreviewDragOver);
                uiElement.Drop += new DragEventHandler(DropTarget_PreviewDrop);
            }
            else
            {
                uiElement.AllowDrop = false;
                uiElement.PreviewDragEnter -= DropTarget_PreviewDragEnter;
                uiElement.DragOver -= DropTarget_PreviewDragOver;
                uiElement.Drop -= DropTarget_PreviewDrop;
            }
        }

        /// <summary>
        /// Compares the sender's current RenderSize with the size from the last press. It only
        /// stamps LastSizeChange when an earlier size exists and differs.
        /// </summary>
        private static void CheckRenderSize(object sender)
        {
            if (sender is UIElement uiElement)
            {
                var currentSize = uiElement.RenderSize;
                if (LastRenderSize != Size.Empty)
                {
                    if (LastRenderSize.Width != currentSize.Width || LastRenderSize.Height != currentSize.Height)
                    {
                        LastSizeChange = DateTime.Now;
                    }
                }

                LastRenderSize = currentSize;
            }
        }

        /// <summary>
        /// The start position is taken in screen coordinates, the same way later mouse moves are
        /// measured, so the two can be compared in DragSource_GeneralMove.
        /// </summary>
        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CheckRenderSize(sender);
            DragInfo = new DragInfo(sender, GetPositionFromMouseEvent(e), e);
        }

        /// <summary>
        /// Converts the mouse position, relative to the event source, to screen coordinates on that
        /// element's dispatcher. If the source is not a UIElement, or the conversion throws, the
        /// exception is logged and the position relative to the root (GetPosition(null)) is
        /// returned instead.
        /// </summary>
        private static Point GetPositionFromMouseEvent(MouseEventArgs e)
        {
            try
            {
                object elem = e.Source;
                if (elem is UIElement uiElem)
                {
                    var position = new Point();
                    // Invoke runs synchronously, so position is assigned before it is returned.
                    uiElem.Dispatcher.Invoke(() => { position = uiElem.PointToScreen(e.GetPosition(uiElem)); });
                    return position;
                }
            }
            catch (Exception ex)
            {
                // this can sometimes lead to a Null-Reference Exception, so we are going to log it and just move on.
                Log.Warn(nameof(GetPositionFromMouseEvent),ex.Message+ex.StackTrace);
            }
            return e.GetPosition(null);

        }

        /// <summary>
        /// Touch uses coordinates relative to the root for both press and move, so these two stay
        /// comparable with each other.
        /// </summary>
        private static void DragSource_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            CheckRenderSize(sender);
            DragInfo = new DragInfo(sender, e.GetTouchPoint(null).Position, e);
        }

        /// <summary>
        /// Lifting the finger cancels the pending drag. Because this is a preview event, it runs
        /// before any child handler.
        /// </summary>
        private static void DragSource_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            DragInfo = null;
        }

        private static void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DragInfo = null;
        }

        /// <summary>
        /// Touch moves are marked handled whenever they pass the product and configuration checks,
        /// even when no drag starts.
        /// </summary>
        private static void DragSource_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            if (ProductInfo.CurrentProduct == Product.Go)
            {
                return;
            }
            if (!Configuration.ConfigurationManager.Conf.InternalDragAndDropEnabled)
            {
                return;
            }
            DragSource_GeneralMove(e.GetTouchPoint(null).Position);
            e.Handled = true;
        }

        /// <summary>
        /// A move with the left button up clears DragInfo. A release that this element never saw,
        /// such as one outside it, therefore still cancels the pending drag.
        /// </summary>
        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (ProductInfo.CurrentProduct == Product.Go)
            {
                return;
            }
            if (!Configuration.ConfigurationManager.Conf.InternalDragAndDropEnabled)
            {
                return;
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                try
                {
                    DragSource_GeneralMove(GetPositionFromMouseEvent(e));
                }
                catch (System.InvalidOperationException) { }
            }
            else
            {
                DragInfo = null;
            }
        }

        /// <summary>
        /// Repeats the product and configuration checks because both the mouse and touch paths call
        /// it. Nothing happens unless a press has stored DragInfo.
        /// </summary>
        private static void DragSource_GeneralMove(Point position)
        {
            if (ProductInfo.CurrentProduct == Product.Go)
            {
                return;
            }
            if (!Configuration.ConfigurationManager.Conf.InternalDragAndDropEnabled)
            {
                return;
            }
            if (DragInfo != null)
            {
                // No drag starts from a MapViewModel source that has lasso mode on outside config
                // mode.
                var mapItem = DragInfo.SourceItem as MapViewModel;
                if (mapItem != null)
                {
                    if (!mapItem.IsConfigMode && mapItem.LassoModeEnabled)
                    {
                        return;
                    }
                }
                // On Desktop, a move 300 ms after a recorded size change is ignored, while one 600
                // ms after it proceeds. A press that detected a resize therefore cannot start a
                // drag for half a second.
                if (ProductInfo.CurrentProduct == Product.Desktop && (DateTime.Now - LastSizeChange < TimeSpan.FromMilliseconds(500)))
                {
                    // we want to ignore all Drag-Events where the window-size is currently changing
                    return;
                }

                Point dragStartPosition = DragInfo.DragStartPosition;
                // Either axis alone is enough. For example, a move of 0 in X and more than
                // MinimumVerticalDragDistance in Y starts a drag.
                if (Math.Abs(position.X - dragStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - dragStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // The handler is expected to fill DragInfo.Effects and DragInfo.Data. Without
                    // an attached DragHandler, a new DefaultDragHandler is used for each attempt.
                    DragSource dragHandler = (DragSource)DragInfo.VisualSource.GetValue(DragHandlerProperty);
                    if (dragHandler != null)
                    {
                        dragHandler.StartDrag(DragInfo);
                    }
                    else
                    {
                        new DefaultDragHandler().StartDrag(DragInfo);
                    }
                    // If the handler leaves Effects at None or Data null, DragInfo is kept and
                    // each further move past the threshold asks the handler again. DoDragDrop
                    // blocks until the drop or cancel, and DragInfo is cleared only afterwards, so
                    // drop targets in this process still see it during the drag.
                    if (DragInfo.Effects != DragDropEffects.None && DragInfo.Data != null)
                    {
                        DataObject data = new DataObject(Format.Name, DragInfo.Data);
                        DragDrop.DoDragDrop(DragInfo.VisualSource, data, DragInfo.Effects);
                        DragInfo = null;
                    }
                }
            }
        }

        /// <summary>
        /// Entering runs the full DragOver logic so the effects and cursor are correct from the
        /// first moment.
        /// </summary>
        private static void DropTarget_PreviewDragEnter(object sender, DragEventArgs e)
        {
            DropTarget_PreviewDragOver(sender, e);
        }

        /// <summary>
        /// Scans the offered formats, including auto-convertible ones, in the order the data object
        /// lists them. It stops at the first that is Text, UnicodeText or StringFormat, so the data
        /// object's order decides which of the three wins. The DropInfo receives the static
        /// DragInfo, which is null when no drag from this process is pending.
        /// </summary>
        private static void DropTarget_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (!Configuration.ConfigurationManager.Conf.InternalDragAndDropEnabled)
            {
                return;
            }


            var allFormats = e.Data.GetFormats(true);
            DropInfo dpInfo;
            string dataType = string.Empty;
            foreach (var formatt in allFormats)
            {
                if (formatt.Equals(DataFormats.Text))
                {
                    dataType = DataFormats.Text;
                    break;
                }
                if (formatt.Equals(DataFormats.UnicodeText))
                {
                    dataType = DataFormats.UnicodeText;
                    break;
                }
                if (formatt.Equals(DataFormats.StringFormat))
                {
                    dataType = DataFormats.StringFormat;
                    break;
                }
            }
            // An empty dataType means no text format was found, so the drop is described with the
            // custom exchange format instead.
            if (!string.IsNullOrWhiteSpace(dataType))
            {
                dpInfo = new DropInfo(sender, e, DragInfo, dataType);
                dpInfo.IsText = true;
                // Auto-conversion is allowed. Data that is not a string leaves Text null while
                // IsText stays true.
                dpInfo.Text = e.Data.GetData(dataType, true) as string;
            }
            else
            {
                dpInfo = new DropInfo(sender, e, DragInfo, Format.Name);
            }

            DropTarget dropHandler = (DropTarget)((UIElement)sender).GetValue(DropHandlerProperty);
            if (dropHandler != null)
            {
                dropHandler.DragOver(dpInfo);
            }
            else
            {
                new DefaultDropHandler().DragOver(dpInfo);
            }

            // Copies the handler's decision back to WPF, which uses it for the cursor. Marking the
            // event handled stops ancestors' DragOver handlers from overriding it.
            e.Effects = dpInfo.Effects;
            e.Handled = true;
        }

        /// <summary>
        /// Uses the same format detection as DropTarget_PreviewDragOver, but calls Drop on the
        /// handler and leaves e.Effects unset.
        /// </summary>
        private static void DropTarget_PreviewDrop(object sender, DragEventArgs e)
        {
            if (!Configuration.ConfigurationManager.Conf.InternalDragAndDropEnabled)
            {
                return;
            }
            var allFormats = e.Data.GetFormats(true);
            DropInfo dpInfo;
            string dataType = string.Empty;
            foreach (var formatt in allFormats)
            {
                if (formatt.Equals(DataFormats.Text))
                {
                    dataType = DataFormats.Text;
                    break;
                }
                if (formatt.Equals(DataFormats.UnicodeText))
                {
                    dataType = DataFormats.UnicodeText;
                    break;
                }
                if (formatt.Equals(DataFormats.StringFormat))
                {
                    dataType = DataFormats.StringFormat;
                    break;
                }
            }
            if (!string.IsNullOrWhiteSpace(dataType))
            {
                dpInfo = new DropInfo(sender, e, DragInfo, dataType);
                dpInfo.IsText = true;
                dpInfo.Text = e.Data.GetData(dataType, true) as string;
            }
            else
            {
                dpInfo = new DropInfo(sender, e, DragInfo, Format.Name);
            }

            DropTarget dropHandler = (DropTarget)((UIElement)sender).GetValue(DropHandlerProperty);
            if (dropHandler != null)
            {
                dropHandler.Drop(dpInfo);
            }
            else
            {
                new DefaultDropHandler().Drop(dpInfo);
            }

            e.Handled = true;
        }
        #endregion Event handlers

        #region Scroll on DragDrop

        /// <summary>
        /// Both accessors throw ArgumentNullException for a null object instead of failing inside
        /// GetValue.
        /// </summary>
        public static bool GetScrollOnDragDrop(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            return (bool)obj.GetValue(ScrollOnDragDropProperty);
        }

        public static void SetScrollOnDragDrop(DependencyObject obj, bool value)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            obj.SetValue(ScrollOnDragDropProperty, value);
        }

        public static readonly DependencyProperty ScrollOnDragDropProperty =
            DependencyProperty.RegisterAttached("ScrollOnDragDrop",
                                                typeof(bool), typeof(DragDropBehaviour),
                                                new PropertyMetadata(false, OnScrollOnDragDropChange));

        /// <summary>
        /// Only FrameworkElements are supported, since ActualHeight is needed. The handler is
        /// always removed before being re-added, so repeated true values never subscribe twice, and
        /// the shared speed restarts at its default.
        /// </summary>
        private static void OnScrollOnDragDropChange(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var elem = obj as FrameworkElement;
            if (elem == null)
                return;

            var enabled = (bool)e.NewValue;

            ResetScrollSpeed();
            Unsubscribe(elem);

            if (enabled)
                Subscribe(elem);
        }

        private static void Unsubscribe(FrameworkElement element)
        {
            // PreviewDragOver tunnels, so scrolling still happens when a child drop target handles
            // the bubbling DragOver.
            element.PreviewDragOver -= OnElementPreviewDragOver;
        }

        private static void Subscribe(FrameworkElement element)
        {
            element.PreviewDragOver += OnElementPreviewDragOver;
        }

        /// <summary>
        /// Doubles and clamps, for example 10, 20, 40, 80, then 100. Calls within a second of the
        /// last change are ignored.
        /// </summary>
        private static void IncreaseScrollSpeed()
        {
            if (DateTime.Now - LastScrollSpeedUpdate < ScrollSpeedChangeRate)
                return;

            ScrollSpeed *= 2;
            ScrollSpeed = Math.Min(ScrollSpeed, MaxScrollSpeed);
            LastScrollSpeedUpdate = DateTime.Now;
        }

        /// <summary>
        /// Halves and clamps, for example 100, 50, 25, 12.5, then 10.
        /// </summary>
        private static void DecreaseScrollSpeed()
        {
            if (DateTime.Now - LastScrollSpeedUpdate < ScrollSpeedChangeRate)
                return;

            ScrollSpeed /= 2;
            ScrollSpeed = Math.Max(ScrollSpeed, MinScrollSpeed);
            LastScrollSpeedUpdate = DateTime.Now;
        }

        /// <summary>
        /// Also stamps the time, so the first speed change after a reset must wait a full second.
        /// </summary>
        private static void ResetScrollSpeed()
        {
            LastScrollSpeedUpdate = DateTime.Now;
            ScrollSpeed = DefaultScrollSpeed;
        }

        /// <summary>
        /// Example for an element 200 high: Y=5 raises the speed and scrolls up, and Y=20 lowers it
        /// and scrolls up. Y=185 lowers it and scrolls down, Y=195 raises it and scrolls down, and
        /// Y=100 does not scroll and resets the speed. On an element shorter than 60, both bands
        /// can hold at once, and both branches run in one call.
        /// </summary>
        private static void OnElementPreviewDragOver(object obj, DragEventArgs e)
        {
            var elem = obj as FrameworkElement;
            if (elem == null)
            {
                ResetScrollSpeed();
                return;
            }

            // Searches the element's descendants, not the element itself, for the first
            // ScrollViewer.
            var scroll = GetFirstVisualChild<ScrollViewer>(elem);
            if (scroll == null)
            {
                ResetScrollSpeed();
                return;
            }

            var point = e.GetPosition(elem);

            // scroll up
            var toleranceUp = ScrollToleranceIncreaseSpeed;
            var tolerance = ScrollTolerance;

            bool scrolled = false;

            // update scrollspeed
            if (point.Y < toleranceUp)
            {
                IncreaseScrollSpeed();
            }
            else if (point.Y < tolerance)
            {
                DecreaseScrollSpeed();
            }

            if (point.Y < tolerance)
            {
                var y = ScrollSpeed;
                // Each DragOver in the band moves the offset by the current speed, so scrolling
                // continues as long as DragOver keeps firing.
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - y);
                scrolled = true;
            }

            // scroll down
            if (point.Y > elem.ActualHeight - toleranceUp)
            {
                IncreaseScrollSpeed();
            }
            else if (point.Y > elem.ActualHeight - tolerance)
            {
                DecreaseScrollSpeed();
            }

            if (point.Y > elem.ActualHeight - tolerance)
            {
                var y = ScrollSpeed;
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset + y);
                scrolled = true;
            }

            // reset if we didnt scroll
            if (!scrolled)
            {
                ResetScrollSpeed();
            }
        }

        /// <summary>
        /// Depth-first, pre-order search. Each child is tested before its own children, so the
        /// first match in visual-tree order wins. The result is null when obj is null or nothing
        /// matches.
        /// </summary>
        private static T GetFirstVisualChild<T>(DependencyObject obj)
            where T : DependencyObject
        {
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                    if (child is T)
                    {
                        return (T)child;
                    }

                    T childOfChild = GetFirstVisualChild<T>(child);

                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }

            return null;
        }
        #endregion Scroll on DragDrop
    }

    /// <summary>
    /// Describes a dragged entity by installation, ID, name and type. DraggedObject is excluded
    /// from serialization, so only the identifying fields survive it and DraggedObject comes back
    /// null.
    /// </summary>
    [Serializable]
    public class DragDropObject
    {
        #region Public properties

        /// <summary>
        /// Installation-ID of the dragged entity.
        /// </summary>
        public Guid InstallationID;

        /// <summary>
        /// Name of the dragged entity.
        /// </summary>
        public string EntityName;

        /// <summary>
        /// ID of the dragged entity.
        /// </summary>
        public long EntityID;

        /// <summary>
        /// Type of the dragged entity.
        /// </summary>
        public EntityType EntityType;

        /// <summary>
        /// The dragged object.
        /// </summary>
        [NonSerialized]
        public object DraggedObject;

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Fills sentinel values: an empty Guid, an empty name, ID -1, and an EntityType cast from
        /// -1, which need not be a named member.
        /// </summary>
        public DragDropObject()
        {
            InstallationID = Guid.Empty;
            EntityName = "";
            EntityID = -1;
            EntityType = (EntityType)(int)-1;
            DraggedObject = null;
        }

        /// <summary>
        /// Copies the identifying fields and keeps a reference to the entity itself. A null entity
        /// throws on the first member access.
        /// </summary>
        public DragDropObject(HeavyweightEntity entity)
        {
            InstallationID = entity.InstallationID;
            EntityName = entity.Name;
            EntityID = entity.ID;
            EntityType = entity.Type;
            DraggedObject = entity;
        }

        #endregion Public methods
    }
}
