using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace SolneDor.Controls
{
    /// <summary>
    /// The surface on which the shapes of a shape drawing view model (AbstractShapeDrawingControlViewModel, the
    /// DataContext) are drawn and edited: the view model's FrameworkElementsToBeDrawn lie on a canvas the size of the
    /// control, and the mouse on the canvas goes to the view model's handlers in the canvas' coordinates. The image
    /// search areas, the digital zoom frame and the analytics rules are drawn on it over the camera picture.
    /// </summary>
    public class ShapeDrawingControl : UserControl
    {
        private readonly ItemsControl _items;

        public ShapeDrawingControl()
        {
            Focusable = true;
            // Transparent, not null, so the whole surface takes the mouse and not only the shapes.
            Background = Brushes.Transparent;
            ClipToBounds = true;

            _items = new ItemsControl
            {
                ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas))),
                Background = Brushes.Transparent
            };
            _items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FrameworkElementsToBeDrawn"));
            Content = _items;

            SetBinding(CursorProperty, new Binding("CurrentCursor"));

            SizeChanged += (s, e) => ViewModel?.SetCurrentSize(e.NewSize.Width, e.NewSize.Height);
            DataContextChanged += (s, e) => ViewModel?.SetCurrentSize(ActualWidth, ActualHeight);
        }

        /// <summary>
        /// The view model whose shapes the control shows; null for any other DataContext.
        /// </summary>
        public AbstractShapeDrawingControlViewModel ViewModel => DataContext as AbstractShapeDrawingControlViewModel;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            var viewModel = ViewModel;
            if (viewModel == null)
            {
                return;
            }

            Focus();
            Point position = e.GetPosition(_items);
            if (e.ClickCount == 2)
            {
                viewModel.MouseLeftButtonDoubleClick(position);
            }
            else
            {
                // Captured so that a shape dragged past the edge still gets the release.
                CaptureMouse();
                viewModel.MouseLeftButtonDownHandler(position);
            }
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
            var viewModel = ViewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.MouseLeftButtonUpHandler(e.GetPosition(_items));
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            ViewModel?.MouseMoveHandler(e.GetPosition(_items));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            ICommand delete = ViewModel?.DeleteSelectedShapeCommand;
            if (e.Key == Key.Delete && delete != null && delete.CanExecute(null))
            {
                delete.Execute(null);
                e.Handled = true;
            }
        }
    }
}
