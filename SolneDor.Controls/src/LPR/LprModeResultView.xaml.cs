/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content; it adds no
 * logic or members of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Microsoft.Win32;
using DataGrid = System.Windows.Controls.DataGrid;
using System.Dynamic;

namespace SolneDor.Controls.LPR
{
	/// <summary>
	/// Interaction logic for LprModeResultView.xaml
	/// </summary>
	public partial class LprModeResultView : System.Windows.Controls.UserControl
	{
		public LprModeResultView()
		{
			this.InitializeComponent();
		}
	}
}
