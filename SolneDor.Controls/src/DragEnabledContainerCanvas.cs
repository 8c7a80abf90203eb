using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml;
using SolneDor.Base;

namespace SolneDor.Controls
{
  [SuppressMessage("ReSharper", "InconsistentNaming")]
  public class DragEnabledContainerCanvas : Canvas
  {
    #region Private member and constants

    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DragEnabledContainerCanvas));
    #endregion

    #region Constructor
    public DragEnabledContainerCanvas()
    {
      // The transparent brush makes empty areas of the canvas hit-testable, so mouse presses on
      // blank space still reach this canvas instead of passing through.
      Background = new SolidColorBrush(Colors.Transparent);
    }
    #endregion

    #region Static Method

    #region OnDependencyPropertiesChange

    /// <summary>
    /// Moves the CollectionChanged subscription from the old collection to the new one, so a
    /// replaced collection no longer edits the canvas. A null new value only unsubscribes and
    /// leaves the current children in place.
    /// </summary>
    private static void OnBindableChildrenChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
    {
      if (source is DragEnabledContainerCanvas)
      {
        var me = source as DragEnabledContainerCanvas;

        if (args.OldValue != null)
          (args.OldValue as ObservableCollection<FrameworkElement>).CollectionChanged
            -= me.BindableChildrenCollectionChanged;

        if (args.NewValue != null)
        {
          (args.NewValue as ObservableCollection<FrameworkElement>).CollectionChanged
            += me.BindableChildrenCollectionChanged;
          // A freshly assigned collection raises no Add events for the items it already holds, so
          // the children are rebuilt from it once here.
          me.UpdateChildrenFromBindableChildren();
        }
      }
    }

    /// <summary>
    /// Hides the interaction adorners when mouse events start being ignored
    /// </summary>

    private static void OnIgnoreMouseEventsChanged(DependencyObject source,
                                                   DependencyPropertyChangedEventArgs args)
    {
      if (source is DragEnabledContainerCanvas me && (bool)args.NewValue)
      {
        me.HideAdorners();
      }
    }
    #endregion

    /// <summary>
    /// Calculates one offset. If the first parameter isn't a number,
    /// then it returns the second instead.
    /// </summary>
    private static double CalculateOffset(double first, double second,
                                          out bool useFirst)
    {
      useFirst = true;
      double output;

      if (double.IsNaN(first))
      {
        if (double.IsNaN(second))
        {
          output = 0;
        }
        else
        {
          output = second;
          useFirst = false;
        }
      }
      else
        output = first;

      return output;
    }
    #endregion

    #region Maintenance of Attached Properties of UIElements
    /// <summary>
    /// Get CanItemBeDragged property value.
    /// </summary>
    public static bool GetCanItemBeDragged(DependencyObject obj)
    {
      return (bool)obj.GetValue(CanItemBeDraggedProperty);
    }

    /// <summary>
    /// Set the CanItemBeDragged property on an element.
    /// </summary>
    public static void SetCanItemBeDragged(DependencyObject obj, bool value)
    {
      obj.SetValue(CanItemBeDraggedProperty, value);
    }

    /// <summary>
    /// Get the CanItemBeResized property value.
    /// </summary>
    public static bool GetCanItemBeResized(DependencyObject obj)
    {
      return (bool)obj.GetValue(CanItemBeResizedProperty);
    }

    /// <summary>
    /// Set the CanItemBeResized property value
    /// </summary>
    public static void SetCanItemBeResized(DependencyObject obj, bool value)
    {
      obj.SetValue(CanItemBeResizedProperty, value);
    }

    /// <summary>
    /// Get MaintainItemOnDeletion property value.
    /// </summary>
    public static bool GetMaintainItemOnDeletion(DependencyObject obj)
    {
      return (bool)obj.GetValue(MaintainItemOnDeletionProperty);
    }

    /// <summary>
    /// Set the MaintainItemOnDeletion property on an element.
    /// </summary>
    public static void SetMaintainItemOnDeletion(DependencyObject obj, bool value)
    {
      obj.SetValue(MaintainItemOnDeletionProperty, value);
    }

    /// <summary>
    /// Get NeedsToHandleEvents property value.
    /// </summary>
    public static bool GetNeedsToHandleEvents(DependencyObject obj)
    {
      return (bool)obj.GetValue(NeedsToHandleEventsProperty);
    }

    /// <summary>
    /// Set the NeedsToHandleEvents property on an object.
    /// </summary>
    public static void SetNeedsToHandleEvents(DependencyObject obj, bool value)
    {
      obj.SetValue(NeedsToHandleEventsProperty, value);
    }
    #endregion

    #region Dependency Properties

    public static readonly DependencyProperty IsDraggingEnabledProperty =
        DependencyProperty.Register("IsDraggingEnabled", typeof(bool), typeof(DragEnabledContainerCanvas),
                                    new UIPropertyMetadata(false));
    public static readonly DependencyProperty IsDraggingLimitedToBoundsProperty =
        DependencyProperty.Register("IsDraggingLimitedToBounds", typeof(bool), typeof(DragEnabledContainerCanvas),
                                    new UIPropertyMetadata(true));
    public static readonly DependencyProperty IsResizingEnabledProperty =
        DependencyProperty.Register("IsResizingEnabled", typeof(bool), typeof(DragEnabledContainerCanvas),
                                    new UIPropertyMetadata(false));
    public static readonly DependencyProperty IsHistoryItemEnabledProperty =
        DependencyProperty.Register("IsHistoryItemEnabled", typeof(bool), typeof(DragEnabledContainerCanvas),
                                    new UIPropertyMetadata(false));
    public static readonly DependencyProperty BindableChildrenProperty =
        DependencyProperty.Register("BindableChildren", typeof(ObservableCollection<FrameworkElement>),
                                    typeof(DragEnabledContainerCanvas),
                                    new UIPropertyMetadata(OnBindableChildrenChanged));
    /// <summary>
    /// Dependency property that defines behavior when mouse events should be ignored
    /// for example during Controller Gesture mode
    /// </summary>
    public static readonly DependencyProperty IgnoreMouseEventsProperty =
        DependencyProperty.Register("IgnoreMouseEvents", typeof(bool), typeof(DragEnabledContainerCanvas),
                                    new UIPropertyMetadata(false, OnIgnoreMouseEventsChanged));
    /// <summary>
    /// Dependency property referring to setting for MapElementViewModel to use
    /// center point for item positioning calculation
    /// </summary>
    public static readonly DependencyProperty UseCenterPointForItemPositioningProperty =
        DependencyProperty.Register("UseCenterPointForItemPositioning", typeof(bool), typeof(DragEnabledContainerCanvas),
                                    new UIPropertyMetadata(false));
    #endregion

    #region Attached Properties of UIElements

    /// <summary>
    /// this property refers to a value which allows an item
    /// to be dragged around on a canvas. this is an attached property.
    /// </summary>
    public static readonly DependencyProperty CanItemBeDraggedProperty =
        DependencyProperty.RegisterAttached("CanItemBeDragged", typeof(bool), typeof(DragEnabledContainerCanvas),
                                            new UIPropertyMetadata(true));
    /// <summary>
    /// this property refers to a value which allows an item
    /// to be resized on a canvas. this is an attached property.
    /// </summary>
    public static readonly DependencyProperty CanItemBeResizedProperty =
        DependencyProperty.RegisterAttached("CanItemBeResized", typeof(bool), typeof(DragEnabledContainerCanvas),
                                            new UIPropertyMetadata(true));
    /// <summary>
    /// this property refers to a value that instructs whether an element
    /// should be removed when the binding collection changes,
    /// it is used with bindable children
    /// </summary>
    public static readonly DependencyProperty MaintainItemOnDeletionProperty =
        DependencyProperty.RegisterAttached("MaintainItemOnDeletion", typeof(bool),
                                            typeof(DragEnabledContainerCanvas), new UIPropertyMetadata(false));
    /// <summary>
    /// this property gets the attached object that refers to whether or not
    /// an element needs to handle events when clicked by the dragging system
    /// </summary>
    public static readonly DependencyProperty NeedsToHandleEventsProperty =
        DependencyProperty.RegisterAttached("NeedsToHandleEvents", typeof(bool), typeof(DragEnabledContainerCanvas),
                                            new UIPropertyMetadata(false));
    #endregion

    #region properties
    /// <summary>
    /// holds a refrence to the element being dragged
    /// </summary>
    private UIElement _elementToBeDraggedProperty;

    /// <summary>
    /// holds a reference to the element being dragged. the dragging actually is accomplished
    /// by setting Canvas.LeftProperty to this property and when setting it, we capture the mouse.
    /// </summary>

    public UIElement ElementToBeDragged
    {
      // Returns null whenever dragging is disabled, even if a field value is still held, so
      // callers see no drag target while the feature is off.
      get
      {
        if (IsDraggingEnabled)
        {
          return _elementToBeDraggedProperty;
        }
        return null;
      }
      protected set
      {
        // The previous element's mouse capture is released before it is replaced, so at most one
        // child holds capture from this canvas.
        if (ElementToBeDragged != null) //release previous item
        {
          ElementToBeDragged.ReleaseMouseCapture();
        }

        if (!IsDraggingEnabled)
        {
          _elementToBeDraggedProperty = null;
        }
        else
        if (value != null)
        {
          // An element that opts out through CanItemBeDragged is never stored or captured, so a
          // press on it leaves no drag target.
          if (GetCanItemBeDragged(value))
          {
            _elementToBeDraggedProperty = value;
            // Capturing the mouse keeps move and up events coming to the element while the cursor
            // is outside it, so a fast drag does not lose the element.
            _elementToBeDraggedProperty.CaptureMouse();
          }
          else
          {
            _elementToBeDraggedProperty = null;
          }
        }
        else
        {
          _elementToBeDraggedProperty = null;
        }
      }
    }

    /// <summary>
    /// holds a reference to the history item container and its children
    /// </summary>
    private UIElement HistoryElement { get; set; }

    /// <summary>
    /// holds a reference to the adorner layer for the container so that
    /// we can show resizing handles for an item
    /// </summary>
    private AdornerLayer AdornerLayer
    {
      get
      {
        return (AdornerLayer.GetAdornerLayer(this));
      }
    }
    private Point _originalCursorLocation;
    private double _originalHorizontalOffset;
    private double _originalVerticalOffset;
    private bool _alignLeft;
    private bool _alignTop;
    /// <summary>
    /// Set only after the mouse-down setup has finished. Moves are ignored until then.
    /// </summary>
    private bool _isDraggingInProgress = false;
    #endregion

    #region Properties
    /// <summary>
    /// indicates whether dragging is enabled at all for this canvas
    /// </summary>
    public bool IsDraggingEnabled
    {
      get
      {
        return ((bool)GetValue(IsDraggingEnabledProperty));
      }
      set
      {
        SetValue(IsDraggingEnabledProperty, value);
      }
    }

    /// <summary>
    /// indicates whether the dragging of an element on this canvas should
    /// all bed limited to its bounds
    /// </summary>
    public bool IsDraggingLimitedToBounds
    {
      get
      {
        return ((bool)GetValue(IsDraggingLimitedToBoundsProperty));
      }
      set
      {
        SetValue(IsDraggingLimitedToBoundsProperty, value);
      }
    }
    /// <summary>
    /// indicates whether resizing is enabled at all for this canvas
    /// </summary>
    public bool IsResizingEnabled
    {
      get
      {
        return ((bool)GetValue(IsResizingEnabledProperty));
      }
      set
      {
        SetValue(IsResizingEnabledProperty, value);
      }
    }

    /// <summary>
    /// indicates whether the history option is set
    /// </summary>
    public bool IsHistoryItemEnabled
    {
      get
      {
        return ((bool)GetValue(IsHistoryItemEnabledProperty));
      }
      set
      {
        SetValue(IsHistoryItemEnabledProperty, value);
      }
    }
    public ObservableCollection<FrameworkElement> BindableChildren
    {
      get
      {
        return ((ObservableCollection<FrameworkElement>)GetValue(BindableChildrenProperty));
      }
      set
      {
        SetValue(BindableChildrenProperty, value);
      }
    }

    /// <summary>
    /// Property referring to ignoring mouse events for example MapTool is active and we do not react
    /// on any our own mouse events
    /// </summary>
    public bool IgnoreMouseEvents
    {
      get
      {
        return ((bool)GetValue(IgnoreMouseEventsProperty));
      }
      set
      {
        SetValue(IgnoreMouseEventsProperty, value);
      }
    }

    /// <summary> 
    /// Property referring to setting for MapElementViewModel to use
    /// center point for item positioning calculation
    /// </summary>
    public bool UseCenterPointForItemPositioning
    {
      get { return ((bool)GetValue(UseCenterPointForItemPositioningProperty)); }
      set { SetValue(UseCenterPointForItemPositioningProperty, value); }
    }
    #endregion

    #region Events Overridden

    /// <summary>
    /// Handles the mouse button down event. Determines if there is a drag start point
    /// </summary>
    protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
    {
      // While mouse events are ignored, no drag, history copy or adorner is started.
      if (IgnoreMouseEvents) return;

      // ignore right-click Mouse events
      if (e.LeftButton != MouseButtonState.Pressed)
        return;


      // Adorners from an earlier selection are cleared on every left press, before it is known
      // whether this press hits a child.
      HideAdorners();

      var visualTreeAncestorOfOriginalSource =
        (e.OriginalSource as DependencyObject).GetVisualAncestor<DragEnabledContainerCanvas>();

      // Nested canvases both see the preview event. The inner canvas handles presses inside it,
      // and the outer canvas backs off unless the press hit a canvas directly.
      if (visualTreeAncestorOfOriginalSource != null &&
          !(e.OriginalSource is DragEnabledContainerCanvas) && visualTreeAncestorOfOriginalSource != this)
      {
        // The deepest DragEnabledContainerCanvas is not this instance.
        // This means that another canvas-like component somewhere visually
        // deeper in the tree is in charge of handling the mouse event.
        // Except if the deepest ancestor is the DragEnabledContainerCanvas that
        // had the original source.
        return;
      }

      base.OnPreviewMouseDown(e);

      // Reset first so moves cannot act on a stale drag if setup ends early below.
      _isDraggingInProgress = false;
      _originalCursorLocation = e.GetPosition(this);

      // set the item being dragged
      ElementToBeDragged = FindDirectCanvasChild(e.OriginalSource as DependencyObject, this);

      if (ElementToBeDragged == null)
      {
        return;
      }
      // The copy is made by round-tripping through XAML, so it holds only the state XamlWriter can
      // serialize. It is sent to the back at half opacity so the item appears to stay behind at
      // its starting point.
      if (IsHistoryItemEnabled)
      {
        //Clone history element for visualization
        // saving it as a copy on the canvas
        var copyXaml = XamlWriter.Save(ElementToBeDragged);
        var textReader = new StringReader(copyXaml);
        var xmlReader = XmlReader.Create(textReader);
        HistoryElement = (UIElement)XamlReader.Load(xmlReader);
        HistoryElement.Opacity = .5;
        Children.Add(HistoryElement);
        SendToBack(HistoryElement, this);
      }

      if (IsResizingEnabled)
      {
        ShowAdornerOnSelectedElement();
      }

      double leftOffset, topOffset, rightOffset, bottomOffset;

      leftOffset = GetLeft(ElementToBeDragged);
      topOffset = GetTop(ElementToBeDragged);
      rightOffset = GetRight(ElementToBeDragged);
      bottomOffset = GetBottom(ElementToBeDragged);

      // Elements anchored by Right or Bottom keep that anchor. The flags record which edge to
      // write during the move.
      _originalHorizontalOffset = CalculateOffset(leftOffset, rightOffset, out _alignLeft);
      _originalVerticalOffset = CalculateOffset(topOffset, bottomOffset, out _alignTop);

      // only mark the event as handled if the element
      // has said they want to handle their own events when a drag occurs
      // this lets the control decide when it should be dragged and
      // when the mouse should be used for other purposes (selection)
      e.Handled = FindElementThatNeedsToHandleEvents(e.OriginalSource as DependencyObject) == null;


      _isDraggingInProgress = true;

      // Dragged items are raised above their siblings, and others are shifted down to keep the
      // order.
      BringToFront(ElementToBeDragged, this);
    }

    /// <summary>
    /// Handles the mouse button move event. if in a drag we update its position,
    /// including making sure it is contained in its bounds
    /// </summary>
    protected override void OnPreviewMouseMove(MouseEventArgs e)
    {
      if (IgnoreMouseEvents) return;

      base.OnPreviewMouseMove(e);

      if (ElementToBeDragged == null || !_isDraggingInProgress)
      {
        return;
      }

      // Measured with infinite size so the element reports its natural size before the bounds
      // check.
      ElementToBeDragged.Measure(new Size(
          double.PositiveInfinity, double.PositiveInfinity));
      var point = e.GetPosition(this);
      double actualHorizontalOffset, actualVerticalOffset;

      // With a Right anchor, moving right shrinks the offset, so the cursor delta is subtracted.
      // For example, right 50 and a 10 px move right gives right 40.
      if (_alignLeft)
        actualHorizontalOffset = _originalHorizontalOffset + (point.X - _originalCursorLocation.X);
      else
        actualHorizontalOffset = _originalHorizontalOffset - (point.X - _originalCursorLocation.X);

      if (_alignTop)
        actualVerticalOffset = _originalVerticalOffset + (point.Y - _originalCursorLocation.Y);
      else
        actualVerticalOffset = _originalVerticalOffset - (point.Y - _originalCursorLocation.Y);

      if (IsDraggingLimitedToBounds)
      {
        // make sure we find nearest point on a bounds if cursor
        // moves out of perimeter of canvas
        var surroundingBox = GetSurroundingBoundingBox(actualHorizontalOffset, actualVerticalOffset);
        var centerVertical = 0.0;
        var centerHorizontal = 0.0;
        // In center mode the item may overhang each edge by half its size, as its center is kept
        // inside. For example, a 40-wide item may reach left -20.
        if (UseCenterPointForItemPositioning)
        {
          centerHorizontal = surroundingBox.Width / 2; //add element width if we are using center point
          centerVertical = surroundingBox.Height / 2; //add element height if we are using center point
        }

        var over = surroundingBox.Left < (0 - centerHorizontal);
        var under = surroundingBox.Right > ActualWidth + centerHorizontal;

        // The clamp value depends on the anchor. A Right-anchored item pushed past the left edge
        // gets right = canvas width minus item width.
        if (over)
          actualHorizontalOffset = _alignLeft ? 0 - centerHorizontal : ActualWidth - surroundingBox.Width + centerHorizontal;
        else if (under)
          actualHorizontalOffset = _alignLeft ? ActualWidth - surroundingBox.Width + centerHorizontal : 0 - centerHorizontal;

        over = surroundingBox.Top < (0 - centerVertical);
        under = surroundingBox.Bottom > ActualHeight + centerVertical;

        if (over)
          actualVerticalOffset = _alignTop ? 0 - centerVertical : ActualHeight - surroundingBox.Height + centerVertical;
        else if (under)
          actualVerticalOffset = _alignTop ? ActualHeight - surroundingBox.Height + centerVertical : 0 - centerVertical;
      }

      // position item
      if (_alignLeft)
        SetLeft(ElementToBeDragged, actualHorizontalOffset);
      else
        SetRight(ElementToBeDragged, actualHorizontalOffset);

      if (_alignTop)
        SetTop(ElementToBeDragged, actualVerticalOffset);
      else
        SetBottom(ElementToBeDragged, actualVerticalOffset);
    }

    /// <summary>
    /// Handles the mouse button up event and clears the drag start point
    /// </summary>
    protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
    {
      if (IgnoreMouseEvents) return;

      base.OnPreviewMouseUp(e);

      // The copy is taken out of Children, but the HistoryElement reference stays set.
      if (IsHistoryItemEnabled && HistoryElement != null)
      {
        // remove the history copy
        Children.Remove(HistoryElement);
      }

      // Clearing the drag target also releases mouse capture through the setter.
      ElementToBeDragged = null;
    }
    #endregion

    #region helpers
    /// <summary>
    /// Shows an adorner on the selected element
    /// </summary>
    private void ShowAdornerOnSelectedElement()
    {
      if (AdornerLayer != null && ElementToBeDragged != null && GetCanItemBeResized(ElementToBeDragged))
      {
        AdornerLayer.Add(new ShapeResizeAdorner(ElementToBeDragged));
      }
    }


    /// <summary>
    /// Hides all currently visible adorners
    /// </summary>
    private void HideAdorners()
    {
      if (AdornerLayer != null)
      {
        // Only the first adorner on each child is removed, which matches the single resize adorner
        // added per selection.
        foreach (UIElement wayPoint in Children)
        {
          var adorners = AdornerLayer.GetAdorners(wayPoint);
          if (adorners != null && adorners.Length > 0)
          {
            AdornerLayer.Remove(adorners[0]);
          }
        }
      }
    }

    /// <summary>
    /// Finds the parent object of a given dependency object that matches the type of
    /// the filter
    /// </summary>
    /// <param name="child">The child element to start at</param>
    /// <param name="parent">The parent container</param>
    /// <returns>a child object directly contained in the parent</returns>
    private UIElement FindDirectCanvasChild(DependencyObject child, Panel parent)
    {
      // Walks upward, through the visual tree for visuals and the logical tree otherwise, until it
      // reaches an element that is a direct child of the panel. It returns null if there is none,
      // for example on a press on the canvas background.
      while (child != null)
      {
        if (child is UIElement ele && parent.Children.Contains(ele))
          break;

        if (child is Visual || child is Visual3D)
          child = VisualTreeHelper.GetParent(child);
        else
          child = LogicalTreeHelper.GetParent(child);
      }

      return child as UIElement;
    }

    /// <summary>
    /// Tests the start of the visual tree to see if it has been marked with NeedsToHandleEvents
    /// </summary>
    private UIElement FindElementThatNeedsToHandleEvents(DependencyObject start)
    {
      UIElement output = null;

      while (start != null)
      {
        // we need to handle the event ourselves if the selected item
        // tells us to
        if (start is UIElement ele && GetNeedsToHandleEvents(start))
        {
          output = ele;
          break;
        }

        if (start is Visual || start is Visual3D)
          start = VisualTreeHelper.GetParent(start);
        else
          start = LogicalTreeHelper.GetParent(start);
      }
      return output;
    }

    /// <summary>
    /// Gets a bounding box if the element was being dragged to a new position
    /// </summary>
    /// <param name="horizontalOffset"></param>
    /// <param name="verticalOffset"></param>
    /// <returns></returns>
    private Rect GetSurroundingBoundingBox(double horizontalOffset, double verticalOffset)
    {
      if (ElementToBeDragged == null) return new Rect();

      var size = ElementToBeDragged.RenderSize;
      double horizontalValue;
      double verticalValue;

      if (_alignLeft)
        horizontalValue = horizontalOffset;
      else
        horizontalValue = ActualWidth - horizontalOffset - size.Width;

      if (_alignTop)
        verticalValue = verticalOffset;
      else
        verticalValue = ActualHeight - verticalOffset - size.Height;
      var output = new Rect(
          new Point(horizontalValue, verticalValue), size);

      return output;
    }

    /// <summary>
    /// Finds the element being dragged based on the elements reported by the event arguments
    /// </summary>
    private UIElement GetElementToBeDragged(MouseButtonEventArgs e)
    {
      // find the element to drag, make sure that it is a direct child of the canvas
      var uie = FindDirectCanvasChild(e.Source as DependencyObject, this);

      // dragging ourselves? see if there is a child
      if (uie is DragEnabledContainerCanvas && !(e.Source is DragEnabledContainerCanvas))
      {
        // find the element to drag, make sure that it is a direct child of the canvas
        uie = FindDirectCanvasChild(e.Source as DependencyObject, uie as Panel);
      }

      return uie;
    }
    #endregion

    #region ZIndex Utility
    /// <summary>
    /// Brings the target element to the front of its neighbors
    /// </summary>
    /// <param name="element">Child element of parent that has been clicked</param>
    /// <param name="parent">Parent element that holds the child used for reference in z-order calculations</param>
    public void BringToFront(UIElement element, Panel parent)
    {
      UpdateZIndex(element, parent, true);
    }

    /// <summary>
    /// Sends the target element to the back of its neighbors
    /// </summary>
    /// <param name="element">Child element of parent that has been clicked</param>
    /// <param name="parent">Parent element that holds the child used for reference in z-order</param>
    public void SendToBack(UIElement element, Panel parent)
    {
      UpdateZIndex(element, parent, false);
    }

    /// <summary>
    /// Updates the z-index
    /// </summary>
    /// <param name="child">The child to update relative to its parent</param>
    /// <param name="parent">The parent of the child</param>
    /// <param name="toFront">Front or back param 1 for true, -1 for false</param>
    private void UpdateZIndex(UIElement child, Panel parent, bool toFront)
    {
      if (child == null || parent == null)
        return;

      if (!parent.Children.Contains(child))
        return;

      // To the front, the child gets Children.Count - 1. To the back, it gets 0.
      var newZ = -1;
      if (toFront)
      {
        foreach (UIElement uie in parent.Children)
          newZ++;
      }
      else
      {
        newZ = 0;
      }

      // get the step value
      var step = newZ == 0 ? 1 : -1;

      // if there is no z-index then put the item on the top
      var top = Panel.GetZIndex(child);

      foreach (UIElement uie in parent.Children)
      {
        // if we are sending to back or bringing to front, we are just going to
        // set the child zIndex and be done with it
        if (uie == child)
        {
          Panel.SetZIndex(child, newZ);
        }
        else
        {
          // for others we are going to do a smattering
          var elementZ = Panel.GetZIndex(uie);

          // decide whether we should update the z-order
          var shouldUpdateZOrder = (toFront && top < elementZ) || (!toFront && (elementZ < top));

          // update zOrder as necessary based on step
          if (shouldUpdateZOrder)
          {
            Panel.SetZIndex(uie, elementZ + step);
          }
        }
      }
    }
    #endregion

    #region Bindable Collection Childrend Helper Methods
    /// <summary>
    /// called when the bindable children collection has changed
    /// this is used internally for adding things on the canvas after the binding
    /// has taken place
    /// </summary>
    private void BindableChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          foreach (FrameworkElement element in e.NewItems)
          {
            AddElement(element);
          }
          break;
        // Removal here ignores MaintainItemOnDeletion, which is honored only on Reset.
        case NotifyCollectionChangedAction.Remove:
          foreach (FrameworkElement element in e.OldItems)
          {
            Children.Remove(element);
          }
          break;
        case NotifyCollectionChangedAction.Replace:
          foreach (FrameworkElement element in e.OldItems)
          {
            Children.Remove(element);
          }
          foreach (FrameworkElement element in e.NewItems)
          {
            AddElement(element);
          }
          break;
        case NotifyCollectionChangedAction.Reset:
          ClearChildren();
          break;
      }
    }


    /// <summary>
    /// Clears the children currently in the canvas that are not
    /// marked to be maintained on deletion
    /// </summary>
    private void ClearChildren()
    {
      var removedChildren = new List<UIElement>();

      foreach (UIElement child in Children)
      {
        if (!GetMaintainItemOnDeletion(child))
        {
          removedChildren.Add(child);
        }
      }

      foreach (var removedChild in removedChildren)
      {
        Children.Remove(removedChild);
      }

    }

    /// <summary>
    /// Updates children collection from bindable children
    /// </summary>
    private void UpdateChildrenFromBindableChildren()
    {
      ClearChildren();

      // rebuild
      if (BindableChildren != null)
      {
        foreach (FrameworkElement felem in BindableChildren)
        {
          AddElement(felem);
        }
      }
    }

    /// <summary>
    /// Adding items to canvas, required for code-behind additions and
    /// also for the adding bindable children to the canvas
    /// </summary>
    private void AddElement(FrameworkElement elem)
    {
      try
      {
        // Two-way bindings require the DataContext to expose CanvasLeft, CanvasTop, ZIndex, Width
        // and Height. Otherwise the bindings fail without an exception.
        if (elem.DataContext != null)
        {
          var leftBinding = new Binding("CanvasLeft") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Source = elem.DataContext };
          var topBinding = new Binding("CanvasTop") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Source = elem.DataContext };
          var zIndexBinding = new Binding("ZIndex") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Source = elem.DataContext };
          var wBinding = new Binding("Width") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Source = elem.DataContext };
          var hBinding = new Binding("Height") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Source = elem.DataContext };

          elem.SetBinding(Canvas.LeftProperty, leftBinding);
          elem.SetBinding(Canvas.TopProperty, topBinding);
          elem.SetBinding(Panel.ZIndexProperty, zIndexBinding);
          elem.SetBinding(FrameworkElement.WidthProperty, wBinding);
          elem.SetBinding(FrameworkElement.HeightProperty, hBinding);
        }

        // Geometry shapes are positioned by their own points, so dragging and resizing are
        // disabled for them.
        if (elem is System.Windows.Shapes.Path || elem is Polygon || elem is System.Windows.Shapes.Line || elem is Polyline)
        {
          SetCanItemBeDragged(elem, false);
          SetCanItemBeResized(elem, false);
        }

        // An element can have only one parent, so it is detached from any previous panel before it
        // is added here.
        if (elem.Parent != null)
        {
          var panel = elem.Parent as Panel;
          panel?.Children.Remove(elem);
        }

        Children.Add(elem);
      }
      catch (Exception ex)
      {
        Log.Warn("AddElement(FrameworkElement)", ex.Message);
      }
    }
    #endregion
  }
}
