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
        /// Canvas owned by the view model and shared with it; assigned on data context change, so
        /// it is null until a ComplexScenarioDropViewModel is set.
        /// </summary>
        private Canvas _canvas1;

        private Label _channelName = new Label();

        private Label _ruleName = new Label();

        private Label _timeRange = new Label();

        private Label _period = new Label();

        private Label _additional = new Label();

        private CheckBox _average = new CheckBox();

        private Label _labelChannelName = new Label();

        private Label _labelRuleName = new Label();

        private Label _labelTimeRange = new Label();

        private Label _labelPeriod = new Label();

        private Label _labelAdditional = new Label();

        /// <summary>
        /// First child of the canvas, taken as the delete area; dropping a placed element on it
        /// removes the element and its subtree.
        /// </summary>
        private Image _deleteAreaBorder;

        /// <summary>
        /// Reused buffer for images found by one hit test; cleared before each test.
        /// </summary>
        private List<DependencyObject> _hitedElement = new List<DependencyObject>();

        public ComplexScenarioDropArea()
        {
            InitializeComponent();
            _average.Content = Resource1.NewQuery_Average;
        }

        /// <summary>
        /// Detaches an element from its operator parent: drops the tuple from the parent's
        /// Children, removes the connecting line from the canvas and clears both links.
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
        /// Recursively removes an element's descendants, their lines and labels from the canvas; a
        /// child with no Channel is an operator and has children of its own.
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
        /// Pulls a drop point back inside the canvas so the element is not placed past the right or
        /// bottom edge; Width is used for both axes, so elements are treated as square.
        /// </summary>
        private Point CheckCanvasBorder(Point p, Image element)
        {
            Point result;
            if (p.X + element.Width < (double)_canvas1.ActualWidth && p.Y + element.Width < (double)_canvas1.ActualHeight)
            {
                result = p;
            }
            else
            {
                double num = 0.0;
                double num2 = 0.0;
                // Example: canvas width 500, element width 60, X 470 gives 470 - (530 - 500) =
                // 440.
                num = ((!(p.X + element.Width > (double)_canvas1.ActualWidth - element.Width)) ? p.X : (p.X - (p.X + element.Width - (double)_canvas1.ActualWidth)));
                num2 = ((!(p.Y + element.Width > (double)_canvas1.ActualHeight - element.Width)) ? p.Y : (p.Y - (p.Y + element.Width - (double)_canvas1.ActualHeight)));
                result = new Point(num, num2);
            }
            return result;
        }

        /// <summary>
        /// Starts a move drag of the topmost operator or scenario image under the cursor on this
        /// area while the left button is held.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            _hitedElement.Clear();
            VisualTreeHelper.HitTest(this, null, MyHitTestResult, new PointHitTestParameters(e.GetPosition(this)));
            Image image = null;
            // Several images can overlap; the one with the highest ZIndex wins.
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
            // Only images whose names mark them as operators or scenarios can be dragged; others,
            // such as the delete area, stay put.
            if (image != null && (image.Name.Contains("MathOp") || image.Name.Contains("BorderScenario")))
            {
                dataObject.SetData(image);
                DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Records an Image hit and stops the walk at the first one.
        /// </summary>
        private HitTestResultBehavior MyHitTestResult(HitTestResult result)
        {
            if (result.VisualHit.GetType() == typeof(Image))
            {
                _hitedElement.Add(result.VisualHit);
                return HitTestResultBehavior.Stop;
            }
            return HitTestResultBehavior.Continue;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            e.Effects = DragDropEffects.All;
            e.Handled = true;
        }

        /// <summary>
        /// Handles drops from the palettes and moves within the canvas: deletes on the delete area,
        /// repositions on empty space, or attaches to an operator.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            if (DataContext is ComplexScenarioDropViewModel complexScenarioDropViewModel)
            {
                // Keeps the view model's canvas reference pointing at the canvas being edited.
                complexScenarioDropViewModel.CanvasCopy = _canvas1;
            }
            List<Image> list = new List<Image>();
            foreach (object child in _canvas1.Children)
            {
                if (child.GetType() == typeof(Image))
                {
                    list.Add(child as Image);
                }
            }
            Point p = e.GetPosition(_canvas1);
            Image image = null;
            Image dragedElement = e.Data.GetData(typeof(Image)) as Image;
            if (dragedElement == null)
            {
                return;
            }
            // Set when the dragged image is already on the canvas, which separates a move from a
            // new element dragged in from a palette.
            bool flag = false;
            foreach (Image item in list)
            {
                double left = Canvas.GetLeft(item);
                double top = Canvas.GetTop(item);
                double bottom = Canvas.GetBottom(item);
                bool flag2 = p.X >= left;
                bool flag3 = p.X <= left + item.ActualWidth;
                // Images positioned by Bottom rather than Top have NaN Top, so their vertical
                // bounds are measured from the canvas bottom.
                if (!double.IsNaN(top))
                {
                    bool flag4 = p.Y >= top;
                    bool flag5 = p.Y <= top + item.ActualHeight;
                    if (flag2 && flag3 && flag4 && flag5)
                    {
                        image = item;
                    }
                }
                else
                {
                    bool flag6 = p.Y <= _canvas1.ActualHeight - bottom;
                    bool flag7 = p.Y >= _canvas1.ActualHeight - (bottom + item.ActualHeight);
                    if (flag2 && flag3 && flag6 && flag7)
                    {
                        image = item;
                    }
                }
                if (dragedElement == item)
                {
                    flag = true;
                }
            }
            DragScenarioViewModel dragData = dragedElement.DataContext as DragScenarioViewModel;
            // Dropping onto one's own direct child counts as dropping on empty space.
            foreach (Tuple<Image, Line> child2 in dragData.Children)
            {
                if (child2.Item1 == image)
                {
                    image = null;
                }
            }
            // Dropping an element on itself changes nothing.
            if (image == dragedElement)
            {
                return;
            }
            if (image == _deleteAreaBorder)
            {
                // Elements coming from a palette are not on the canvas, so there is nothing to
                // delete.
                if (flag)
                {
                    DeleteChildren(dragData);
                    _canvas1.Children.Remove(dragedElement);
                    if (dragData.Parent != null)
                    {
                        DragScenarioViewModel dragScenarioViewModel = dragData.Parent.DataContext as DragScenarioViewModel;
                        // The parent shrinks and re-lays out its remaining children before the
                        // link is cleared.
                        dragScenarioViewModel.ReduceHeight(dragedElement);
                        dragScenarioViewModel.Children.Remove(new Tuple<Image, Line>(dragedElement, dragData.ParentLine));
                        dragScenarioViewModel.SetNewPosition(dragData.Parent);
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
                // Dropped on empty space: place the element within the canvas and center its label
                // on it.
                Point point = CheckCanvasBorder(e.GetPosition(_canvas1), dragedElement);
                DragScenarioViewModel dragScenarioViewModel2 = dragedElement.DataContext as DragScenarioViewModel;
                if (dragScenarioViewModel2.Label != null)
                {
                    double value = (dragedElement.Width - dragScenarioViewModel2.Label.Width) / 2.0;
                    double value2 = (dragedElement.Height - dragScenarioViewModel2.Label.Height) / 2.0;
                    Canvas.SetTop(dragScenarioViewModel2.Label, point.Y + value2);
                    Canvas.SetLeft(dragScenarioViewModel2.Label, point.X + value);
                }
                Canvas.SetTop(dragedElement, point.Y);
                Canvas.SetLeft(dragedElement, point.X);
                if (!flag)
                {
                    // Adding an element that already has a visual parent throws; that exception is
                    // swallowed.
                    try
                    {
                        _canvas1.Children.Add(dragedElement);
                        if (dragScenarioViewModel2.Label != null)
                        {
                            _canvas1.Children.Add(dragScenarioViewModel2.Label);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Both branches clear the parent link and remove the line returned by
                // CheckParents; operators (no Channel) also re-lay out their subtree first.
                if (dragScenarioViewModel2.Channel == null)
                {
                    dragScenarioViewModel2.SetNewPosition(dragedElement);
                    dragScenarioViewModel2.HasParent = false;
                    Line line3 = dragScenarioViewModel2.CheckParents(dragedElement);
                    if (line3 != null)
                    {
                        _canvas1.Children.Remove(line3);
                    }
                }
                else if (dragScenarioViewModel2.Channel != null)
                {
                    dragScenarioViewModel2.HasParent = false;
                    Line line4 = dragScenarioViewModel2.CheckParents(dragedElement);
                    if (line4 != null)
                    {
                        _canvas1.Children.Remove(line4);
                    }
                }
                UpdateLayout();
            }
            else if (image.Name.Contains("MathOp") && !IsChildren(image, dragedElement))
            {
                bool flag8 = p.X >= Canvas.GetLeft(image);
                bool flag9 = p.X <= Canvas.GetLeft(image) + image.ActualWidth;
                bool flag10 = p.Y >= Canvas.GetTop(image);
                bool flag11 = p.Y <= Canvas.GetTop(image) + image.ActualHeight;
                if (flag8 && flag9 && flag10 && flag11)
                {
                    DragScenarioViewModel dragScenarioViewModel3 = image.DataContext as DragScenarioViewModel;
                    Line line = new Line();
                    dragScenarioViewModel3.Children.Add(new Tuple<Image, Line>(dragedElement, line));
                    dragScenarioViewModel3.HasChildren = true;
                    DragScenarioViewModel dragScenarioViewModel4 = dragedElement.DataContext as DragScenarioViewModel;
                    // A reattached element first leaves its previous parent, so it is never listed
                    // under two operators.
                    if (dragScenarioViewModel4.HasParent)
                    {
                        _canvas1.Children.Remove(dragScenarioViewModel4.ParentLine);
                        (dragScenarioViewModel4.Parent.DataContext as DragScenarioViewModel).Children.Remove(new Tuple<Image, Line>(dragedElement, dragScenarioViewModel4.ParentLine));
                    }
                    if (dragScenarioViewModel3.Channel != null)
                    {
                        dragScenarioViewModel4.ParentLine = line;
                        dragScenarioViewModel4.Parent = image;
                        dragScenarioViewModel4.HasParent = true;
                    }
                    else
                    {
                        dragScenarioViewModel4.Parent = image;
                        dragScenarioViewModel4.ParentLine = line;
                        dragScenarioViewModel4.HasParent = true;
                    }

                    // Restyles every connector of the target operator, with each line starting 20
                    // units to its left.
                    for (int i = 0; i < dragScenarioViewModel3.Children.Count; i++)
                    {
                        dragScenarioViewModel3.Children[i].Item2.StrokeThickness = 2.0;
                        dragScenarioViewModel3.Children[i].Item2.Stroke = Brushes.Black;
                        dragScenarioViewModel3.Children[i].Item2.X1 = Canvas.GetLeft(image) - 20.0;
                        dragScenarioViewModel3.Children[i].Item2.X2 = Canvas.GetLeft(image);
                    }
                    _canvas1.Children.Add(line);
                    if (!flag)
                    {
                        _canvas1.Children.Add(dragedElement);
                    }
                    else
                    {
                        _canvas1.Children.Remove(dragScenarioViewModel4.Label);
                    }
                    // Layout must be current before the root recomputes positions from the
                    // rendered sizes.
                    UpdateLayout();
                    // Re-lays out the whole tree from its root.
                    Image lastBorder = GetLastBorder(image, 0);
                    if (lastBorder != null)
                    {
                        (lastBorder.DataContext as DragScenarioViewModel).SetNewPosition(lastBorder);
                    }
                    // The label is re-added after the element so it draws on top, centered on the
                    // element.
                    if (dragScenarioViewModel4.Label != null)
                    {
                        double value3 = (dragedElement.Width - dragScenarioViewModel4.Label.Width) / 2.0;
                        double value4 = (dragedElement.Height - dragScenarioViewModel4.Label.Height) / 2.0;
                        _canvas1.Children.Add(dragScenarioViewModel4.Label);
                        Canvas.SetLeft(dragScenarioViewModel4.Label, Canvas.GetLeft(dragedElement) + value3);
                        Canvas.SetTop(dragScenarioViewModel4.Label, Canvas.GetTop(dragedElement) + value4);
                    }
                }
            }
        }

        /// <summary>
        /// True if hittedBorder is anywhere in the subtree under dragedElement, searched depth
        /// first.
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
        /// Follows Parent links to the tree root; returns null beyond depth 52 or if the walk
        /// throws, such as on a missing view model.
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
            ScrollViewer sender2 = sender as ScrollViewer;
            // Lets the view model keep the delete area placed as the view scrolls.
            if (DataContext is ComplexScenarioDropViewModel dataContext && sender2 != null)
            {
                dataContext.SetDeletePosition(sender2, e);
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is ComplexScenarioDropViewModel complexScenarioDropViewModel)
            {
                _canvas1 = complexScenarioDropViewModel.CanvasCopy;
                // The delete-area image must be the canvas's first child.
                _deleteAreaBorder = (_canvas1.Children[0] as Image);
            }
        }
    }
}
