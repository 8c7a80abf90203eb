/*
 * Code-behind for a camera control. After loading its XAML, it registers itself with ColorUpdater,
 * and its zoom buttons move ZoomSlider by 5 per click.
 */
using System.Windows.Controls.Primitives;
using SolneDor.Base;
using SolneDor.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace SolneDor.Controls
{
	/// <summary>
	/// Interaktionslogik für CameraControl.xaml
	/// </summary>
	public partial class CameraControl : System.Windows.Controls.UserControl
	{
		

		public CameraControl()
		{
			this.InitializeComponent();
            ColorUpdater.RegisterUpdate(this);
		}

        private void DayModeClick(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void NightModeClick(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void ZoomIn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The slider coerces Value into its Minimum to Maximum range, so repeated clicks stop
            // at either end.
            ZoomSlider.Value += 5;
        }

        private void ZoomOut_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ZoomSlider.Value -= 5;
        }
	}
}
