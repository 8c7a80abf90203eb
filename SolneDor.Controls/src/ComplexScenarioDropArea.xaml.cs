/*
 * Hosts a canvas on which scenario images (channel nodes and math-operation nodes) are dropped,
 * moved, linked into a tree or deleted. OnMouseMove starts a Move drag of the image under the
 * pointer when its name contains "MathOp" or "BorderScenario", and OnDrop decides what to do from
 * the image found under the drop point: the delete-area image removes the node and its subtree,
 * empty space places it freely, and a "MathOp" image makes it a child joined by a new Line. Tree
 * links live in each image's DragScenarioViewModel (Parent, ParentLine, HasParent and Children as
 * image/line tuples), and every change must update both those links and _canvas1.Children. The
 * canvas is taken from ComplexScenarioDropViewModel.CanvasCopy when the data context changes, so
 * that must happen before any mouse or drop handling touches _canvas1.
 */
using SolneDor.Controls.ViewModels.Counting;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for ComplexScenarioDropArea.xaml
    /// </summary>
    public partial class ComplexScenarioDropArea : UserControl
    {
        /// <summary>
        /// Null until UserControl_DataContextChanged copies it from the view model; every drag,
        /// drop and delete handler works on it.
        /// </summary>
        private Canvas _canvas1;

        private Label _channelName = new Label();

        private Label _ruleName = new Label();

        private Label _timeRange = new Label();

        private Label _period = new Label();

        private Label _additional = new Label();

        /// <summary>
        /// Its caption comes from the text resources in the constructor.
        /// </summary>
        private CheckBox _average = new CheckBox();

        private Label _labelChannelName = new Label();

        private Label _labelRuleName = new Label();

        private Label _labelTimeRange = new Label();

        private Label _labelPeriod = new Label();

        private Label _labelAdditional = new Label();

        /// <summary>
        /// The first child of _canvas1, captured when the data context changes; dropping a node on
        /// this image deletes it.
        /// </summary>
        private Image _deleteAreaBorder;

        /// <summary>
        /// Filled by MyHitTestResult during OnMouseMove and cleared before each hit test, so it
        /// only holds images from the latest pointer position.
        /// </summary>
        private List<DependencyObject> _hitedElement = new List<DependencyObject>();

        public ComplexScenarioDropArea()
        {
            InitializeComponent();
            _average.Content = Resource1.NewQuery_Average;
        }

        /// <summary>
        /// Detaches a node from its parent. Tuple compares by value, so the new tuple matches the
        /// stored entry holding the same image and line. The parent's Children list, the connecting
        /// line on the canvas and both links on the node are cleared together. Does nothing when
        /// the node has no parent.
        /// </summary>
        private void RemoveFromParent(DragScenarioViewModel data, Image border)
        {
            if (data.Parent != null)
            {
                (data.Parent.DataContext as DragScenarioViewModel).Children.Remove(new Tuple<Image, Line>(border, data.ParentLine));
                data.Parent = null;
                _canvas1.Children.Remove(data.ParentLine);
                data.ParentLine = null;
            }
        }

        /// <summary>
        /// Walks the node's Children and takes each child image, its connecting line and its label
        /// off the canvas. It recurses only into children whose Channel is null (operation nodes),
        /// so channel nodes are treated as leaves. The Children lists themselves are left
        /// unchanged.
        /// </summary>
        private void DeleteChildren(DragScenarioViewModel data)
        {
            foreach (Tuple<Image, Line> item in data.Children)
            {
                DragScenarioViewModel dragScenarioViewModel = item.Item1.DataContext as DragScenarioViewModel;
                if (dragScenarioViewModel.Channel == null)
                {
                    DeleteChildren(dragScenarioViewModel);
                }
                _canvas1.Children.Remove(item.Item1);
                _canvas1.Children.Remove(item.Item2);
                if (dragScenarioViewModel.Label != null)
                {
                    _canvas1.Children.Remove(dragScenarioViewModel.Label);
                }
            }
        }

        /// <summary>
        /// Pulls a drop point back so the image stays inside the canvas. Example: canvas 500 wide,
        /// image 40 wide, p.X 480: 480 + 40 = 520 passes the right edge, so x = 480 - (520 - 500) =
        /// 460 and the image's right edge meets the canvas edge. Points that already fit are
        /// returned unchanged.
        /// </summary>
        private Point CheckCanvasBorder(Point p, Image element)
        {
            Point result;
            if (p.X + element.Width < _canvas1.ActualWidth && p.Y + element.Width < _canvas1.ActualHeight)
            {
                result = p;
            }
            else
            {
                double x = ((!(p.X + element.Width > _canvas1.ActualWidth - element.Width)) ? p.X : (p.X - (p.X + element.Width - _canvas1.ActualWidth)));
                double y = ((!(p.Y + element.Width > _canvas1.ActualHeight - element.Width)) ? p.Y : (p.Y - (p.Y + element.Width - _canvas1.ActualHeight)));
                result = new Point(x, y);
            }
            return result;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Only a drag with the left button held starts a drag-and-drop.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            _hitedElement.Clear();
            // MyHitTestResult stops at the first Image it meets, so the list holds at most one
            // entry. The loop below keeps the entry with the highest ZIndex.
            VisualTreeHelper.HitTest(this, null, MyHitTestResult, new PointHitTestParameters(e.GetPosition(this)));
            Image image = null;
            foreach (Image item in _hitedElement)
            {
                if (image == null || Panel.GetZIndex(image) < Panel.GetZIndex(item))
                {
                    image = item;
                }
            }
            DataObject dataObject = new DataObject();
            if (image == null)
            {
                return;
            }
            // Only operation and scenario images can be dragged. SetData stores the image under
            // its own type, which is the format OnDrop reads with GetData(typeof(Image)).
            // DoDragDrop blocks until the drop completes.
            if (image != null && (image.Name.Contains("MathOp") || image.Name.Contains("BorderScenario")))
            {
                dataObject.SetData(image);
                DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move);
            }
        }

        private HitTestResultBehavior MyHitTestResult(HitTestResult result)
        {
            // The exact type is compared, so subclasses of Image are not collected.
            if (result.VisualHit.GetType() == typeof(Image))
            {
                _hitedElement.Add(result.VisualHit);
                return HitTestResultBehavior.Stop;
            }
            return HitTestResultBehavior.Continue;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            // Drops are accepted anywhere on the control. Marking the event handled keeps the
            // default handling from overriding the allowed effects.
            e.Effects = DragDropEffects.All;
            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            // The view model's CanvasCopy is pointed back at the canvas this control works on.
            if (DataContext is ComplexScenarioDropViewModel complexScenarioDropViewModel)
            {
                complexScenarioDropViewModel.CanvasCopy = _canvas1;
            }
            // Only children whose exact type is Image take part in the hit test; lines and labels
            // are skipped.
            List<Image> canvasImages = new List<Image>();
            foreach (object child in _canvas1.Children)
            {
                if (child.GetType() == typeof(Image))
                {
                    canvasImages.Add(child as Image);
                }
            }
            Point p = e.GetPosition(_canvas1);
            Image image = null;
            Image dragedElement = e.Data.GetData(typeof(Image)) as Image;
            // Drag data that carries no Image is ignored.
            if (dragedElement == null)
            {
                return;
            }
            bool isOnCanvas = false;
            // The image under the drop point is found by hand from canvas offsets. When a later
            // child also contains the point, it overwrites an earlier one, so the last match in
            // child order wins. The same loop sets isOnCanvas when the dragged image is already a
            // canvas child (a move) rather than a new copy from the palette.
            foreach (Image item in canvasImages)
            {
                double left = Canvas.GetLeft(item);
                double top = Canvas.GetTop(item);
                double bottom = Canvas.GetBottom(item);
                bool rightOfLeftEdge = p.X >= left;
                bool leftOfRightEdge = p.X <= left + item.ActualWidth;
                // Images placed by Bottom instead of Top have a NaN Top, and their vertical span
                // is measured from the canvas bottom.
                if (!double.IsNaN(top))
                {
                    bool belowTopEdge = p.Y >= top;
                    bool aboveBottomEdge = p.Y <= top + item.ActualHeight;
                    if (rightOfLeftEdge && leftOfRightEdge && belowTopEdge && aboveBottomEdge)
                    {
                        image = item;
                    }
                }
                else
                {
                    // Example: canvas 600 high, Bottom 20, image 40 high: the image spans y 540 to
                    // 580.
                    bool aboveBottomEdge = p.Y <= _canvas1.ActualHeight - bottom;
                    bool belowTopEdge = p.Y >= _canvas1.ActualHeight - (bottom + item.ActualHeight);
                    if (rightOfLeftEdge && leftOfRightEdge && aboveBottomEdge && belowTopEdge)
                    {
                        image = item;
                    }
                }
                if (dragedElement == item)
                {
                    isOnCanvas = true;
                }
            }
            DragScenarioViewModel dragData = dragedElement.DataContext as DragScenarioViewModel;
            // A drop onto one of the dragged node's direct children counts as empty space. The
            // node is then repositioned instead of being linked under its own child.
            foreach (Tuple<Image, Line> child in dragData.Children)
            {
                if (child.Item1 == image)
                {
                    image = null;
                }
            }
            // Dropping an image onto itself changes nothing.
            if (image == dragedElement)
            {
                return;
            }
            if (image == _deleteAreaBorder)
            {
                // Only a node already on the canvas is removed. A new palette copy dropped here is
                // discarded because it is never added.
                if (isOnCanvas)
                {
                    DeleteChildren(dragData);
                    _canvas1.Children.Remove(dragedElement);
                    if (dragData.Parent != null)
                    {
                        // The parent view model is told through ReduceHeight and SetNewPosition to
                        // adjust for the lost child. Its tuple is then removed and the link line
                        // is taken off the canvas.
                        DragScenarioViewModel parentData = dragData.Parent.DataContext as DragScenarioViewModel;
                        parentData.ReduceHeight(dragedElement);
                        parentData.Children.Remove(new Tuple<Image, Line>(dragedElement, dragData.ParentLine));
                        parentData.SetNewPosition(dragData.Parent);
                        dragData.Parent = null;
                        _canvas1.Children.Remove(dragData.ParentLine);
                        dragData.ParentLine = null;
                    }
                    if (dragData.Label != null)
                    {
                        _canvas1.Children.Remove(dragData.Label);
                    }
                }
            }
            else if (image == null)
            {
                // Empty space: the point is clamped to the canvas, and any label is centred over
                // the image. Example: image 60x60 and label 40x20 give offsets 10 and 20.
                Point point = CheckCanvasBorder(e.GetPosition(_canvas1), dragedElement);
                DragScenarioViewModel droppedData = dragedElement.DataContext as DragScenarioViewModel;
                if (droppedData.Label != null)
                {
                    double labelOffsetX = (dragedElement.Width - droppedData.Label.Width) / 2.0;
                    double labelOffsetY = (dragedElement.Height - droppedData.Label.Height) / 2.0;
                    Canvas.SetTop(droppedData.Label, point.Y + labelOffsetY);
                    Canvas.SetLeft(droppedData.Label, point.X + labelOffsetX);
                }
                Canvas.SetTop(dragedElement, point.Y);
                Canvas.SetLeft(dragedElement, point.X);
                // New elements are added to the canvas together with their label. Any exception
                // from adding is ignored, and the drop goes on.
                if (!isOnCanvas)
                {
                    try
                    {
                        _canvas1.Children.Add(dragedElement);
                        if (droppedData.Label != null)
                        {
                            _canvas1.Children.Add(droppedData.Label);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Both branches clear HasParent and take any Line that CheckParents returns off
                // the canvas. Only operation nodes (Channel null) call SetNewPosition first.
                if (droppedData.Channel == null)
                {
                    droppedData.SetNewPosition(dragedElement);
                    droppedData.HasParent = false;
                    Line parentLine = droppedData.CheckParents(dragedElement);
                    if (parentLine != null)
                    {
                        _canvas1.Children.Remove(parentLine);
                    }
                }
                else if (droppedData.Channel != null)
                {
                    droppedData.HasParent = false;
                    Line parentLine = droppedData.CheckParents(dragedElement);
                    if (parentLine != null)
                    {
                        _canvas1.Children.Remove(parentLine);
                    }
                }
                // Forces a layout pass so that ActualWidth and ActualHeight reflect the new
                // placement.
                UpdateLayout();
            }
            else if (image.Name.Contains("MathOp") && !IsChildren(image, dragedElement))
            {
                // The target is an operation image that is not a descendant of the dragged node,
                // which keeps a node from being linked under its own subtree. The bounds are
                // checked again here, using Top only.
                bool rightOfLeftEdge = p.X >= Canvas.GetLeft(image);
                bool leftOfRightEdge = p.X <= Canvas.GetLeft(image) + image.ActualWidth;
                bool belowTopEdge = p.Y >= Canvas.GetTop(image);
                bool aboveBottomEdge = p.Y <= Canvas.GetTop(image) + image.ActualHeight;
                if (rightOfLeftEdge && leftOfRightEdge && belowTopEdge && aboveBottomEdge)
                {
                    DragScenarioViewModel targetData = image.DataContext as DragScenarioViewModel;
                    Line line = new Line();
                    // The new line is registered in the target's Children before it is styled and
                    // drawn.
                    targetData.Children.Add(new Tuple<Image, Line>(dragedElement, line));
                    targetData.HasChildren = true;
                    DragScenarioViewModel droppedData = dragedElement.DataContext as DragScenarioViewModel;
                    // A node that already has a parent loses its old line and its old tuple first.
                    // Parent and ParentLine are then overwritten below.
                    if (droppedData.HasParent)
                    {
                        _canvas1.Children.Remove(droppedData.ParentLine);
                        (droppedData.Parent.DataContext as DragScenarioViewModel).Children.Remove(new Tuple<Image, Line>(dragedElement, droppedData.ParentLine));
                    }
                    if (targetData.Channel != null)
                    {
                        droppedData.ParentLine = line;
                        droppedData.Parent = image;
                        droppedData.HasParent = true;
                    }
                    else
                    {
                        droppedData.Parent = image;
                        droppedData.ParentLine = line;
                        droppedData.HasParent = true;
                    }

                    // Every child line of the target is restyled and given X coordinates running
                    // from 20 units left of the target's left edge up to that edge. Example:
                    // target Left 200 gives X1 180 and X2 200. Y coordinates are not set here.
                    for (int i = 0; i < targetData.Children.Count; i++)
                    {
                        targetData.Children[i].Item2.StrokeThickness = 2.0;
                        targetData.Children[i].Item2.Stroke = Brushes.Black;
                        targetData.Children[i].Item2.X1 = Canvas.GetLeft(image) - 20.0;
                        targetData.Children[i].Item2.X2 = Canvas.GetLeft(image);
                    }
                    _canvas1.Children.Add(line);
                    // A new copy is added to the canvas. A moved node stays where it is, but its
                    // label is removed here and added again below at the updated position.
                    if (!isOnCanvas)
                    {
                        _canvas1.Children.Add(dragedElement);
                    }
                    else
                    {
                        _canvas1.Children.Remove(droppedData.Label);
                    }
                    // Layout is updated before the tree is repositioned, so the positions read
                    // below are current.
                    UpdateLayout();
                    // Follows Parent links up to the root node, and the root's view model
                    // repositions the whole tree. No repositioning happens if the walk returns
                    // null.
                    Image lastBorder = GetLastBorder(image, 0);
                    if (lastBorder != null)
                    {
                        (lastBorder.DataContext as DragScenarioViewModel).SetNewPosition(lastBorder);
                    }
                    // Recentres the label on the image's current canvas offsets, for both new and
                    // moved nodes.
                    if (droppedData.Label != null)
                    {
                        double labelOffsetX = (dragedElement.Width - droppedData.Label.Width) / 2.0;
                        double labelOffsetY = (dragedElement.Height - droppedData.Label.Height) / 2.0;
                        _canvas1.Children.Add(droppedData.Label);
                        Canvas.SetLeft(droppedData.Label, Canvas.GetLeft(dragedElement) + labelOffsetX);
                        Canvas.SetTop(droppedData.Label, Canvas.GetTop(dragedElement) + labelOffsetY);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search of the dragged node's subtree that returns true when hittedBorder is
        /// any descendant. Example: A has child B and B has child C; IsChildren(C, A) finds that B
        /// is not C, then recurses into B and finds C.
        /// </summary>
        private bool IsChildren(Image hittedBorder, Image dragedElement)
        {
            bool result = false;
            DragScenarioViewModel dragScenarioViewModel = dragedElement.DataContext as DragScenarioViewModel;
            foreach (Tuple<Image, Line> child in dragScenarioViewModel.Children)
            {
                if (child.Item1 == hittedBorder)
                {
                    return true;
                }
                result = IsChildren(hittedBorder, child.Item1);
                if (result)
                {
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Climbs Parent links to the first node whose HasParent is false. It returns null once the
        /// depth passes 52 or when any exception occurs on the way.
        /// </summary>
        private Image GetLastBorder(Image border, int depth)
        {
            try
            {
                if (depth > 52)
                {
                    return null;
                }
                DragScenarioViewModel dragScenarioViewModel = border.DataContext as DragScenarioViewModel;
                if (!dragScenarioViewModel.HasParent)
                {
                    return border;
                }
                return GetLastBorder(dragScenarioViewModel.Parent, depth + 1);
            }
            catch
            {
                return null;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Scroll changes go to the view model's SetDeletePosition only when the sender is a
            // ScrollViewer and the DataContext is a ComplexScenarioDropViewModel.
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (DataContext is ComplexScenarioDropViewModel dataContext && scrollViewer != null)
            {
                dataContext.SetDeletePosition(scrollViewer, e);
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is ComplexScenarioDropViewModel complexScenarioDropViewModel)
            {
                // The canvas is owned by the view model and reused here. Its first child is taken
                // as the delete area; the as cast yields null if that child is not an Image.
                _canvas1 = complexScenarioDropViewModel.CanvasCopy;
                _deleteAreaBorder = (_canvas1.Children[0] as Image);
            }
        }
    }
}
