/*
 * Dialog whose start and cancel handlers set DialogResult to true or false, which closes a modally
 * shown dialog and tells the caller which button was chosen.
 */
using System.Windows;
using System.Windows.Controls;
using SolneDor.ImageResources;

namespace SolneDor.Controls.LPR
{
	/// <summary>
	/// Interaction logic for LprModeQueryDialog.xaml
	/// </summary>
	public partial class LprModeQueryDialog : DefaultWindowBase
	{
		

		public LprModeQueryDialog()
		{
			this.InitializeComponent();
		}

		private void StartQuery(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		private void Cancel(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}
	}
}
