/*
 * Forwards button presses, releases and clicks on a map icon to the IconViewModel in the
 * DataContext, and hands mouse wheel input to a MouseWheelHandler; each call is skipped when the
 * DataContext is not an IconViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Controls.ViewModels.Map;
using SolneDor.Controls.ViewModels.Map.Advanced;

namespace SolneDor.Controls.Map
{
    /// <summary>
    ///     Interaction logic for IconViewCircleSegment.xaml
    /// </summary>
    public partial class IconViewCircleSegment : UserControl
    {
        public IconViewCircleSegment()
        {
            InitializeComponent();
        }

        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Left unhandled so the press keeps routing to ancestors such as the map view.
            e.Handled = false;
            (DataContext as IconViewModel)?.OnMouseDown();
        }

        private void Button_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Likewise left unhandled, so the release still bubbles up.
            e.Handled = false;
            (DataContext as IconViewModel)?.OnMouseUp();
        }
        
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Anchors any context menu to this control before the click is reported.
            if (ContextMenu != null)
            {
                ContextMenu.PlacementTarget = this;
            }
            (DataContext as IconViewModel)?.OnMouseClick();
        }
        
        private void UIElement_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            new MouseWheelHandler().Handle(DataContext as IMouseWheelEventReceiver /* AdvancedMapViewModel or any other */, e);
        }
    }
}
