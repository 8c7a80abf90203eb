using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Controls.ViewModels.Map;

namespace SolneDor.Controls.Map
{
    /// <summary>
    /// The view of a picture map tile (and of a videowall screen layout, which is one): the map's picture with its
    /// objects (icons, labels, polygons) over it. The view model learns the view's size, by which it places the
    /// objects, and the left mouse button on the map and the pointer's moves, with which a polygon is drawn in
    /// configuration mode and the lasso selects cameras outside it.
    /// </summary>
    public partial class MapView : UserControl
    {
        public MapView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) => UpdateWindowSize();
        }

        /// <summary>
        /// Set while the left button, pressed on the map itself (not on an icon), is held: only then does the lasso
        /// follow the pointer.
        /// </summary>
        private bool _pressedOnMap;

        private MapViewModel ViewModel => DataContext as MapViewModel;

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateWindowSize();
        }

        private void UpdateWindowSize()
        {
            var viewModel = ViewModel;
            if (viewModel == null || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }
            viewModel.WindowWidth = ActualWidth;
            viewModel.WindowHeight = ActualHeight;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            _pressedOnMap = true;
            ViewModel?.OnMouseDown(e.GetPosition((IInputElement)sender));
        }

        /// <summary>
        /// In configuration mode every move goes on (a polygon being drawn follows the pointer); outside it only the
        /// moves of a press on the map, which the lasso collects.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            _pressedOnMap &= e.LeftButton == MouseButtonState.Pressed;
            var viewModel = ViewModel;
            if (viewModel != null && (viewModel.IsConfigMode || _pressedOnMap))
            {
                viewModel.OnMouseMove(e.GetPosition((IInputElement)sender));
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            _pressedOnMap = false;
            ViewModel?.OnMouseUp();
        }

        private void OnItemMouseEnter(object sender, MouseEventArgs e)
        {
            var icon = (sender as FrameworkElement)?.DataContext as IconViewModel;
            if (icon?.MapObjectViewModel != null)
            {
                ViewModel?.OnMouseEnterIcon(icon.MapObjectViewModel);
            }
        }

        private void OnItemMouseLeave(object sender, MouseEventArgs e)
        {
            var icon = (sender as FrameworkElement)?.DataContext as IconViewModel;
            if (icon?.MapObjectViewModel != null)
            {
                ViewModel?.OnMouseLeaveIcon(icon.MapObjectViewModel);
            }
        }
    }
}
