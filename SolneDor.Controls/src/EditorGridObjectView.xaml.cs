/*
 * Code-behind for one grid cell: it keeps the view model passed to its constructor and forwards
 * mouse down, move and up on its Grid to it, and that view model hands them on to the layer view
 * model that manages selection.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.Controls
{
	/// <summary>
	/// Interaction logic for EditorGridObjectView.xaml
	/// </summary>
	public partial class EditorGridObjectView : UserControl
	{
		#region Internal -----------------------------------------------------------------------------------------------

		#region Fields

		private EditorGridObjectViewModel _viewModel;

		#endregion

		#endregion

		#region public -------------------------------------------------------------------------------------------------

		#region Constructor

		public EditorGridObjectView(EditorGridObjectViewModel viewModel)
		{
			InitializeComponent();
			// Kept in a field rather than read from DataContext, so forwarding uses this view
			// model whatever DataContext later holds.
			this._viewModel = viewModel;
		}

		#endregion

		#region Methods:

		private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			_viewModel.OnMouseDown();
		}

		private void Grid_MouseMove(object sender, MouseEventArgs e)
		{
			_viewModel.OnMouseMove();
		}

		private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
		{
			_viewModel.OnMouseUp();
		}

		#endregion

		#endregion
	}
}
