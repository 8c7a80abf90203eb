/*
 * Shows a text label given at construction and passes mouse wheel input to a MouseWheelHandler,
 * with the DataContext as the receiver.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Controls.ViewModels.Map;
using SolneDor.Controls.ViewModels.Map.Advanced;

namespace SolneDor.Controls.Map
{
    /// <summary>
    ///     Interaction logic for Cluster.xaml
    /// </summary>
    public partial class Cluster : UserControl
    {
        public Cluster(string text)
        {
            InitializeComponent();
            TextBlock.Text = text;
        }

        private void UIElement_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A DataContext that does not implement IMouseWheelEventReceiver reaches Handle as
            // null.
            new MouseWheelHandler().Handle(DataContext as IMouseWheelEventReceiver /* AdvancedMapViewModel or any other */, e);
        }
    }
}
