/*
 * Code-behind for a WPF user control that forwards button mouse-down, mouse-up and click events to
 * the IconViewModel set as its DataContext, and does nothing when the DataContext is missing or of
 * another type.
 */
using SolneDor.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Controls.ViewModels.Map;

namespace SolneDor.Controls
{
	public partial class IconView : UserControl
	{
		#region private fields

		private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#endregion

		public IconView()
		{
			InitializeComponent();
		}

		private void Button_MouseDown(object sender, MouseButtonEventArgs e)
		{

			// Leaving Handled false lets the event keep routing, so other handlers still receive
			// the press.
			e.Handled = false;
			IconViewModel vm = this.DataContext as IconViewModel;
			if (vm != null)
				vm.OnMouseDown();
		}

		private void Button_MouseUp(object sender, MouseButtonEventArgs e)
		{
			e.Handled = false;
			IconViewModel vm = this.DataContext as IconViewModel;
			if (vm != null)
				vm.OnMouseUp();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			IconViewModel vm = this.DataContext as IconViewModel;
			if (vm != null)
				vm.OnMouseClick();
		}
	}
}
