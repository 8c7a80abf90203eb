/*
 * Code-behind for a movable license-check dialog: it closes on its button, drags with the left
 * mouse button, and hands focus back to the main window once closed.
 */
using SolneDor.Base;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using System.Windows.Input;

namespace SolneDor.Controls
{
	public partial class LicenseCheckTimerDialog
	{
		public LicenseCheckTimerDialog()
		{
			// Color and style resources are registered before InitializeComponent loads the XAML.
			ColorUpdater.RegisterUpdate(this);
			Resources.AddStyleResources();
			InitializeComponent();

			this.Closed += LicenseCheckTimerDialog_Closed;
		}

		void LicenseCheckTimerDialog_Closed(object sender, System.EventArgs e)
		{
			// Focus returns to the main window however the dialog was closed.
			ApplicationViewModel.ViewModel.MainWindow.Window.Focus();
		}

		public void Close_button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Close();
		}

		public void Drag(object sender, MouseButtonEventArgs e)
		{
			if (Mouse.LeftButton == MouseButtonState.Pressed)
			{
				Cursor = Cursors.SizeAll;
				// DragMove blocks until the button is released; ResetCursor then restores the
				// arrow.
				DragMove();
			}
		}

		public void ResetCursor(object sender, MouseEventArgs e)
		{
			if (Mouse.LeftButton != MouseButtonState.Pressed)
			{
				Cursor = Cursors.Arrow;
			}
		}
	}
}
