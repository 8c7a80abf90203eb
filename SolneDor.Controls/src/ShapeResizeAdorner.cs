/*
 * Lets the user resize a FrameworkElement placed on a Canvas by dragging four corner Thumbs. When
 * the adorned element is a Path, the user instead reshapes it by dragging one Thumb per point of
 * its first figure. The Thumbs live in _visualChildren and are positioned in ArrangeOverride. Each
 * corner's DragDelta handler first calls EnforceSize so Width and Height are numbers, then derives
 * a new size from the drag delta. It limits that size to the parent's bounds and, when
 * CheckForChildOverlapping is set, to the largest child size from GetMaximumChildBounds.
 * RearrangeChildren then moves the children of the inner Canvas to follow the dragged edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SolneDor.Controls
{
  public class ShapeResizeAdorner : Adorner
  {
    // Adorner visuals
    private readonly VisualCollection _visualChildren;
    private Thumb _topLeft, _topRight, _bottomLeft, _bottomRight;
    /// <summary>
    /// When true, GetMaximumChildBounds skips every descendant and returns (-1, -1), so the
    /// child-size checks in the drag handlers accept any size.
    /// </summary>
    public bool UseCenterPoint;

    private readonly FrameworkElement _adornedElementParent;

    // Path Adorner variables
    private Dictionary<Thumb, LineSegment> _adornerLineSegmentPairs;
    private Tuple<Thumb, PathFigure> _adornerPathFigureTuple;

    /// <summary>
    /// VisualChildrenCount and GetVisualChild expose _visualChildren to WPF; without them the
    /// Thumbs would not be rendered or receive mouse input.
    /// </summary>
    protected override int VisualChildrenCount
    {
      get
      {
        return _visualChildren.Count;
      }
    }

    protected override Visual GetVisualChild(int index)
    {
      return _visualChildren[index];
    }

    /// <summary>
    /// Picks which of two opposite Canvas offsets a child uses: first when it is a number,
    /// otherwise second with useFirst false, otherwise 0 with useFirst true. Example: Left NaN and
    /// Right 20 give 20 and useFirst false, so the child is treated as right-anchored.
    /// </summary>
    private static double CalculateOffset(double first, double second, out bool useFirst)
    {
      useFirst = true;
      double result;
      if (double.IsNaN(first))
      {
        if (double.IsNaN(second))
        {
          result = 0;
        }
        else
        {
          result = second;
          useFirst = false;
        }
      }
      else
      {
        result = first;
      }

      return result;
    }

    /// <summary>
    /// When true, which is the default, a resize on an axis is applied only if the new size exceeds
    /// the largest Width or Height among the adorned element's descendants.
    /// </summary>
    public bool CheckForChildOverlapping = true;

    public ShapeResizeAdorner(UIElement element) : base(element)
    {
      _visualChildren = new VisualCollection(this);
      var fe = element as FrameworkElement;
      _adornedElementParent = (FrameworkElement)fe.Parent;
      // A Path gets point Thumbs instead of the four corners, and the corner fields stay null;
      // ArrangeOverride branches on the same type test.
      if (element is Path)
      {
        CreatePathAdorners(fe as Path);
        return;
      }

      BuildAdornerCorner(ref _topLeft, Cursors.SizeNWSE);
      BuildAdornerCorner(ref _topRight, Cursors.SizeNESW);
      BuildAdornerCorner(ref _bottomLeft, Cursors.SizeNESW);
      BuildAdornerCorner(ref _bottomRight, Cursors.SizeNWSE);

      _topLeft.DragDelta += HandleTopLeft;
      _topRight.DragDelta += HandleTopRight;
      _bottomRight.DragDelta += HandleBottomRight;
      _bottomLeft.DragDelta += HandleBottomLeft;
    }

    /// <summary>
    /// Only the first figure of the path's PathGeometry is editable: one Thumb moves its StartPoint
    /// and one more per segment moves that segment's end point. Data must be a PathGeometry and
    /// every segment of that figure a LineSegment, since the foreach casts each one. With no
    /// figures no Thumbs are made.
    /// </summary>
    private void CreatePathAdorners(Path path)
    {
      var pathGeometry = path.Data as PathGeometry;
      var figures = pathGeometry.Figures;
      if (figures.Count > 0)
      {
        var pathFigure = figures[0];

        Thumb thumb = null;
        BuildAdornerCorner(ref thumb, Cursors.Cross);
        thumb.DragDelta += HandlePathAdorner;
        _adornerPathFigureTuple = new Tuple<Thumb, PathFigure>(thumb, pathFigure);

        var segementCollection = pathFigure.Segments;
        _adornerLineSegmentPairs = new Dictionary<Thumb, LineSegment>();
        if (segementCollection.Count > 0)
        {
          foreach (LineSegment line in segementCollection)
          {
            Thumb t = null;
            BuildAdornerCorner(ref t, Cursors.Cross);
            t.DragDelta += HandlePathAdorner;
            _adornerLineSegmentPairs.Add(t, line);
          }
        }
      }
    }

    /// <summary>
    /// Moves the point tied to the dragged Thumb by the drag delta. The PathFigure and LineSegment
    /// are the objects inside the Path's geometry, so the shape changes with them. Example:
    /// StartPoint (40, 30) dragged by (5, -2) becomes (45, 28).
    /// </summary>
    private void HandlePathAdorner(object sender, DragDeltaEventArgs args)
    {
      Thumb adornerThumb = sender as Thumb;
      if (adornerThumb != null)
      {
        // figure
        if (_adornerPathFigureTuple.Item1 == adornerThumb)
        {
          var pathFigure = _adornerPathFigureTuple.Item2;
          pathFigure.StartPoint =
              new Point(pathFigure.StartPoint.X + args.HorizontalChange, pathFigure.StartPoint.Y + args.VerticalChange);
        }
        else // line segment
        {
          var lineSegment = _adornerLineSegmentPairs[adornerThumb];
          if (lineSegment != null)
          {
            lineSegment.Point =
                new Point(lineSegment.Point.X + args.HorizontalChange, lineSegment.Point.Y + args.VerticalChange);
          }
        }
      }
    }

    /// <summary>
    /// Centers every Thumb on the point or corner it controls by offsetting its rectangle by half
    /// its size.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize)
    {
      // Prepare size of adorned element and adorner
      var elementWidth = AdornedElement.DesiredSize.Width;
      var elementHeigth = AdornedElement.DesiredSize.Height;
      var adornerWidth = this.DesiredSize.Width;
      var adornerHeigth = this.DesiredSize.Height;

      if (AdornedElement is Path)
      {
        var pathAdorner = _adornerPathFigureTuple.Item1;
        var pathFigure = _adornerPathFigureTuple.Item2;

        // Example: a 10x10 Thumb for StartPoint (40, 30) is arranged at (35, 25).
        pathAdorner.Arrange(new Rect(pathFigure.StartPoint.X - pathAdorner.Width / 2,
                                     pathFigure.StartPoint.Y - pathAdorner.Height / 2,
                                     pathAdorner.Width, pathAdorner.Height));
        foreach (var lineSegmentPair in _adornerLineSegmentPairs)
        {
          var lineSegmentAdorner = lineSegmentPair.Key;
          var lineSegment = lineSegmentPair.Value;

          lineSegmentAdorner.Arrange(new Rect(lineSegment.Point.X - lineSegmentAdorner.Width / 2,
                                              lineSegment.Point.Y - lineSegmentAdorner.Height / 2,
                                              lineSegmentAdorner.Width, lineSegmentAdorner.Height));
        }
      }
      else
      {
        // Corner rectangles use this adorner's own DesiredSize as the Thumb size. Example: a
        // 200x100 element with a 10x10 desired size puts the top-right Thumb at (195, -5).
        _topLeft.Arrange(new Rect(-adornerWidth / 2, -adornerHeigth / 2, adornerWidth, adornerHeigth));
        _topRight.Arrange(new Rect(elementWidth - adornerWidth / 2, -adornerHeigth / 2, adornerWidth, adornerHeigth));
        _bottomLeft.Arrange(new Rect(-adornerWidth / 2, elementHeigth - adornerHeigth / 2, adornerWidth, adornerHeigth));
        _bottomRight.Arrange(new Rect(elementWidth - adornerWidth / 2, elementHeigth - adornerHeigth / 2, adornerWidth,
                                      adornerHeigth));
      }

      return finalSize;
    }

    /// <summary>
    /// Does nothing when the Thumb already exists. A new Thumb is a 10x10 half-transparent gray
    /// square, added to _visualChildren so it is drawn and hit-tested; callers attach DragDelta
    /// themselves.
    /// </summary>
    private void BuildAdornerCorner(ref Thumb corner, Cursor customCursor)
    {
      if (corner != null)
      {
        return;
      }

      corner = new Thumb
      {
        Cursor = customCursor
      };
      corner.Height = corner.Width = 10;
      corner.Opacity = 0.5;
      corner.Background = new SolidColorBrush(Colors.Gray);

      _visualChildren.Add(corner);
    }

    /// <summary>
    /// Dragging the top-left Thumb left or up, with a negative change, widens or heightens the
    /// element while its right and bottom edges stay put. Width is handled first, then height; a
    /// height step that would push the top above 0 returns without changing height.
    /// </summary>
    private void HandleTopLeft(object sender, DragDeltaEventArgs args)
    {
      var adornedElement = AdornedElement as FrameworkElement;
      var adorner = sender as Thumb;
      if (adornedElement == null || adorner == null)
      {
        return;
      }

      EnforceSize(adornedElement);

      // Ensure that the Width and Height are properly initialized after the resize.
      var previousWidth = adornedElement.Width;
      // Width shrinks by the drag delta but never below the Thumb's desired width, and Left moves
      // by the width gained so the right edge stays fixed. Example: Width 200, Left 50 and a drag
      // of -10 give width 210 and Left 40.
      var newWidth = Math.Max(adornedElement.Width - args.HorizontalChange, adorner.DesiredSize.Width);
      var tmpLeft = Canvas.GetLeft(adornedElement) - (newWidth - previousWidth);

      // When the new left edge would fall below 0, the width change is dropped for this event.
      if (tmpLeft < 0)
      {
        tmpLeft = 0;
      }
      else
      {
        // Children are shifted only when the resize is applied so that they keep their place
        // relative to the fixed edges.
        if (CheckForChildOverlapping)
        {
          // Children are moved together with the size change, so when the check rejects the new
          // width neither happens.
          var maxWidthHeight = GetMaximumChildBounds();
          if (newWidth > maxWidthHeight.Item1)
          {
            RearrangeChildren(args.HorizontalChange, 0, true, true);
            adornedElement.Width = newWidth;
            Canvas.SetLeft(adornedElement, tmpLeft);
          }
        }
        else
        {
          RearrangeChildren(args.HorizontalChange, 0, true, true);
          adornedElement.Width = newWidth;
          Canvas.SetLeft(adornedElement, tmpLeft);
        }
      }

      var previousHeight = adornedElement.Height;
      var newHeight = Math.Max(adornedElement.Height - args.VerticalChange, adorner.DesiredSize.Height);
      // Same rule as the width: Top moves up by the height gained so the bottom edge stays fixed.
      var tmpTop = Canvas.GetTop(adornedElement) - (newHeight - previousHeight);

      if (tmpTop < 0)
      {
        tmpTop = 0;
        return;
      }

      if (CheckForChildOverlapping)
      {
        var maxWidthHeight = GetMaximumChildBounds();
        if (newHeight > maxWidthHeight.Item2)
        {
          RearrangeChildren(0, args.VerticalChange, true, true);
          adornedElement.Height = newHeight;
          Canvas.SetTop(adornedElement, tmpTop);
        }
      }
      else
      {
        RearrangeChildren(0, args.VerticalChange, true, true);
        adornedElement.Height = newHeight;
        Canvas.SetTop(adornedElement, tmpTop);
      }
    }

    /// <summary>
    /// The top-right Thumb grows width to the right with Left fixed, limited so the right edge
    /// stays within the visual parent's ActualWidth, and grows height upward as in HandleTopLeft.
    /// </summary>
    private void HandleTopRight(object sender, DragDeltaEventArgs args)
    {
      var adornedElement = AdornedElement as FrameworkElement;
      var adorner = sender as Thumb;
      if (adornedElement == null || adorner == null)
      {
        return;
      }

      EnforceSize(adornedElement);

      var parent = VisualTreeHelper.GetParent(adornedElement) as FrameworkElement;
      if (parent != null)
      {
        double parentWidth = parent.ActualWidth;
        // Ensure that the Width and Height are properly initialized after the resize.
      
        var newWidth = Math.Max(adornedElement.Width + args.HorizontalChange, adorner.DesiredSize.Width);
        double tmpLeft = Canvas.GetLeft(adornedElement);
        var tmpRight = tmpLeft + newWidth;

        if (CheckForChildOverlapping)
        {
          var maxWidthHeight = GetMaximumChildBounds();
          if (newWidth > maxWidthHeight.Item1)
          {
            // Example: parent width 500, Left 400, Width 90 and a drag of +20 give newWidth 110
            // and a right edge of 510, so Width becomes 100.
            if (tmpRight <= parentWidth)
            {
              adornedElement.Width = newWidth;
            }
            else
            {
              adornedElement.Width = parentWidth - tmpLeft;
            }
          }
        }
        else
        {
          if (tmpRight <= parentWidth)
          {
            adornedElement.Width = newWidth;
          }
          else
          {
            adornedElement.Width = parentWidth - tmpLeft;
          }
        }
      }

      var previousHeight = adornedElement.Height;
      var newHeight = Math.Max(adornedElement.Height - args.VerticalChange, adorner.DesiredSize.Height);
      var tmpTop = Canvas.GetTop(adornedElement) - (newHeight - previousHeight);
      if (tmpTop < 0)
      {
        tmpTop = 0;
        return;
      }

      // This runs before the child-size check on the height, and only when the new top is not
      // negative.
      RearrangeChildren(args.HorizontalChange, args.VerticalChange, false, true);
      if (CheckForChildOverlapping)
      {
        var maxWidthHeight = GetMaximumChildBounds();
        if (newHeight > maxWidthHeight.Item2)
        {
          adornedElement.Height = newHeight;
          Canvas.SetTop(adornedElement, tmpTop);
        }
      }
      else
      {
        adornedElement.Height = newHeight;
        Canvas.SetTop(adornedElement, tmpTop);
      }
    }

    /// <summary>
    /// The bottom-right Thumb keeps Left and Top fixed and grows both sizes with the drag. It
    /// limits each so the element's right and bottom edges stay inside the visual parent's
    /// ActualWidth and ActualHeight. Children are rearranged first, unconditionally.
    /// </summary>
    private void HandleBottomRight(object sender, DragDeltaEventArgs args)
    {
      var adornedElement = AdornedElement as FrameworkElement;
      var adorner = sender as Thumb;
      if (adornedElement == null || adorner == null)
      {
        return;
      }

      // Ensure that the Width and Height are properly initialized after the resize.
      var parent = adornedElement.Parent;
      EnforceSize(adornedElement);
      RearrangeChildren(args.HorizontalChange, args.VerticalChange, false, false);

      var parent2 = VisualTreeHelper.GetParent(adornedElement) as FrameworkElement;
      if (parent2 != null)
      {
        var parentWidth = parent2.ActualWidth;
        double newWidth = Math.Max(adornedElement.Width + args.HorizontalChange, adorner.DesiredSize.Width);
        double tmpLeft = Canvas.GetLeft(adornedElement);
        var tmpRight = tmpLeft + newWidth;

        if (CheckForChildOverlapping)
        {
          var maxWidthHeight = GetMaximumChildBounds();
          if (newWidth > maxWidthHeight.Item1)
          {
            if (tmpRight <= parentWidth)
            {
              adornedElement.Width = newWidth;
            }
            else
            {
              adornedElement.Width = parentWidth - tmpLeft;
            }
          }
        }
        else
        {
          if (tmpRight <= parentWidth)
          {
            adornedElement.Width = newWidth;
          }
          else
          {
            adornedElement.Width = parentWidth - tmpLeft;
          }
        }

        var parentHeight = parent2.ActualHeight;
        // Example: parent height 300, Top 250, Height 40 and a drag of +20 give a bottom of 310,
        // so Height becomes 50.
        var newHeight = Math.Max(args.VerticalChange + adornedElement.Height, adorner.DesiredSize.Height);
        var tmpTop = Canvas.GetTop(adornedElement);
        var tmpBottom = tmpTop + newHeight;

        if (CheckForChildOverlapping)
        {
          var maxWidthHeight = GetMaximumChildBounds();
          if (newHeight > maxWidthHeight.Item2)
          {
            if (tmpBottom <= parentHeight)
            {
              adornedElement.Height = (newHeight);
            }
            else
            {
              adornedElement.Height = (parentHeight - tmpTop);
            }
          }
        }
        else
        {
          if (tmpBottom <= parentHeight)
          {
            adornedElement.Height = newHeight;
          }
          else
          {
            adornedElement.Height = parentHeight - tmpTop;
          }
        }
      }
    }

    /// <summary>
    /// The bottom-left Thumb grows height downward, limited to the parent's ActualHeight, and width
    /// leftward as in HandleTopLeft. It returns before the width step when the new Left would be
    /// negative.
    /// </summary>
    private void HandleBottomLeft(object sender, DragDeltaEventArgs args)
    {
      var adornedElement = AdornedElement as FrameworkElement;
      var adorner = sender as Thumb;

      if (adornedElement == null || adorner == null)
      {
        return;
      }

      // Ensure that the Width and Height are properly initialized after the resize.
      EnforceSize(adornedElement);
      RearrangeChildren(args.HorizontalChange, args.VerticalChange, true, false);

      var parent = VisualTreeHelper.GetParent(adornedElement) as FrameworkElement;
      if (parent != null)
      {
        var parentHeight = parent.ActualHeight;
        var newHeight = Math.Max(args.VerticalChange + adornedElement.Height, adorner.DesiredSize.Height);
        var tmpTop = Canvas.GetTop(adornedElement);
        var tmpBottom = tmpTop + newHeight;

        if (CheckForChildOverlapping)
        {
          var maxWidthHeight = GetMaximumChildBounds();
          // Here the child-size check raises newHeight to the tallest child's Height instead of
          // skipping the change. tmpBottom was computed before that raise, so the parent limit
          // below still tests the requested height. Example: tallest child 80 and requested 60
          // give Height 80 when Top plus 60 fits the parent.
          if (newHeight < maxWidthHeight.Item2)
          {
            newHeight = maxWidthHeight.Item2;
          }
          else
          {
            adornedElement.Height = newHeight;
          }
        }

        if (tmpBottom > parentHeight)
        {
          adornedElement.Height = parentHeight - tmpTop;
        }
        else
        {
          adornedElement.Height = newHeight;
        }
      }

      var previousWidth = adornedElement.Width;
      var newWidth = Math.Max(adornedElement.Width - args.HorizontalChange, adorner.DesiredSize.Width);
      var tmpLeft = Canvas.GetLeft(adornedElement) - (newWidth - previousWidth);
      if (tmpLeft < 0)
      {
        tmpLeft = 0;
        return;
      }

      if (CheckForChildOverlapping)
      {
        var maxWidthHeight = GetMaximumChildBounds();
        if (newWidth > maxWidthHeight.Item1)
        {
          adornedElement.Width = newWidth;
          Canvas.SetLeft(adornedElement, tmpLeft);
        }
      }
      else
      {
        adornedElement.Width = newWidth;
        Canvas.SetLeft(adornedElement, tmpLeft);
      }
    }

    /// <summary>
    /// Width and Height are NaN while the element sizes itself, and NaN minus a delta stays NaN, so
    /// the current DesiredSize is written in first for the handlers' arithmetic. Double.Equals
    /// treats NaN as equal to NaN, unlike ==. When the visual parent is a Canvas, MaxWidth and
    /// MaxHeight are capped to its current size.
    /// </summary>
    private void EnforceSize(FrameworkElement adornedElement)
    {
      if (adornedElement.Width.Equals(double.NaN))
      {
        adornedElement.Width = adornedElement.DesiredSize.Width;
      }

      if (adornedElement.Height.Equals(double.NaN))
      {
        adornedElement.Height = adornedElement.DesiredSize.Height;
      }

      var parent = VisualTreeHelper.GetParent(this.AdornedElement) as Canvas;
      if (parent != null)
      {
        adornedElement.MaxHeight = parent.ActualHeight;
        adornedElement.MaxWidth = parent.ActualWidth;
      }
    }

    /// <summary>
    /// Moves each child of the Canvas found inside the adorned element so it follows the resize;
    /// fromLeft and fromTop say which edges are being dragged. A child anchored to a dragged edge
    /// has its offset corrected by the change, never below 0. A child anchored to the opposite edge
    /// is only pushed inward when the element shrinks and the child already reaches the moving
    /// edge.
    /// </summary>
    private void RearrangeChildren(double horizontalChange, double verticalChange, bool fromLeft, bool fromTop)
    {
      var canvas = this.AdornedElement.GetVisualDescendent<Canvas>();
      if (canvas != null)
      {
        // Each child is cast to FrameworkElement, so the Canvas must hold only FrameworkElements.
        foreach (FrameworkElement child in canvas.Children)
        {
          var left = Canvas.GetLeft(child);
          var top = Canvas.GetTop(child);
          var right = Canvas.GetRight(child);
          var bottom = Canvas.GetBottom(child);

          bool useLeft;
          var horizontalOffset = CalculateOffset(left, right, out useLeft);

          bool useTop;
          var verticalOffset = CalculateOffset(top, bottom, out useTop);

          if (useLeft)
          {
            if (fromLeft)
            {
              // Example: a left-edge drag of -10 widens the element by 10, so a child at Left 30
              // goes to Left 40 and keeps its distance from the fixed right edge.
              horizontalOffset -= horizontalChange;
              if (horizontalOffset < 0)
              {
                horizontalOffset = 0;
              }

              Canvas.SetLeft(child, horizontalOffset);
            }
            else
            {
              // A diffSize of 0 or less means the child reaches the right edge; it is pulled left
              // only while that edge moves left with a negative change.
              var diffSize = (canvas.ActualWidth - (left + child.ActualWidth));
              if (horizontalChange < 0 && diffSize <= 0)
              {
                 horizontalOffset += horizontalChange;
                Canvas.SetLeft(child, horizontalOffset);
              }
            }
          }
          else
          {
            if (!fromLeft)
            {
              horizontalOffset += horizontalChange;
              if (horizontalOffset < 0)
              {
                horizontalOffset = 0;
              }

              Canvas.SetRight(child, horizontalOffset);
            }
            else
            {
              // A right-anchored child during a left-edge drag is pushed rightward only when the
              // left edge moves right with a positive change and the child already reaches it.
              var diffSize = (canvas.ActualWidth - (right + child.ActualWidth));
              if (horizontalChange > 0 && diffSize <= 0)
              {
                horizontalOffset -= horizontalChange;
                Canvas.SetRight(child, horizontalOffset);
              }
            }
          }

          // Vertical handling mirrors the horizontal one, with Top and Bottom in place of Left and
          // Right.
          if (useTop)
          {

            if (fromTop)
            {
              verticalOffset -= verticalChange;
              if (verticalOffset < 0)
              {
                verticalOffset = 0;
              }

              Canvas.SetTop(child, verticalOffset);
            }
            else
            {
              var diffSize = (canvas.ActualHeight - (top + child.ActualHeight));
              if (verticalChange < 0 && diffSize <= 0)
              {
                verticalOffset += verticalChange;
                Canvas.SetTop(child, verticalOffset);
              }
            }
          }
          else
          {
            if (!fromTop)
            {
              verticalOffset += verticalChange;
              if (verticalOffset < 0)
              {
                verticalOffset = 0;
              }

              Canvas.SetBottom(child, verticalOffset);
            }
            else
            {
              var diffSize = (canvas.ActualHeight - (bottom + child.ActualHeight));
              if (verticalChange > 0 && diffSize <= 0)
              {
                verticalOffset -= verticalChange;
                Canvas.SetBottom(child, verticalOffset);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns the largest Width and Height over all FrameworkElement descendants of the adorned
    /// element. Auto sizes are NaN and never compare greater, so they are ignored. With no
    /// explicitly sized descendant the result stays (-1, -1), which any positive size passes.
    /// </summary>
    private Tuple<double, double> GetMaximumChildBounds()
    {
      var descendents = this.AdornedElement.GetVisualDescendents<FrameworkElement>().ToList();
      double maxWidth = -1.0d;
      double maxHeight = -1.0d;
      foreach (var child in descendents)
      {
        // Hacky way of getting the center point
        if (!UseCenterPoint)
        {
          var childWidth = child.Width;
          var childHeight = child.Height;
          if (childWidth > maxWidth)
          {
            maxWidth = childWidth;
          }

          if (childHeight > maxHeight)
          {
            maxHeight = childHeight;
          }
        }
      }

      return new Tuple<double, double>(maxWidth, maxHeight);
    }
  }
}
