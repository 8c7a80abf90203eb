/*
 * Relays mouse and drag-leave events on a polygon shape to the PolygonViewModel in the
 * DataContext, doing nothing when the DataContext is another type. Wheel input goes to a
 * MouseWheelHandler instead.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Controls.ViewModels.Map;
using SolneDor.Controls.ViewModels.Map.Advanced;

namespace SolneDor.Controls.Map
{
    /// <summary>
    ///     Interaction logic for PolygonView.xaml
    /// </summary>
    public partial class PolygonView : UserControl
    {
        public PolygonView()
        {
            InitializeComponent();
        }

        private void Polygon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var polygonVm = DataContext as PolygonViewModel;
            if (polygonVm != null)
            {
                // A release is reported first as a click and then as a mouse-up, in that order.
                polygonVm.OnMouseClick();
                polygonVm.OnMouseUp();
            }
        }

        private void Polygon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var polygonVm = DataContext as PolygonViewModel;
            polygonVm?.OnMouseDown();
        }

        private void Polygon_MouseEnter(object sender, MouseEventArgs e)
        {
            var polygonVm = DataContext as PolygonViewModel;
            polygonVm?.OnMouseEnter();
        }

        private void Polygon_MouseLeave(object sender, MouseEventArgs e)
        {
             var polygonVm = DataContext as PolygonViewModel;
             polygonVm?.OnMouseLeave();
        }

        private void Polygon_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel is passed on with the DataContext as the receiver, which is null unless
            // the DataContext implements IMouseWheelEventReceiver.
            new MouseWheelHandler().Handle(DataContext as IMouseWheelEventReceiver /* AdvancedMapViewModel or any other */, e);
        }

        private void Polygon_OnDragLeave(object sender, DragEventArgs e)
        {
            // Drag-leave is forwarded like the pointer events, and ignored without a polygon view
            // model.
            var polygonVm = DataContext as PolygonViewModel;
            polygonVm?.OnDragLeave();
        }
    }
}
