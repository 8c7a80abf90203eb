using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Controls.ViewModels.Map;

namespace SolneDor.Controls.Map
{
    /// <summary>
    /// The view of a picture map tile (and of a videowall screen layout, which is one): the map's picture with its
    /// objects (icons, labels, polygons) over it. The view model learns the view's size, by which it places the
    /// objects, and the left mouse button on the map, with which a polygon is drawn in configuration mode.
    /// </summary>
    public partial class MapView : UserControl
    {
        public MapView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) => UpdateWindowSize();
        }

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
            ViewModel?.OnMouseDown(e.GetPosition((IInputElement)sender));
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            ViewModel?.OnMouseUp();
        }
    }
}
