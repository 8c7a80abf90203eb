/*
 * Code-behind that forwards the polygon's mouse down, up, enter and leave events to the
 * PolygonViewModel in the control's DataContext by calling its matching OnMouse method. Each
 * handler reads the DataContext when the event fires, so a view model swapped in later receives
 * the following events, and when the DataContext is not a PolygonViewModel the event is dropped.
 * The event arguments are not passed on.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for PolygonView.xaml
    /// </summary>
    public partial class PolygonView : UserControl
    {
        public PolygonView()
        {
            this.InitializeComponent();
        }

        private void Polygon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            PolygonViewModel model = this.DataContext as PolygonViewModel;
            if (model != null)
            {
                model.OnMouseUp();
            }
        }

        private void Polygon_MouseEnter(object sender, MouseEventArgs e)
        {
            PolygonViewModel model = this.DataContext as PolygonViewModel;
            if (model != null)
            {
                model.OnMouseEnter();
            }
        }

        private void Polygon_MouseLeave(object sender, MouseEventArgs e)
        {
            PolygonViewModel model = this.DataContext as PolygonViewModel;
            if (model != null)
            {
                model.OnMouseLeave();
            }
        }

        private void Polygon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PolygonViewModel model = this.DataContext as PolygonViewModel;
            if (model != null)
            {
                model.OnMouseDown();
            }
        }
    }
}
