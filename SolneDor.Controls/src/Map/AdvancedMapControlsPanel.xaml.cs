using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls.Map
{
    /// <summary>
    /// Interaction logic for AdvancedMapControlsPanel.xaml
    /// </summary>
    public partial class AdvancedMapControlsPanel : UserControl
    {
        public AdvancedMapControlsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Touch on a panel button is captured here so the element keeps receiving that touch
        /// device's input even if the finger leaves it.
        /// </summary>
        private void Button_TouchDown(object sender, TouchEventArgs e)
        {
            if (!(sender is FrameworkElement element))
            {
                return;
            }

            // capture the touch device. this is a lot faster and better
            // than waiting for WPF to inject the mouse input
            element.CaptureTouch(e.TouchDevice);
            // Marking the event handled stops it from routing further up the tree.
            e.Handled = true;
        }
    }
}
