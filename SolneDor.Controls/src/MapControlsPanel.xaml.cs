/*
 * Code-behind for the map control panel; touching one of its buttons captures that touch device.
 */
using System.Windows;
using System.Windows.Input;


namespace SolneDor.Controls
{
    public partial class MapControlsPanel
    {
        public MapControlsPanel()
        {
            InitializeComponent();
        }

        private void Button_TouchDown(object sender, TouchEventArgs e)
        {
            FrameworkElement button = sender as FrameworkElement;
            if (button == null)
            {
                return;
            }

            // Capture keeps this finger's later touch events on the button even if it slides off,
            // and marking the event handled stops it from bubbling further.
            button.CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }


    }
}
