/*
 * Lets the user draw rectangles, ellipses, straight lines, freehand polygons, polylines and paths
 * with the mouse. Each drawn element is paired with a UniversalShape whose points are fractions of
 * CurrentWidth and CurrentHeight. A mouse press creates the element through
 * SetCurrentShapeToBeDrawn and adds it at once, mouse moves reshape it through UpdateCurrentShape,
 * and a release, or a double click for polylines and paths, finishes it. Drawing steps and
 * view-model changes rewrite the relative points, and SizeChanged rebuilds every element from
 * those points at the new size. UpdateShapeAppearance restyles the shapes and, in perspectival
 * mode, adds dashed guide lines tagged true, which counting, styling and rebuilding all skip.
 */
namespace SolneDor.Controls
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Ink;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Media.Effects;
  using System.Windows.Shapes;

  using Base;

  /// <summary>
  /// Overrides the inherited mouse handlers, SizeChanged, UpdateRelativeData and the delete-command
  /// handler. The element collections, CurrentWidth, CurrentHeight and IgnoreElementChanges it
  /// works with come from AbstractShapeDrawingControlViewModel.
  /// </summary>
  public class ShapeDrawingControlViewModel : AbstractShapeDrawingControlViewModel
  {
    #region Static Fields

    /// <summary>
    /// Dependency property behind IsHitTestEnabled, registered so it can take part in WPF binding;
    /// its default is false.
    /// </summary>
    public static readonly DependencyProperty IsHitTestEnabledProperty = DependencyProperty.Register(
      "IsHitTestEnabled",
      typeof(bool),
      typeof(ShapeDrawingControlViewModel),
      new UIPropertyMetadata(false));

    /// <summary>
    /// Dependency property behind CurrentCursor, default Arrow; UpdateCurrentCursor switches it
    /// between Arrow and Cross whenever the drawing mode is set, so a bound view follows the mode.
    /// </summary>
    public static readonly DependencyProperty CurrentCursorProperty = DependencyProperty.Register(
      "CurrentCursor",
      typeof(Cursor),
      typeof(ShapeDrawingControlViewModel),
      new UIPropertyMetadata(Cursors.Arrow));

    #endregion

    #region Fields

    /// <summary>
    /// Border color and thickness are applied by UpdateShapeAppearance to every styled shape except
    /// lines and polylines, which take their stroke from LineColorsList or DefaultShapeColor
    /// instead.
    /// </summary>
    private Color _defaultShapeBorderColorProperty = Colors.Black;
    private double _defaultShapeBorderStrokeThicknessProperty = 1.0;
    /// <summary>
    /// Fill for shapes that have no entry in _shapeColorMapping, and also the stroke of a line or
    /// polyline whose position has no color in LineColorsList.
    /// </summary>
    private Color _defaultShapeColorProperty = Colors.LimeGreen;
    /// <summary>
    /// Pointer position at the press that started the drawing; UpdateCurrentShape measures
    /// rectangles and ellipses from this corner.
    /// </summary>
    private double _initialPositionX;

    private double _initialPositionY;

    /// <summary>
    /// Element being drawn paired with its relative UniversalShape; it is reset to null when a
    /// shape is finished, so null means no drawing is in progress.
    /// </summary>
    private Tuple<FrameworkElement, object> _currentShapeToBeDrawn;

    /// <summary>
    /// View model for the shape in progress; it is handed to the element as DataContext only for
    /// rectangles and ellipses, which are sized through its CanvasLeft, CanvasTop, Width and
    /// Height.
    /// </summary>
    private ShapeViewModel _currentShapeViewModel;

    /// <summary>
    /// Last segment of the path being drawn: mouse moves drag its end point, and each further press
    /// replaces it with a newly appended segment.
    /// </summary>
    private LineSegment _currentLineSegment;

    /// <summary>
    /// Segment list of the path's single figure, kept so later presses can append to it.
    /// </summary>
    private PathSegmentCollection _currentPathSegments;

    /// <summary>
    /// True while a path or polyline is being drawn over several presses; it is set in
    /// SetCurrentShapeToBeDrawn and cleared by a double click or by SetCurrentDrawingMode.
    /// </summary>
    private bool _multiLineDrawingEnabled;

    /// <summary>
    /// One-shot fill for the next new shape. Transparent means no override, and
    /// MouseLeftButtonDownHandler resets it to Transparent after each shape it creates.
    /// </summary>
    private Color _currentShapeColorProperty = Colors.Transparent;

    /// <summary>
    /// A single effect instance shared by every shape: a white glow of radius 15 with zero depth,
    /// so it spreads evenly around the outline instead of falling to one side.
    /// </summary>
    private System.Windows.Media.Effects.DropShadowEffect _dropShadow = new System.Windows.Media.Effects.DropShadowEffect
      {
        ShadowDepth = 0.0,
        BlurRadius = 15.0,
        Color = Colors.White
      };

    /// <summary>
    /// Per-shape fill overrides keyed by element reference; UpdateShapeAppearance prefers these
    /// over DefaultShapeColor. Dictionary.Add throws for a key already present.
    /// </summary>
    private Dictionary<Shape, Color> _shapeColorMapping = new Dictionary<Shape, Color>();

    /// <summary>
    /// Cursor given to finished shapes; see ShapeSelectionCursor.
    /// </summary>
    private Cursor _shapeSelectionCursorProperty = Cursors.Hand;

    /// <summary>
    /// Tuple of the clicked shape, or null when nothing is selected; MouseLeftButtonUpHandler does
    /// nothing while this is set.
    /// </summary>
    public Tuple<FrameworkElement, object> CurrentSelectedShape;

    /// <summary>
    /// When true and the list holds exactly two rectangles, UpdateShapeAppearance adds four dashed
    /// lines joining their corners.
    /// </summary>
    public bool IsPerspectivalDrawingEnabled = false;

    /// <summary>
    /// Opacity that marks the selected shape; every other shape goes back to ShapeOpacity.
    /// </summary>
    public double SelectedShapeOpacity = 0.75;

    /// <summary>
    /// -1 stands for unset; the ShapeOpacity getter then reports 0.5.
    /// </summary>
    private double _shapeOpacityProperty = -1;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Both collections are created before SetCurrentDrawingMode runs, so the mode starts as None
    /// and the cursor as Arrow.
    /// </summary>
    public ShapeDrawingControlViewModel()
    {
      ElementsToBeDrawn = new System.Collections.ObjectModel.ObservableCollection<Tuple<FrameworkElement, object>>();
      FrameworkElementsToBeDrawn = new System.Collections.ObjectModel.ObservableCollection<FrameworkElement>();
      // The delete command ignores its parameter and removes whatever CurrentSelectedShape holds.
      this.DeleteSelectedShapeCommand = new RelayCommand(param => this.DeleteSelectedShapeCommandHandler());
      this.SetCurrentDrawingMode(ShapeType.None);
    }

    #endregion

    #region Public Events

    /// <summary>
    /// Raised without arguments; listeners read CurrentSelectedShape to learn which shape was hit.
    /// </summary>
    public event Action ElementSelected;

    /// <summary>
    /// Raised on every deselect, and also by both delete methods even when nothing was selected.
    /// </summary>
    public event Action ElementDeselected;

    #endregion
    #region Public Properties

    public bool IsHitTestEnabled
    {
      get => (bool)this.GetValue(IsHitTestEnabledProperty);
      set => this.SetValue(IsHitTestEnabledProperty, value);
    }

    /// <summary>
    /// Counts user shapes only: an element tagged true is a perspective guide line. The cast
    /// expects a bool Tag on every element that has one.
    /// </summary>
    public int ShapeCount => ElementsToBeDrawn.Count(element => element.Item1.Tag == null || !((bool)element.Item1.Tag));

    /// <summary>
    /// The setter is protected; outside code changes the mode through SetCurrentDrawingMode, which
    /// checks it against the supported modes.
    /// </summary>
    public ShapeType CurrentDrawingMode { get; protected set; }

    /// <summary>
    /// Flag set of allowed modes, written only by SetSupportedDrawingModes.
    /// </summary>
    private ShapeType SupportedDrawingModesProperty { get; set; }

    /// <summary>
    /// The setter restyles every shape, so a new cursor shows on existing shapes at once.
    /// </summary>
    private Cursor ShapeSelectionCursor
    {
      get => this._shapeSelectionCursorProperty;
      set
      {
        this._shapeSelectionCursorProperty = value;
        UpdateShapeAppearance();
      }
    }

    public Cursor CurrentCursor
    {
      get => (Cursor) this.GetValue(CurrentCursorProperty);
      set => this.SetValue(CurrentCursorProperty, value);
    }

    /// <summary>
    /// Stroke colors for lines and polylines, indexed by the element's position in
    /// ElementsToBeDrawn rather than by a count of lines: with [Rectangle, Line] the line takes
    /// index 1. A null or too short list falls back to DefaultShapeColor.
    /// </summary>
    public List<Color> LineColorsList { get; set; }

    /// <summary>
    /// Setting this does not restyle anything; the value is read only when the next shape is
    /// created.
    /// </summary>
    public Color CurrentShapeColor
    {
      get => this._currentShapeColorProperty;
      set => this._currentShapeColorProperty = value;
    }

    /// <summary>
    /// This setter and the two after it each call UpdateShapeAppearance, which restyles every
    /// non-guide shape right away.
    /// </summary>
    public Color DefaultShapeColor
    {
      get => this._defaultShapeColorProperty;
      set
      {
        this._defaultShapeColorProperty = value;
        UpdateShapeAppearance();
      }
    }

    public Color DefaultShapeBorderColor
    {
      get => this._defaultShapeBorderColorProperty;
      set
      {
        this._defaultShapeBorderColorProperty = value;
        UpdateShapeAppearance();
      }
    }

    public double DefaultShapeBorderStrokeThickness
    {
      get => this._defaultShapeBorderStrokeThicknessProperty;
      set
      {
        this._defaultShapeBorderStrokeThicknessProperty = value;
        UpdateShapeAppearance();
      }
    }

    /// <summary>
    /// The getter turns the -1 sentinel into 0.5, so it never returns -1; the setter stores any
    /// value and restyles.
    /// </summary>
    public double ShapeOpacity
    {
      get => _shapeOpacityProperty != -1 ? _shapeOpacityProperty : 0.5;
      set
      {
        _shapeOpacityProperty = value;
        UpdateShapeAppearance();
      }
    }

    /// <summary>
    /// Accepts mode only when every bit of it is among the supported modes; otherwise the mode
    /// falls back to None. If a polyline or path is being drawn, it is finished first: it gets the
    /// selection cursor and the element-added event fires. In every case the cursor is updated to
    /// match the resulting mode.
    /// </summary>
    public void SetCurrentDrawingMode(ShapeType mode)
    {
      // Bitwise subset test: with supported modes Rectangle|Line, asking for a mode whose bit is
      // not in that set masks the bit away, the comparison fails and the else branch chooses None.
      if ((mode & SupportedDrawingModesProperty) == mode)
      {
        if (this._multiLineDrawingEnabled)
        {
          this._multiLineDrawingEnabled = false;
          this.IsDrawingModeEnabled = false;
          if (this._currentShapeToBeDrawn != null)
          {
            this._currentShapeToBeDrawn.Item1.Cursor = this.ShapeSelectionCursor;
            this.RaiseElementAddedEvent();
          }

          // Cleared so the next press starts a fresh shape instead of extending this one.
          this._currentShapeToBeDrawn = null;
        }

        this.CurrentDrawingMode = mode;
      }
      else
      {
        this.CurrentDrawingMode = ShapeType.None;
      }

      this.UpdateCurrentCursor(CurrentDrawingMode);
    }

    public void SetSupportedDrawingModes(ShapeType mode)
    {
      this.SupportedDrawingModesProperty = mode;
    }

    /// <summary>
    /// Any mode other than None shows the Cross cursor.
    /// </summary>
    private void UpdateCurrentCursor(ShapeType mode)
    {
      CurrentCursor = mode == ShapeType.None ? Cursors.Arrow : Cursors.Cross;
    }

    /// <summary>
    /// Rectangle and Ellipse keep a positive width and height when dragged up or left from the
    /// start point, by moving CanvasLeft and CanvasTop to the pointer, and back to the start point
    /// when dragged down or right of it. Every update ends by refreshing the relative coordinates.
    /// </summary>
    private void UpdateCurrentShape(Point p)
    {
      switch (this.CurrentDrawingMode)
      {
        case ShapeType.Rectangle:
        case ShapeType.Ellipse:
          // Example: start (100,100) and pointer (40,70) take this branch and give CanvasLeft 40,
          // CanvasTop 70, Width 60, Height 30.
          if (p.X < this._initialPositionX && p.Y < this._initialPositionY)
          {
            this._currentShapeViewModel.CanvasLeft = p.X;
            this._currentShapeViewModel.CanvasTop = p.Y;
            this._currentShapeViewModel.Width = this._initialPositionX - p.X;
            this._currentShapeViewModel.Height = this._initialPositionY - p.Y;
          }
          else if (p.X < this._initialPositionX)
          {
            this._currentShapeViewModel.CanvasLeft = p.X;
            this._currentShapeViewModel.CanvasTop = this._initialPositionY;
            this._currentShapeViewModel.Width = this._initialPositionX - p.X;
            this._currentShapeViewModel.Height = p.Y - this._currentShapeViewModel.CanvasTop;
          }
          else if (p.Y < this._initialPositionY)
          {
            this._currentShapeViewModel.CanvasLeft = this._initialPositionX;
            this._currentShapeViewModel.CanvasTop = p.Y;
            this._currentShapeViewModel.Width = p.X - this._currentShapeViewModel.CanvasLeft;
            this._currentShapeViewModel.Height = this._initialPositionY - p.Y;
          }
          else
          {
            this._currentShapeViewModel.CanvasLeft = this._initialPositionX;
            this._currentShapeViewModel.CanvasTop = this._initialPositionY;
            this._currentShapeViewModel.Width = p.X - this._currentShapeViewModel.CanvasLeft;
            this._currentShapeViewModel.Height =
              p.Y - this._currentShapeViewModel.CanvasTop;
          }

          break;

        // Polygons are freehand: every mouse move during the drag appends the pointer as another
        // vertex.
        case ShapeType.Polygon:
          if (this._currentShapeToBeDrawn.Item1 is Polygon polygon)
          {
            polygon.Points.Add(p);
          }

          break;

        // The start point stays where the press put it; only the end point follows the pointer.
        case ShapeType.Line:
          var line = this._currentShapeToBeDrawn.Item1 as Line;
          if (line == null)
          {
            return;
          }

          line.X2 = p.X;
          line.Y2 = p.Y;

          break;

        default:
          // For a path the newest segment's end point follows the pointer. For a polyline the last
          // point follows it; that point was added as the second copy of the press point, or by
          // the latest press.
          if (this._multiLineDrawingEnabled && this.CurrentDrawingMode == ShapeType.Path)
          {
            this._currentLineSegment.Point = p;
          }
          else if (this._multiLineDrawingEnabled && this.CurrentDrawingMode == ShapeType.Polyline)
          {
            var pl = this._currentShapeToBeDrawn.Item1 as Polyline;
            if (pl != null)
            {
              pl.Points[pl.Points.Count - 1] = p;
            }
          }

          break;
      }

      // Rewrites the relative points in Item2 from the new geometry. The FrameworkElement overload
      // is chosen here because Item1 is typed FrameworkElement.
      UpdateRelativeData(this._currentShapeToBeDrawn.Item1);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Selection is shown only through opacity.
    /// </summary>
    private void SelectShape(FrameworkElement shape)
    {
      shape.Opacity = SelectedShapeOpacity;
    }

    private void UnselectShape(FrameworkElement shape)
    {
      // Unselected shapes return to ShapeOpacity, which is 0.5 while no opacity has been set.
      shape.Opacity = (ShapeOpacity == -1) ? 0.5 : ShapeOpacity;
    }

    /// <summary>
    /// Resets opacity on every element, guide lines included, and raises the deselect event even if
    /// nothing was selected.
    /// </summary>
    public void UnselectAllShapes()
    {
      foreach (var shape in this.ElementsToBeDrawn)
      {
        this.UnselectShape(shape.Item1);
      }

      this.CurrentSelectedShape = null;
      this.RaiseShapeDeselectedEvent();
    }

    /// <summary>
    /// Handler attached to each shape's MouseLeftButtonDown. It does nothing while a shape is being
    /// drawn.
    /// </summary>
    private void ShapeSelectedHandler(object sender, MouseButtonEventArgs e)
    {
      if (this.IsDrawingModeEnabled)
      {
        return;
      }

      var selectedShape = sender as Shape;
      // Find yields null when the sender is not in the list; the loop then unselects every shape
      // and the select event still fires.
      this.CurrentSelectedShape =
        this.ElementsToBeDrawn.Find(a => a.Item1 == selectedShape);

      foreach (var shape in this.ElementsToBeDrawn)
      {
        if (shape.Item1 == selectedShape)
        {
          this.SelectShape(shape.Item1);
        }
        else
        {
          this.UnselectShape(shape.Item1);
        }
      }

      this.RaiseShapeSelectedEvent();
      // Marking the routed event handled stops it from bubbling to parent elements.
      e.Handled = true;
    }

    /// <summary>
    /// ClearElements is inherited; afterwards the deselect and delete events are raised in that
    /// order.
    /// </summary>
    public void DeleteAllShapes()
    {
      this.ClearElements();
      this.RaiseShapeDeselectedEvent();
      this.RaiseElementDeletedEvent();
    }

    /// <summary>
    /// Removes the selected element from both collections and clears the selection; its fill
    /// override stays in _shapeColorMapping. Both events fire even when nothing was selected.
    /// </summary>
    public void DeleteSelectedShape()
    {
      if (this.CurrentSelectedShape != null)
      {
        FrameworkElementsToBeDrawn.Remove(this.CurrentSelectedShape.Item1);
        ElementsToBeDrawn.Remove(this.CurrentSelectedShape);
        this.CurrentSelectedShape = null;
      }

      this.RaiseShapeDeselectedEvent();
      this.RaiseElementDeletedEvent();
    }

    /// <summary>
    /// Each press clears the selection first. When no drawing is in progress it creates an element
    /// for the current mode and adds it to the collections immediately, so it is visible while
    /// being dragged. During a polyline or path, the press adds a vertex instead.
    /// </summary>
    public override void MouseLeftButtonDownHandler(Point p)
    {
      this.UnselectAllShapes();

      if (this.CurrentDrawingMode == ShapeType.None)
      {
        return;
      }

      if (!IsDrawingModeEnabled)
      {
        IsDrawingModeEnabled = true;

        // For a mode without a case there, _currentShapeToBeDrawn stays null and nothing is added.
        SetCurrentShapeToBeDrawn();

        if (this._currentShapeToBeDrawn != null)
        {
          this._initialPositionX = p.X;
          this._initialPositionY = p.Y;

          this.UnselectShape(_currentShapeToBeDrawn.Item1);

          this._currentShapeViewModel = new ShapeViewModel();

          this._currentShapeViewModel.ElementModified += ShapeViewModel_ElementModified;

          // The count is read before this shape is added, giving it a value above the index of
          // every existing element.
          this._currentShapeViewModel.ZIndex = ElementsToBeDrawn.Count;
          switch (this.CurrentDrawingMode)
          {
            // A polygon has no box of its own; its vertices are stored in canvas coordinates, so
            // the view model is zeroed.
            case ShapeType.Polygon:
              this._currentShapeViewModel.CanvasLeft = 0;
              this._currentShapeViewModel.CanvasTop = 0;
              this._currentShapeViewModel.Width = 0;
              this._currentShapeViewModel.Height = 0;
              break;

            case ShapeType.Line:
              {
                var l = this._currentShapeToBeDrawn.Item1 as Line;
                if (l != null)
                {
                  // Start and end both begin at the press point, so the line has zero length until
                  // the mouse moves.
                  l.X1 = p.X;
                  l.Y1 = p.Y;
                  l.X2 = p.X;
                  l.Y2 = p.Y;
                }
              }

              break;

            case ShapeType.Path:
              {
                // One closed, filled figure whose first segment starts at the press point; later
                // presses append segments to _currentPathSegments.
                var pathFigure = new PathFigure { StartPoint = p, IsClosed = true, IsFilled = true };
                this._currentLineSegment = new LineSegment { Point = p };
                this._currentPathSegments = new PathSegmentCollection { this._currentLineSegment };
                pathFigure.Segments = this._currentPathSegments;
                var pathFigureCollection = new PathFigureCollection { pathFigure };
                var pathGeometry = new PathGeometry { Figures = pathFigureCollection };
                var path = this._currentShapeToBeDrawn.Item1 as Path;
                if (path != null)
                {
                  path.Data = pathGeometry;
                }
              }

              break;

            case ShapeType.Polyline:
              {
                var polyline = this._currentShapeToBeDrawn.Item1 as Polyline;
                if (polyline != null)
                {
                  // Added twice: the first point stays fixed and the second is the one
                  // UpdateCurrentShape drags.
                  polyline.Points.Add(p);
                  polyline.Points.Add(p);
                }
              }

              break;

            default:
              // Rectangles and ellipses are anchored at the press point; Width and Height are set
              // by the first mouse move.
              this._currentShapeViewModel.CanvasLeft = p.X;
              this._currentShapeViewModel.CanvasTop = p.Y;
              break;
          }

          // Only rectangles and ellipses are laid out through the view model; the other types
          // carry their geometry in the element itself.
          if (this.CurrentDrawingMode != ShapeType.Line && this.CurrentDrawingMode != ShapeType.Path
              && this.CurrentDrawingMode != ShapeType.Polyline && this.CurrentDrawingMode != ShapeType.Polygon)
          {
            this._currentShapeToBeDrawn.Item1.DataContext = this._currentShapeViewModel;
          }

          this._currentShapeToBeDrawn.Item1.MouseLeftButtonDown += this.ShapeSelectedHandler;
          // Same shared glow that UpdateShapeAppearance applies.
          this._currentShapeToBeDrawn.Item1.Effect = _dropShadow;
          DragEnabledContainerCanvas.SetNeedsToHandleEvents(this._currentShapeToBeDrawn.Item1, true);
          // Transparent means no one-shot color, so the shape is filled with DefaultShapeColor by
          // UpdateShapeAppearance.
          if (this.CurrentShapeColor == Colors.Transparent)
          {
            this.AddNewShape(this._currentShapeToBeDrawn);
          }
          else
          {
            this.AddNewShape(this._currentShapeToBeDrawn, this.CurrentShapeColor);
          }

          // Reset so the one-shot color applies to this shape only.
          this.CurrentShapeColor = Colors.Transparent;
        }
      }
      else
      {
        if (this._multiLineDrawingEnabled && this.CurrentDrawingMode == ShapeType.Path)
        {
          // The new segment starts at the press point and becomes the one that mouse moves drag,
          // fixing the previous segment where it was.
          this._currentLineSegment = new LineSegment { Point = p };
          this._currentPathSegments.Add(this._currentLineSegment);
        }
        else if (this._multiLineDrawingEnabled && this.CurrentDrawingMode == ShapeType.Polyline)
        {
          // Adding a point fixes the previously dragged point and makes the new one the trailing
          // point.
          var polyline = this._currentShapeToBeDrawn.Item1 as Polyline;
          polyline?.Points.Add(p);
        }
      }
    }

    /// <summary>
    /// Each UniversalShape is computed from a second, freshly created element rather than from
    /// Item1, so it describes an empty shape until AddNewShape's UpdateRelativeData recomputes it
    /// from Item1. Paths and polylines also switch on multi-click drawing here.
    /// </summary>
    private void SetCurrentShapeToBeDrawn()
    {
      switch (this.CurrentDrawingMode)
      {
        case ShapeType.Rectangle:
          this._currentShapeToBeDrawn = new Tuple<FrameworkElement, object>(
            new Rectangle(),
            this.CalculateRelativeUniversalShape(new Rectangle()));
          break;

        case ShapeType.Ellipse:
          this._currentShapeToBeDrawn = new Tuple<FrameworkElement, object>(
            new Ellipse(),
            this.CalculateRelativeUniversalShape(new Ellipse()));
          break;

        case ShapeType.Line:
          this._currentShapeToBeDrawn = new Tuple<FrameworkElement, object>(
            new Line(),
            this.CalculateRelativeUniversalShape(new Line()));
          break;

        case ShapeType.Path:
          this._currentShapeToBeDrawn = new Tuple<FrameworkElement, object>(
            new Path(),
            this.CalculateRelativeUniversalShape(new Path()));
          this._multiLineDrawingEnabled = true;
          break;

        case ShapeType.Polyline:
          this._currentShapeToBeDrawn = new Tuple<FrameworkElement, object>(
            new Polyline(),
            this.CalculateRelativeUniversalShape(new Polyline()));
          this._multiLineDrawingEnabled = true;
          break;

        case ShapeType.Polygon:
          this._currentShapeToBeDrawn = new Tuple<FrameworkElement, object>(
            new Polygon(),
            this.CalculateRelativeUniversalShape(new Polygon()));
          break;

        default:
          break;
      }
    }

    /// <summary>
    /// Finishes shapes drawn in one drag; polylines and paths stay open for more presses and end on
    /// a double click. Nothing happens while a shape is selected.
    /// </summary>
    public override void MouseLeftButtonUpHandler(Point p)
    {
      if (this.CurrentSelectedShape == null && this.CurrentDrawingMode != ShapeType.None
          && this.CurrentDrawingMode != ShapeType.Polyline && this.CurrentDrawingMode != ShapeType.Path)
      {
        try
        {
          // A null current shape throws here and takes the catch path, which checks for null
          // itself.
          var points = ((UniversalShape)this._currentShapeToBeDrawn.Item2).Points;
          if (this._currentShapeToBeDrawn != null)
          {
            // All four points equal means a press and release without any drag, e.g. a 0 by 0 box
            // at one point; the shape then gets neither the selection cursor nor the element-added
            // event, but it stays in both collections.
            if (points[0] != points[1] || points[0] != points[2] || points[0] != points[3])
            {
              this.UpdateCurrentShape(p);
              this._currentShapeToBeDrawn.Item1.Cursor = this.ShapeSelectionCursor;
              this.RaiseElementAddedEvent();
            }
          }
        }
        catch (Exception)
        {
          // A line holds only two relative points, so points[2] throws and this path finishes it
          // without the equality test; a polygon with fewer than four vertices takes the same
          // path.
          if (this._currentShapeToBeDrawn != null)
          {
            this.UpdateCurrentShape(p);
            this._currentShapeToBeDrawn.Item1.Cursor = this.ShapeSelectionCursor;
            this.RaiseElementAddedEvent();
          }
        }

        // Runs in both paths, ending the drag for the next press.
        this._currentShapeToBeDrawn = null;
        this.IsDrawingModeEnabled = false;
      }
    }

    public override void MouseMoveHandler(Point p)
    {
      // Moves only reshape while a drag or multi-click drawing is active.
      if (this.IsDrawingModeEnabled)
      {
        this.UpdateCurrentShape(p);
      }
    }

    /// <summary>
    /// Finishes a polyline or path. Clearing _multiLineDrawingEnabled before
    /// SetCurrentDrawingMode(None) keeps that method from finishing the shape too, so the
    /// element-added event fires once, here. The mode returns to None, so a new shape needs a mode
    /// set again.
    /// </summary>
    public override void MouseLeftButtonDoubleClick(Point p)
    {
      if (!this._multiLineDrawingEnabled)
      {
        return;
      }

      this._multiLineDrawingEnabled = false;
      this.IsDrawingModeEnabled = false;

      this.SetCurrentDrawingMode(ShapeType.None);

      if (this._currentShapeToBeDrawn != null)
      {
        this.UpdateCurrentShape(p);
        this._currentShapeToBeDrawn.Item1.Cursor = this.ShapeSelectionCursor;
        this.RaiseElementAddedEvent();
      }

      this._currentShapeToBeDrawn = null;
    }

    /// <summary>
    /// Dispatches on the runtime shape type and returns null for a type with no case.
    /// </summary>
    private UniversalShape CalculateRelativeUniversalShape(Shape shape)
    {
      switch (shape)
      {
        case Rectangle rect:
          return this.CalculateRelativeRectangle(rect);

        case Ellipse ellipse:
          return this.CalculateRelativeEllipse(ellipse);

        case Line line:
          return this.CalculateRelativeLine(line);

        case Polygon polygon:
          return this.CalculateRelativePolygon(polygon);

        case Polyline polyline:
          return this.CalculateRelativePolyline(polyline);

        case Path path:
          return this.CalculateRelativePath(path);
      }

      return null;
    }

    private UniversalShape CalculateRelativeRectangle(Rectangle rect)
    {
      var points = new Point[4];
      // Without a ShapeViewModel DataContext the four points are left at (0,0).
      if (!(rect.DataContext is ShapeViewModel svm))
      {
        return new UniversalShape(ShapeType.Rectangle, points);
      }

      // Example: CurrentWidth 800, CurrentHeight 600, CanvasLeft 200, CanvasTop 150, Width 400,
      // Height 300 give left 0.25, top 0.25, right 0.75, bottom 0.75. The points run top-left,
      // top-right, bottom-right, bottom-left.
      var left = svm.CanvasLeft / this.CurrentWidth;
      var top = svm.CanvasTop / this.CurrentHeight;
      var right = (svm.CanvasLeft + svm.Width) / this.CurrentWidth;
      var bottom = (svm.CanvasTop + svm.Height) / this.CurrentHeight;
      points[0] = new Point(left, top);
      points[1] = new Point(right, top);
      points[2] = new Point(right, bottom);
      points[3] = new Point(left, (svm.CanvasTop + svm.Height) / this.CurrentHeight);
      return new UniversalShape(ShapeType.Rectangle, points);
    }

    /// <summary>
    /// An ellipse is stored by the four corners of its bounding box, the same way as a rectangle.
    /// </summary>
    private UniversalShape CalculateRelativeEllipse(Ellipse ellipse)
    {
      var points = new Point[4];
      if (!(ellipse.DataContext is ShapeViewModel svm))
      {
        return new UniversalShape(ShapeType.Ellipse, points);
      }

      var left = svm.CanvasLeft / this.CurrentWidth;
      var top = svm.CanvasTop / this.CurrentHeight;
      var right = (svm.CanvasLeft + svm.Width) / this.CurrentWidth;
      var bottom = (svm.CanvasTop + svm.Height) / this.CurrentHeight;
      points[0] = new Point(left, top);
      points[1] = new Point(right, top);
      points[2] = new Point(right, bottom);
      points[3] = new Point(left, (svm.CanvasTop + svm.Height) / this.CurrentHeight);
      return new UniversalShape(ShapeType.Ellipse, points);
    }

    /// <summary>
    /// Reads the endpoints straight from the element, so no view model is involved.
    /// </summary>
    private UniversalShape CalculateRelativeLine(Line line)
    {
      var points = new Point[2];
      var x1 = line.X1 / this.CurrentWidth;
      var y1 = line.Y1 / this.CurrentHeight;
      var x2 = line.X2 / this.CurrentWidth;
      var y2 = line.Y2 / this.CurrentHeight;
      points[0] = new Point(x1, y1);
      points[1] = new Point(x2, y2);
      return new UniversalShape(ShapeType.Line, points);
    }

    /// <summary>
    /// One relative point per vertex in order; an empty polygon gives an empty array.
    /// </summary>
    private UniversalShape CalculateRelativePolygon(Polygon polygon)
    {
      var points = new Point[polygon.Points.Count];
      var i = 0;
      foreach (var point in polygon.Points)
      {
        var x = point.X / this.CurrentWidth;
        var y = point.Y / this.CurrentHeight;
        points[i] = new Point(x, y);
        i++;
      }

      return new UniversalShape(ShapeType.Polygon, points);
    }

    private UniversalShape CalculateRelativePolyline(Polyline polyline)
    {
      var points = new Point[polyline.Points.Count];
      var i = 0;
      foreach (var point in polyline.Points)
      {
        var x = point.X / this.CurrentWidth;
        var y = point.Y / this.CurrentHeight;
        points[i] = new Point(x, y);
        i++;
      }

      return new UniversalShape(ShapeType.Polyline, points);
    }

    /// <summary>
    /// Flattens every figure into one list: its start point, then the end point of each
    /// LineSegment, skipping other segment kinds. Figure boundaries are not kept, and a path
    /// without PathGeometry data gives an empty list.
    /// </summary>
    private UniversalShape CalculateRelativePath(Path path)
    {
      var points = new List<Point>();
      if (path.Data is PathGeometry geometry)
      {
        var figures = geometry.Figures;
        if (figures != null)
        {
          foreach (var pathFigure in figures)
          {
            var startPoint = new Point(pathFigure.StartPoint.X / this.CurrentWidth,
              pathFigure.StartPoint.Y / this.CurrentHeight);
            points.Add(startPoint);
            foreach (var segment in pathFigure.Segments)
            {
              if (!(segment is LineSegment ls))
              {
                continue;
              }

              var x = ls.Point.X / this.CurrentWidth;
              var y = ls.Point.Y / this.CurrentHeight;
              var np = new Point(x, y);
              points.Add(np);
            }
          }

          return new UniversalShape(ShapeType.Path, points.ToArray());
        }
      }

      return new UniversalShape(ShapeType.Path, points.ToArray());
    }

    /// <summary>
    /// Scales each relative point back by CurrentWidth and CurrentHeight and keeps the ID; e.g.
    /// (0.25, 0.5) at 800 by 600 becomes (200, 300). It then builds a new element by type and
    /// returns null for a type with no case.
    /// </summary>
    private Shape CalculateAbsoluteShapeFromRelativeUniversalShape(UniversalShape universalShape)
    {
      Shape shape = null;
      var points = new Point[universalShape.Points.Length];
      for (var i = 0; i < points.Length; i++)
      {
        var point = universalShape.Points[i];
        var newPoint = new Point(point.X * this.CurrentWidth, point.Y * this.CurrentHeight);
        points[i] = newPoint;
      }

      var newUniversalShape = new UniversalShape(universalShape.Type, points) { ID = universalShape.ID };
      switch (universalShape.Type)
      {
        case ShapeType.Ellipse:
          shape = this.CalculateEllipse(newUniversalShape);
          break;

        case ShapeType.Line:
          shape = this.CalculateLine(newUniversalShape);
          break;

        case ShapeType.Polygon:
          shape = this.CalculatePolygon(newUniversalShape);
          break;

        case ShapeType.Rectangle:
          shape = this.CalculateRectangle(newUniversalShape);
          break;

        // Path points go through CalculatePolygon, so a rebuilt path becomes a Polygon element
        // with the same vertices.
        case ShapeType.Path:
          shape = this.CalculatePolygon(newUniversalShape);
          break;

        case ShapeType.Polyline:
          shape = this.CalculatePolyline(newUniversalShape);
          break;
      }

      return shape;
    }

    /// <summary>
    /// Reads points[0] as the top-left corner, points[1] for the width and points[3] for the
    /// height, matching the order CalculateRelativeRectangle writes.
    /// </summary>
    private Rectangle CalculateRectangle(UniversalShape rectangle)
    {
      var output = new Rectangle();
      var svm = new ShapeViewModel
      {
        CanvasLeft = rectangle.Points[0].X,
        CanvasTop = rectangle.Points[0].Y,
        Width = rectangle.Points[1].X - rectangle.Points[0].X,
        Height = rectangle.Points[3].Y - rectangle.Points[0].Y
      };
      // Subscribing after the initializer means setting the initial values is not reported to
      // ShapeViewModel_ElementModified; later edits are.
      svm.ElementModified += this.ShapeViewModel_ElementModified;
      output.DataContext = svm;
      return output;
    }

    /// <summary>
    /// Same corner reading as CalculateRectangle, applied to an ellipse's bounding box.
    /// </summary>
    private Ellipse CalculateEllipse(UniversalShape ellipse)
    {
      var output = new Ellipse();
      var svm = new ShapeViewModel
      {
        CanvasLeft = ellipse.Points[0].X,
        CanvasTop = ellipse.Points[0].Y,
        Width = ellipse.Points[1].X - ellipse.Points[0].X,
        Height = ellipse.Points[3].Y - ellipse.Points[0].Y
      };
      svm.ElementModified += this.ShapeViewModel_ElementModified;
      output.DataContext = svm;
      return output;
    }

    /// <summary>
    /// Skipped while IgnoreElementChanges is set during a rebuild. The sender is the view model, so
    /// the object overload of UpdateRelativeData matches it against each element's DataContext.
    /// </summary>
    private void ShapeViewModel_ElementModified(object sender)
    {
      if (this.IgnoreElementChanges)
      {
        return;
      }

      this.UpdateRelativeData(sender);
      this.RaiseElementModifiedEvent();
    }

    /// <summary>
    /// A rebuilt line gets no view model, so its relative points change only through calls that
    /// pass the element itself.
    /// </summary>
    private Line CalculateLine(UniversalShape line)
    {
      var output = new Line
      {
        X1 = line.Points[0].X,
        Y1 = line.Points[0].Y,
        X2 = line.Points[1].X,
        Y2 = line.Points[1].Y
      };
      return output;
    }

    /// <summary>
    /// Copies the already scaled points as vertices;
    /// CalculateAbsoluteShapeFromRelativeUniversalShape uses it for paths as well.
    /// </summary>
    private Polygon CalculatePolygon(UniversalShape polygon)
    {
      var output = new Polygon();
      foreach (var point in polygon.Points)
      {
        output.Points.Add(point);
      }

      return output;
    }

    private Polyline CalculatePolyline(UniversalShape polyline)
    {
      var output = new Polyline();
      foreach (var point in polyline.Points)
      {
        output.Points.Add(point);
      }

      return output;
    }

    /// <summary>
    /// Starts the figure at the first point and adds a LineSegment for every point, the first
    /// included, closed and filled; a null or empty list gives an empty Path.
    /// </summary>
    private Path CalculatePath(UniversalShape path)
    {
      if (path.Points != null && path.Points.Length != 0)
      {
        var visibleSegment = new PathFigure { StartPoint = path.Points[0], IsClosed = true, IsFilled = true };
        var segmentCollection = new PathSegmentCollection();
        foreach (var point in path.Points)
        {
          var segment = new LineSegment { Point = point };
          segmentCollection.Add(segment);
        }

        visibleSegment.Segments = segmentCollection;
        var figureCollection = new PathFigureCollection { visibleSegment };
        var geometry = new PathGeometry { Figures = figureCollection };
        return new Path { Data = geometry };
      }

      return new Path();
    }

    /// <summary>
    /// Restyles every non-guide Shape from the current settings: fill from _shapeColorMapping or
    /// DefaultShapeColor, opacity, stroke, shared glow and selection cursor. Because it sets
    /// opacity on every shape, it also clears the selection highlight. lineColorIndex advances for
    /// every element position except guide lines.
    /// </summary>
    private void UpdateShapeAppearance()
    {
      var lineColorIndex = 0;
      foreach (var t in this.ElementsToBeDrawn)
      {
        if (!(t.Item1 is Shape frameworkElement))
        {
          // Elements that are not Shapes still use up a LineColorsList position.
          lineColorIndex++;
          continue;
        }

        // Guide lines keep the gray dashed style they were created with and do not advance
        // lineColorIndex.
        if (frameworkElement.Tag != null && (bool)frameworkElement.Tag)
        {
          continue;
        }

        var defaultColor = this._shapeColorMapping.ContainsKey(frameworkElement)
          ? new SolidColorBrush(this._shapeColorMapping[frameworkElement])
          : new SolidColorBrush(this.DefaultShapeColor);
        // Polylines are left unfilled, so they show only as a stroke.
        if (!(frameworkElement is Polyline))
        {
          frameworkElement.Fill = defaultColor;
        }

        frameworkElement.Opacity = this.ShapeOpacity;
        // For lines and polylines the stroke is the visible color and its width is fixed at 3; all
        // other shapes take the border color and thickness settings.
        if (frameworkElement is Line || frameworkElement is Polyline)
        {
          if (this.LineColorsList == null || lineColorIndex >= this.LineColorsList.Count)
          {
            frameworkElement.Stroke = new SolidColorBrush(this.DefaultShapeColor);
          }
          else
          {
            frameworkElement.Stroke = new SolidColorBrush(this.LineColorsList[lineColorIndex]);
          }

          frameworkElement.StrokeThickness = 3;
        }
        else
        {
          frameworkElement.Stroke = new SolidColorBrush(this.DefaultShapeBorderColor);
          frameworkElement.StrokeThickness = this.DefaultShapeBorderStrokeThickness;
        }

        frameworkElement.Effect = this._dropShadow;
        frameworkElement.Cursor = this.ShapeSelectionCursor;

        lineColorIndex++;
      }

      // Runs only with exactly two elements; once four guide lines are added the count is six, so
      // later calls add none until ClearMetaShapes removes them.
      if (this.IsPerspectivalDrawingEnabled && ElementsToBeDrawn.Count == 2)
      {
        // Joins matching corners, top-left, top-right, bottom-right and bottom-left, with
        // light-gray lines of thickness 2 and dash array {3}; the brush and dash array are shared
        // by all four. Positions come from each view model and sizes from the rectangle's own
        // Width and Height.
        if (ElementsToBeDrawn[0].Item1 is Rectangle rect0 && ElementsToBeDrawn[1].Item1 is Rectangle rect1)
        {
          var brush = new SolidColorBrush(Colors.LightGray);
          var collection = new DoubleCollection { 3 };
          double thickness = 2;

          ShapeViewModel vm0 = rect0.DataContext as ShapeViewModel;
          ShapeViewModel vm1 = rect1.DataContext as ShapeViewModel;

          var line1 = new Line();
          if (vm0 != null)
          {
            line1.X1 = vm0.CanvasLeft;
            line1.Y1 = vm0.CanvasTop;

            if (vm1 != null)
            {
              line1.X2 = vm1.CanvasLeft;
              line1.Y2 = vm1.CanvasTop;
              line1.Stroke = brush;
              line1.StrokeDashArray = collection;
              line1.StrokeThickness = thickness;
              // Tag true is how ShapeCount, UpdateShapeAppearance, UpdateRelativeData, SizeChanged
              // and ClearMetaShapes recognise a guide line.
              line1.Tag = true;
              ElementsToBeDrawn.Add(
                new Tuple<FrameworkElement, object>(
                  line1,
                  null));
              FrameworkElementsToBeDrawn.Add(line1);

              Line line2 = new Line
              {
                X1 = vm0.CanvasLeft + rect0.Width,
                Y1 = vm0.CanvasTop,
                X2 = vm1.CanvasLeft + rect1.Width,
                Y2 = vm1.CanvasTop,
                Stroke = brush,
                StrokeDashArray = collection,
                StrokeThickness = thickness,
                Tag = true
              };
              ElementsToBeDrawn.Add(
                new Tuple<FrameworkElement, object>(
                  line2,
                  null));
              FrameworkElementsToBeDrawn.Add(line2);

              Line line3 = new Line
              {
                X1 = vm0.CanvasLeft + rect0.Width,
                Y1 = vm0.CanvasTop + rect0.Height,
                X2 = vm1.CanvasLeft + rect1.Width,
                Y2 = vm1.CanvasTop + rect1.Height,
                Stroke = brush,
                StrokeDashArray = collection,
                StrokeThickness = thickness,
                Tag = true
              };
              ElementsToBeDrawn.Add(
                new Tuple<FrameworkElement, object>(
                  line3,
                  null));
              FrameworkElementsToBeDrawn.Add(line3);

              Line line4 = new Line
              {
                X1 = vm0.CanvasLeft,
                Y1 = vm0.CanvasTop + rect0.Height,
                X2 = vm1.CanvasLeft,
                Y2 = vm1.CanvasTop + rect1.Height,
                Stroke = brush,
                StrokeDashArray = collection,
                StrokeThickness = thickness,
                Tag = true
              };
              ElementsToBeDrawn.Add(
                new Tuple<FrameworkElement, object>(
                  line4,
                  null));
              FrameworkElementsToBeDrawn.Add(line4);
            }
          }
        }
      }
    }

    /// <summary>
    /// get an relative UniversalShape and convert to real framworkElements
    /// </summary>
    /// <param name="relativeShape">UniversalShape with relative Cords</param>
    public void AddRelativeShapeToBeDrawn(UniversalShape relativeShape)
    {
      // The caller's relativeShape itself becomes Item2, so later UpdateRelativeData calls rewrite
      // its Points in place.
      var newShape = this.CalculateAbsoluteShapeFromRelativeUniversalShape(relativeShape);
      newShape.ClipToBounds = true;
      newShape.MouseLeftButtonDown += this.ShapeSelectedHandler;
      newShape.ClipToBounds = true;
      DragEnabledContainerCanvas.SetNeedsToHandleEvents(newShape, true);
      FrameworkElementsToBeDrawn.Add(newShape);
      ElementsToBeDrawn.Add(new Tuple<FrameworkElement, object>(newShape, relativeShape));

      // Styles the new element, which arrives without fill or stroke.
      UpdateShapeAppearance();
    }

    /// <summary>
    /// Like the overload above, but it skips a null result and records color as the new element's
    /// fill override.
    /// </summary>
    public void AddRelativeShapeToBeDrawn(UniversalShape relativeShape, Color color)
    {
      var newShape = this.CalculateAbsoluteShapeFromRelativeUniversalShape(relativeShape);

      if (newShape != null)
      {
        newShape.ClipToBounds = true;
        newShape.MouseLeftButtonDown += this.ShapeSelectedHandler;
        DragEnabledContainerCanvas.SetNeedsToHandleEvents(newShape, true);
        if (this.ElementsToBeDrawn.Find(a => a.Item1 == newShape) == null)
        {
          FrameworkElementsToBeDrawn.Add(newShape);
          ElementsToBeDrawn.Add(new Tuple<FrameworkElement, object>(newShape, relativeShape));
        }

        // The element was created just above, so its key is new to the dictionary.
        this._shapeColorMapping.Add(newShape, color);
      }

      this.UpdateShapeAppearance();
    }

    /// <summary>
    /// Adds a shape that is being drawn to both collections; UpdateRelativeData then fills Item2
    /// from the element's current geometry.
    /// </summary>
    private void AddNewShape(Tuple<FrameworkElement, object> shape)
    {
      if (shape != null)
      {
        shape.Item1.MouseLeftButtonDown += this.ShapeSelectedHandler;
        shape.Item1.ClipToBounds = true;
        FrameworkElementsToBeDrawn.Add(shape.Item1);
        ElementsToBeDrawn.Add(shape);

        this.UpdateRelativeData(shape.Item1);
      }

      this.UpdateShapeAppearance();
    }

    /// <summary>
    /// Adds a new frameworkelement 
    /// </summary>
    /// <param name="shape"></param>
    /// <param name="color"></param>
    private void AddNewShape(Tuple<FrameworkElement, object> shape, Color color)
    {
      if (shape != null)
      {
        shape.Item1.ClipToBounds = true;
        shape.Item1.MouseLeftButtonDown += this.ShapeSelectedHandler;
        // Contains compares the tuple, so a tuple already in the list is not added twice; the
        // color is recorded in either case.
        if (!ElementsToBeDrawn.Contains(shape))
        {
          FrameworkElementsToBeDrawn.Add(shape.Item1);
          ElementsToBeDrawn.Add(shape);
        
          this.UpdateRelativeData(shape.Item1);
        }
        // Every element built by SetCurrentShapeToBeDrawn is a Shape, so the cast yields the same
        // element as the key.
        this._shapeColorMapping.Add(shape.Item1 as Shape, color);
      }

      this.UpdateShapeAppearance();
    }

    /// <summary>
    /// Swarp two items in ZIndex order
    /// </summary>
    /// <param name="first">the one who should be set as first once</param>
    /// <param name="second">the one who should be set as second once</param>
    public void SwarpElements(int first, int second)
    {
      // Each collection is swapped only when both indices are below its own count. Example: with
      // three elements, SwarpElements(0, 2) exchanges the first and last in both lists.
      if (first < FrameworkElementsToBeDrawn.Count && second < FrameworkElementsToBeDrawn.Count)
      {
        var temp = FrameworkElementsToBeDrawn[first];
        var temp2 = FrameworkElementsToBeDrawn[second];
        FrameworkElementsToBeDrawn[first] = temp2;
        FrameworkElementsToBeDrawn[second] = temp;
      }

      if (first < ElementsToBeDrawn.Count && second < ElementsToBeDrawn.Count)
      {
        var temp = ElementsToBeDrawn[first];
        var temp2 = ElementsToBeDrawn[second];
        ElementsToBeDrawn[first] = temp2;
        ElementsToBeDrawn[second] = temp;
      }

      // Restyling afterwards refreshes line colors, which depend on list position.
      this.UpdateShapeAppearance();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Finds the element whose DataContext is sender, which is the view model of a rectangle or
    /// ellipse, and recomputes its relative points in place. Guide lines are skipped.
    /// </summary>
    protected override void UpdateRelativeData(object sender)
    {
      var tuple = ElementsToBeDrawn.Find(
          a => a.Item1.DataContext == sender);
      if (tuple != null)
      {
        var s = tuple.Item1 as Shape;
        if (s?.Tag != null && (bool)s.Tag)
        {
          return;
        }

        if (tuple.Item2 is UniversalShape relativeShape)
        {
          relativeShape.Points = this.CalculateRelativeUniversalShape(s).Points;
        }
      }
    }

    /// <summary>
    /// Matches by element reference; the drawing code calls this overload because it holds the
    /// element, not its view model.
    /// </summary>
    protected void UpdateRelativeData(FrameworkElement correnspondingFrameworkElement)
    {
      var tuple = ElementsToBeDrawn.Find(
        a => a.Item1 == correnspondingFrameworkElement);
      if (tuple != null)
      {
        var s = tuple.Item1 as Shape;
        if (s?.Tag != null && (bool)s.Tag)
        {
          return;
        }

        if (tuple.Item2 is UniversalShape relativeShape)
        {
          relativeShape.Points = this.CalculateRelativeUniversalShape(s).Points;
        }
      }
    }

    /// <summary>
    /// Rebuilds one element from its relative shape at the current size: removes the old element
    /// and tuple, then adds a new element carrying the old fill override if there is one.
    /// IgnoreElementChanges stays set throughout, so view-model changes during the swap do not feed
    /// back into the relative points.
    /// </summary>
    private void UpdateFrameworkElement(FrameworkElement frameworkElement, UniversalShape relativeShape)
    {
      this.IgnoreElementChanges = true;

      var oldFe = this.FrameworkElementsToBeDrawn.Find(a => a == frameworkElement);
      if (oldFe != null)
      {
        this.FrameworkElementsToBeDrawn.Remove(oldFe);
      }

      var oldTuple = this.ElementsToBeDrawn.Find(
        a => a.Item1 == frameworkElement);
      if (oldTuple != null)
      {
        this.ElementsToBeDrawn.Remove(oldTuple);
      }

      // The old element stays as a key in _shapeColorMapping; its color is copied over to the new
      // element.
      if (this._shapeColorMapping.ContainsKey(oldFe as Shape))
      {
        var color = this._shapeColorMapping[oldFe as Shape];
        AddRelativeShapeToBeDrawn(relativeShape, color);
      }
      else
      {
        AddRelativeShapeToBeDrawn(relativeShape);
      }

      this.IgnoreElementChanges = false;
    }

    #endregion

    /// <summary>
    /// Removes the selection handler from every current element and shows the arrow over it;
    /// elements added later still get the handler.
    /// </summary>
    public void DisableShapeSelection()
    {
      foreach (var element in this.ElementsToBeDrawn)
      {
        element.Item1.MouseLeftButtonDown -= this.ShapeSelectedHandler;
        element.Item1.Cursor = Cursors.Arrow;
      }
    }

    /// <summary>
    /// Sets the Hand cursor directly rather than ShapeSelectionCursor; the next
    /// UpdateShapeAppearance call replaces it with ShapeSelectionCursor.
    /// </summary>
    public void EnableShapeSelection()
    {
      foreach (var element in this.ElementsToBeDrawn)
      {
        element.Item1.MouseLeftButtonDown += this.ShapeSelectedHandler;
        element.Item1.Cursor = Cursors.Hand;
      }
    }

    #region Handle Events

    /// <summary>
    /// Target of DeleteSelectedShapeCommand.
    /// </summary>
    protected override void DeleteSelectedShapeCommandHandler()
    {
      this.DeleteSelectedShape();
    }

    private void RaiseShapeSelectedEvent()
    {
      this.ElementSelected?.Invoke();
    }

    private void RaiseShapeDeselectedEvent()
    {
      this.ElementDeselected?.Invoke();
    }

    protected override void SizeChanged()
    {
      // Iterates a copy because UpdateFrameworkElement removes and re-appends items. Moving each
      // one to the end in list order keeps their order: [A, B] becomes [B, A'] and then [A', B'].
      foreach (var tuple in this.ElementsToBeDrawn.ToArray())
      {
        if (tuple.Item1.Tag == null || !((bool)tuple.Item1.Tag))
        {
          this.UpdateFrameworkElement(tuple.Item1, tuple.Item2 as UniversalShape);
        }
      }

      // Guide lines are not rebuilt: they are removed here, and the following
      // UpdateShapeAppearance draws them again from the rebuilt rectangles when perspectival mode
      // applies.
      this.ClearMetaShapes();

      this.UpdateShapeAppearance();
    }

    public void ClearMetaShapes()
    {
      // Collects the guide lines first and removes them afterwards, so the list is not changed
      // while it is being searched.
      var metaShapes = ElementsToBeDrawn.FindAll(
        i =>
          i.Item1 is Shape s
          && s.Tag != null
          && (bool)s.Tag);

      foreach (var metaShape in metaShapes)
      {
        FrameworkElementsToBeDrawn.Remove(metaShape.Item1);
        ElementsToBeDrawn.Remove(metaShape);
      }
    }
    #endregion
  }
}
